using System.Runtime.Serialization;
using OBBEBEX.One.TaskExecution.ExecutionModel;
using GALDALOR.Sesam.Commons.ExecutionModel;
using OBBEBEX.Sesam.Commons.ExecutionModel.Tasks;

namespace MELVENIX.Sesam.Commons.SesamCommands.Wajac;

/// <summary>
/// Command used to execute wajac.exe.
/// </summary>
public class WajacCommand : SesamWorkerCommand<SesamExecutableContext>
{
    /// <summary>
    /// Gets or sets the name of the input file.
    /// </summary>
    [DataMember]
    public new string InputFileName
    {
        get
        {
            return base.InputFileName;
        }
        set
        {
            base.InputFileName = value;
            // Null or empty falls back to "wajac.inp", so after construction or deserialization
            // through this setter the name is never empty.
            if (string.IsNullOrEmpty(InputFileName))
            {
                base.InputFileName = "wajac.inp";
            }
        }
    }

    /// <summary>
    /// Arguments for executable
    /// </summary>
    /// <value>
    /// The arguments.
    /// </value>
    [DataMember]
    public new string Arguments
    {
        get
        {
            return base.Arguments;
        }
        set
        {
            base.Arguments = value;
        }
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="WajacCommand"/> class, .
    /// </summary>
    public WajacCommand()
    {
        // Goes through the shadowing setter, which turns the empty value into the default input
        // file name.
        InputFileName = "";
        Arguments = "";
    }

    /// <inheritdoc />
    /// <returns> Returns a new Sesam Executable Task that encapsulates the command </returns>
    public override IExecutableTask GetExecutableTask()
    {
        // An explicit executable folder is passed on and disables application lookup; output
        // filters and the move flag are copied from the command.
        return new GenericSesamTask()
        {
            DefaultExecutableName = "wajac.exe",
            Application = "Wajac",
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
