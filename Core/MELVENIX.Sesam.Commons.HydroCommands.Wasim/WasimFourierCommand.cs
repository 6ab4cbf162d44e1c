/*
 * Configures a run of the wasim_fourier executable as a worker command. Each setter stores its
 * value in the inherited property and swaps a null or empty result for a fixed default. The
 * constructor runs both setters, so a new command starts with those defaults. GetExecutableTask
 * copies the folder and output-file settings into a new generic Sesam task on every call.
 */
using System.Runtime.Serialization;
using OBBEBEX.One.TaskExecution.ExecutionModel;
using OBBEBEX.Sesam.Commons.ExecutionModel.Tasks;
using GALDALOR.Sesam.Commons.ExecutionModel;
using MELVENIX.Sesam.Commons.SesamCommands;

namespace MELVENIX.Sesam.Commons.HydroCommands.Wasim
{
    /// <summary>
    /// Command for wasim_fourier to create Fourier series.
    /// </summary>
    public class WasimFourierCommand : SesamWorkerCommand<SesamExecutableContext>
    {
        /// <summary>
        /// Name of the wasim_fourier input file.
        /// </summary>
        [DataMember]
        public string InputFileName
        {
            get => base.InputFileName;
            set
            {
                // The value is stored first and then read back through the getter, so null or ""
                // becomes "wasim_fourier.inp", while "run1.inp" stays as given.
                base.InputFileName = value;
                if (string.IsNullOrEmpty(InputFileName))
                {
                    base.InputFileName = "wasim_fourier.inp";
                }
            }
        }

        /// <summary>
        /// Wasim_fourier arguments.
        /// </summary>
        [DataMember]
        public string Arguments
        {
            get => base.Arguments;
            set
            {
                base.Arguments = value;
                // Only the incoming value is tested here, so "" yields "/input=wasim_fourier" and
                // "/input=other" is kept.
                if (string.IsNullOrEmpty(value))
                {
                    base.Arguments = "/input=wasim_fourier";
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WasimFourierCommand"/> class.
        /// </summary>
        public WasimFourierCommand()
        {
            // Going through the setters rather than the base properties is what installs both
            // defaults.
            InputFileName = string.Empty;
            Arguments = string.Empty;
            ExecutableFolder = ExecutableFolder;
        }

        /// <summary>
        /// Create an executable task based on the command.
        /// </summary>
        /// <returns></returns>
        public override IExecutableTask GetExecutableTask()
        {
            // A non-empty ExecutableFolder sets SkipApplicationFind and hands the task that
            // folder; a null or empty folder leaves the flag false.
            var executable = new GenericSesamTask
            {
                DefaultExecutableName = "wasim_fourier.exe",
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
