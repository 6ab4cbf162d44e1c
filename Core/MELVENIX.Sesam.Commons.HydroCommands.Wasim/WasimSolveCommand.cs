/*
 * Describes one run of the wasim_solve executable as a worker command. Setters keep its input file
 * name and argument string non-empty by writing the inherited properties and substituting
 * defaults, which the constructor applies at once. GetExecutableTask turns the inherited folder
 * and output-file settings into a new generic Sesam task.
 */
using System.Runtime.Serialization;
using OBBEBEX.One.TaskExecution.ExecutionModel;
using OBBEBEX.Sesam.Commons.ExecutionModel.Tasks;
using GALDALOR.Sesam.Commons.ExecutionModel;
using MELVENIX.Sesam.Commons.SesamCommands;

namespace MELVENIX.Sesam.Commons.HydroCommands.Wasim
{
    /// <summary>
    /// Command for wasim_solve.
    /// </summary>
    public class WasimSolveCommand : SesamWorkerCommand<SesamExecutableContext>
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
                // Null or "" read back from the getter is replaced by "wasim_solve.inp";
                // "case.inp" is left as it is.
                base.InputFileName = value;
                if (string.IsNullOrEmpty(InputFileName))
                {
                    base.InputFileName = "wasim_solve.inp";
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
                // The new value itself is tested, so Arguments = "" results in
                // "/input=wasim_solve".
                if (string.IsNullOrEmpty(value))
                {
                    base.Arguments = "/input=wasim_solve";
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WasimSolveCommand"/> class.
        /// </summary>
        public WasimSolveCommand()
        {
            // Runs both setters so the defaults are in place before any caller sets a value.
            InputFileName = string.Empty;
            Arguments = string.Empty;
        }

        /// <summary>
        /// Create an executable task based on the command.
        /// </summary>
        /// <returns></returns>
        public override IExecutableTask GetExecutableTask()
        {
            // SkipApplicationFind mirrors whether ExecutableFolder is non-empty. The output-file
            // move flag and the include and exclude filters are read from the command when this
            // method runs.
            var executable = new GenericSesamTask
            {
                DefaultExecutableName = "wasim_solve.exe",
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
