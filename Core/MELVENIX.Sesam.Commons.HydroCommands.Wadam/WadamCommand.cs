using System.Runtime.Serialization;
using OBBEBEX.One.TaskExecution.ExecutionModel;
using OBBEBEX.Sesam.Commons.ExecutionModel.Tasks;
using GALDALOR.Sesam.Commons.ExecutionModel;
using MELVENIX.Sesam.Commons.SesamCommands;

namespace MELVENIX.Sesam.Commons.HydroCommands.Wadam
{
    /// <summary>
    /// A command for Wadam.
    /// </summary>
    public class WadamCommand : SesamWorkerCommand<SesamExecutableContext>
    {
        /// <summary>
        /// Name of the Wadam input file.
        /// </summary>
        [DataMember]
        public string InputFileName
        {
            get => base.InputFileName;
            set
            {
                base.InputFileName = value;
                // Null or empty falls back to "WADAM1.FEM", so the property never reads back
                // empty.
                if (string.IsNullOrEmpty(InputFileName))
                {
                    base.InputFileName = "WADAM1.FEM";
                }
            }
        }

        /// <summary>
        /// Wadam arguments
        /// </summary>
        [DataMember]
        public string Arguments
        {
            get => base.Arguments;
            // Unlike the Wasim commands, there is no default here, so empty arguments are passed
            // through unchanged.
            set => base.Arguments = value;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WadamCommand"/> class.
        /// </summary>
        public WadamCommand()
        {
            // The input file setter applies the "WADAM1.FEM" default; the arguments stay empty.
            InputFileName = string.Empty;
            Arguments = string.Empty;
        }

        /// <summary>
        /// Create an executable task based on the command.
        /// </summary>
        /// <returns></returns>
        public override IExecutableTask GetExecutableTask()
        {
            // A non-empty executable folder skips the lookup of the "Wadam" application and runs
            // "wadam.exe" from that folder.
            var executable = new GenericSesamTask
            {
                DefaultExecutableName = "wadam.exe",
                Application = "Wadam",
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
