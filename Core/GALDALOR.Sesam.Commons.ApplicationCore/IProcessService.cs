using System.Collections.Generic;
using System.Diagnostics;

namespace GALDALOR.Sesam.Commons.ApplicationCore {
    public interface IProcessService {
        /// <summary>
        /// Two ways to start a process: a raw ProcessStartInfo, or a process configuration.
        /// </summary>
        IProcess Start(ProcessStartInfo startInfo);

        IProcess StartProcess (ProcessConfig config);

        /// <summary>
        /// Gets the number of running processes.
        /// </summary>
        /// <returns>Number of processes running.</returns>
        int GetRunningProcessCount ();

        bool HasRunningProcesses ();

        bool HasRunningProcesses (string processName);

        /// <summary>
        /// Determines whether this instance has mandatory processes running.
        /// </summary>
        /// <returns>true if there mandatory processes running.</returns>
        bool HasMandatoryProcessesRunning ();

        /// <summary>
        /// When onlyMandatoryProcesses is true, only processes marked as mandatory are listed.
        /// </summary>
        IEnumerable<string> GetRunningExecutableNames (bool onlyMandatoryProcesses = false);

        /// <summary>
        /// Returns whether the process with that id was terminated.
        /// </summary>
        bool TerminateProcess (int processId);

        void TerminateAllProcesses ();
    }
}
