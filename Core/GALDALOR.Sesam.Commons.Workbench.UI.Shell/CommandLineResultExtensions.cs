/*
 * Decides batch mode: true when the run should exit afterwards, a command input file is given, a
 * workspace is opened or created, or help was requested.
 */
using GALDALOR.Sesam.Commons.ApplicationCore;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Shell
{
    public static class CommandLineResultExtensions
    {
        public static bool RunsInBatchMode(this CommandLineResult commandLineResult)
        {
            return (commandLineResult.ExitAfterRunning ||
                    !commandLineResult.CommandInputFile.IsNullOrEmptyOrBlank() ||
                    commandLineResult.IsOpenWorkspace || commandLineResult.IsNewWorkspace ||
                    commandLineResult.ShowHelp);
        }
    }
}
