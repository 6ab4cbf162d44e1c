/*
 * Carries the exit code of a finished process to exit handlers.
 */
namespace GALDALOR.Sesam.Commons.ApplicationCore {
    public interface IProcessExitEventArgs {
        int ExitCode { get; }
    }
}
