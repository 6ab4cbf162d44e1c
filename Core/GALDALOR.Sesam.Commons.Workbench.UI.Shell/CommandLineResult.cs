/*
 * Holds the options parsed from the command line. The constructor starts every string empty and
 * the licence list as an empty array, so a fresh instance needs no null checks. Every flag,
 * including the implicitly defaulted ShowHelp, starts false.
 */
namespace GALDALOR.Sesam.Commons.Workbench.UI.Shell
{
    public class CommandLineResult
    {
        public CommandLineResult()
        {
            WorkspaceFolder = string.Empty;
            WorkspaceName = string.Empty;
            CommandInputFile = string.Empty;
            ExitAfterRunning = false;
            TemplateName = string.Empty;
            IsNewWorkspace = false;
            IsOpenWorkspace = false;
            Licences = [];
            DontLock = false;
        }

        public string CommandInputFile { get; set; }

        public bool ExitAfterRunning { get; set; }

        public bool IsNewWorkspace { get; set; }

        public bool DontLock { get; set; }

        public bool IsOpenWorkspace { get; set; }

        public string TemplateName { get; set; }

        public string WorkspaceFolder { get; set; }

        public string WorkspaceName { get; set; }

        public bool ShowHelp { get; set; }

        public string[] Licences { get; set; }
    }
}
