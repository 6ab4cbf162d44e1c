/*
 * Exit and restart control, with exit codes and restart arguments.
 */
namespace GALDALOR.Sesam.Commons.ApplicationCore {
    public interface IApplicationService {
        bool IsExiting ();

        bool CanExit ();

        void Exit (int exitCode);

        bool RequestExit (int exitCode);

        void Restart (string args);
    }
}
