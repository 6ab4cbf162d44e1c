using OBBEBEX.Sesam.Commons.ExecutionModel.Tasks;
using OBBEBEX.One.TaskExecution.ExecutionModel;
using GALDALOR.Sesam.Commons.ExecutionModel;

namespace MELVENIX.Sesam.Commons.SesamCommands.GeniE;

/// <summary>
/// Command used to run runtime scripts in GeniE.
/// </summary>
public class GenieRuntimeCommand : SesamWorkerCommand<SesamExecutableContext>
{
    /// <summary>
    /// Initializes a new instance of the <see cref="GenieRuntimeCommand"/> class.
    /// </summary>
    public GenieRuntimeCommand(string databaseName = "model.gnx", string inputFileName = "genie_in.js", string options = "")
    {
        // Sets the inherited input file name so a template filled by GetTaskInput is written under
        // the same name the command line passes to --com.
        InputFileName = inputFileName;
        // Arguments are fixed at construction; with defaults this gives "--new model.gnx --com
        // genie_in.js  --exit" with a doubled space from the empty options.
        Arguments = $"--new {databaseName} --com {inputFileName} {options} --exit";
    }

    /// <inheritdoc />
    /// <returns> Returns a new Sesam Executable Task that encapsulates the command </returns>
    public override IExecutableTask GetExecutableTask()
    {
        // Same launch settings as the other Sesam commands, with lookup skipped when an executable
        // folder is supplied.
        return new GenericSesamTask()
        {
            DefaultExecutableName = "GeniERuntime.exe",
            Application = "GeniE",
            SkipApplicationFind = !string.IsNullOrEmpty(ExecutableFolder),
            ExecutableFolder = ExecutableFolder,
            UseShellExecute = false,
            RedirectStandardStreamsToConsole = true,
            ShouldMoveOutputFiles = ShouldMoveOutputFiles,
            OutputFilesToInclude = OutputFilesToInclude,
            OutputFilesToExclude = OutputFilesToExclude
        };
    }
}
