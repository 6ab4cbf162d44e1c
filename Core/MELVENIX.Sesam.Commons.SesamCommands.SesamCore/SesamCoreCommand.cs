using System.Runtime.Serialization;
using OBBEBEX.Sesam.Commons.ExecutionModel.Tasks;
using OBBEBEX.One.TaskExecution.ExecutionModel;
using GALDALOR.Sesam.Commons.ExecutionModel;

namespace MELVENIX.Sesam.Commons.SesamCommands.SesamCore;

/// <summary>
/// Command used to execute the SesamCore CLI (score.exe).
/// </summary>
public class SesamCoreCommand : ExecutableCommandBase
{
    /// <summary>
    /// The command to execute (e.g., "fatigue").
    /// </summary>
    [DataMember]
    public string Command { get; set; } = "fatigue";

    /// <summary>
    /// The input file name for SesamCore.
    /// </summary>
    [DataMember]
    public string InputFileName { get; set; } = "SesamCore_input.json";

    /// <summary>
    /// Additional options for the SesamCore command.
    /// </summary>
    [DataMember]
    public string Options { get; set; } = "-hs";

    /// <summary>
    /// Custom error message to display when execution fails.
    /// </summary>
    [DataMember]
    public string ExecutionFailedMessage { get; set; } = "SesamCore execution failed.";

    /// <summary>
    /// Initializes a new instance of the <see cref="SesamCoreCommand"/> class.
    /// </summary>
    public SesamCoreCommand()
    {
    }

    /// <inheritdoc />
    /// <returns> Returns a new Sesam Executable Task that encapsulates the command </returns>
    public override IExecutableTask GetExecutableTask()
    {
        // Unlike the other commands, this task also receives the exit-code policy and failure
        // message, so with IgnoreApplicationExitCode false a non-zero exit is reported using
        // ExecutionFailedMessage.
        return new SesamCoreTask()
        {
            DefaultExecutableName = "score.exe",
            Application = "SesamCore",
            SkipApplicationFind = !string.IsNullOrEmpty(ExecutableFolder),
            ExecutableFolder = ExecutableFolder,
            UseShellExecute = false,
            RedirectStandardStreamsToConsole = true,
            ShouldMoveOutputFiles = ShouldMoveOutputFiles,
            OutputFilesToInclude = OutputFilesToInclude,
            OutputFilesToExclude = OutputFilesToExclude,
            IgnoreApplicationExitCode = IgnoreApplicationExitCode,
            ExecutionFailedMessage = ExecutionFailedMessage
        };
    }

    /// <summary>
    /// Builds the command-line arguments for SesamCore execution.
    /// </summary>
    /// <returns>The complete command-line arguments string.</returns>
    public string GetArguments()
    {
        // If Arguments is already set, use it; otherwise construct from parts
        if (!string.IsNullOrEmpty(Arguments))
        {
            // A non-empty Arguments overrides Command, InputFileName and Options entirely.
            return Arguments;
        }

        // With the defaults this builds "fatigue -i SesamCore_input.json -hs"; an input name with
        // spaces is not quoted.
        return $"{Command} -i {InputFileName} {Options}";
    }

    /// <inheritdoc />
    public override object GetTaskInput(object data = null)
    {
        // No input file is generated here; the JSON input must already exist in the working
        // directory.
        return new SesamExecutableContext()
        {
            Arguments = GetArguments(),
            WorkingDirectory = this.GetWorkingDirectory()
        };
    }

    /// <inheritdoc />
    public override object GetTaskResult(object data = null)
    {
        return null;
    }
}
