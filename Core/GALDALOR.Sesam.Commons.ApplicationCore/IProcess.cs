/*
 * Read-only view of a started process: id, exit state and exit code.
 */
namespace GALDALOR.Sesam.Commons.ApplicationCore {
    public interface IProcess {
        int ExitCode { get; }

        bool HasExited { get; }

        int ProcessId { get; }
    }
}
