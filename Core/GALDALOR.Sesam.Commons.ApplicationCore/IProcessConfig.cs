using System;
using System.Diagnostics;

namespace GALDALOR.Sesam.Commons.ApplicationCore {
    public interface IProcessConfig {
        /// <summary>
        /// Arguments are kept as a list rather than as a single command line.
        /// </summary>
        string ExecutablePath { get; }

        string WorkingDirectory { get; }

        string[] Arguments { get; }

        bool RunSynchronously { get; }

        ProcessWindowStyle WindowStyle { get; }

        bool UseShellExecute { get; }

        bool CreateNoWindow { get; }

        // Some executables are not usable when their parent app has terminated, things like exec hubfx
        bool MustExitBeforeAppCloses { get; }

        /// <summary>
        /// Callback that receives the exit code when the process ends.
        /// </summary>
        Action<IProcessExitEventArgs> OnProcessExit { get; }
    }
}
