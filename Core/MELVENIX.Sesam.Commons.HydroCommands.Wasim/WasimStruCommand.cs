/*
 * Configures a wasim_stru run as a worker command. Setters for the input file name and arguments
 * write the inherited properties and restore a default whenever the stored result is null or
 * empty, and the constructor triggers both. GetExecutableTask then creates a new generic Sesam
 * task from the executable name, the inherited folder and the output-file options.
 */
using System.Runtime.Serialization;
using OBBEBEX.One.TaskExecution.ExecutionModel;
using OBBEBEX.Sesam.Commons.ExecutionModel.Tasks;
using GALDALOR.Sesam.Commons.ExecutionModel;
using MELVENIX.Sesam.Commons.SesamCommands;

namespace MELVENIX.Sesam.Commons.HydroCommands.Wasim
{
    /// <summary>
    /// Command for wasim_stru.
    /// </summary>
    public class WasimStruCommand : SesamWorkerCommand<SesamExecutableContext>
    {
        /// <summary>
        /// Name of the wasim input file.
        /// </summary>
        [DataMember]
        public string InputFileName
        {
            get => base.InputFileName;
            set
            {
                // Because the getter is checked after the store, null or "" becomes
                // "wasim_stru.inp".
                base.InputFileName = value;
                if (string.IsNullOrEmpty(InputFileName))
                {
                    base.InputFileName = "wasim_stru.inp";
                }
            }
        }

        /// <summary>
        /// Wasim arguments.
        /// </summary>
        [DataMember]
        public string Arguments
        {
            get => base.Arguments;
            set
            {
                base.Arguments = value;
                // Example: Arguments = "" stores "/input=wasim_stru", while "/input=mesh" is
                // stored unchanged.
                if (string.IsNullOrEmpty(value))
                {
                    base.Arguments = "/input=wasim_stru";
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WasimStruCommand"/> class.
        /// </summary>
        public WasimStruCommand()
        {
            // Empty strings here invoke both fallbacks.
            InputFileName = string.Empty;
            Arguments = string.Empty;
        }

        /// <summary>
        /// Create an executable task based on the command.
        /// </summary>
        /// <returns></returns>
        public override IExecutableTask GetExecutableTask()
        {
            // A non-empty ExecutableFolder sets SkipApplicationFind and is passed on as the
            // folder; otherwise the flag is false.
            var executable = new GenericSesamTask
            {
                DefaultExecutableName = "wasim_stru.exe",
                Application = "Wasim",
                SkipApplicationFind = !string.IsNullOrEmpty(ExecutableFolder),
                ExecutableFolder = ExecutableFolder,
                UseShellExecute = false,
                RedirectStandardStreamsToConsole = true,
                ShouldMoveOutputFiles = ShouldMoveOutputFiles,
                OutputFilesToInclude = OutputFilesToInclude,
                OutputFilesToExclude = OutputFilesToExclude
            };
            return executable;
        }
    }
}
