using System.Runtime.Serialization;
using OBBEBEX.One.TaskExecution.ExecutionModel;
using OBBEBEX.Sesam.Commons.ExecutionModel.Tasks;
using GALDALOR.Sesam.Commons.ExecutionModel;

namespace MELVENIX.Sesam.Commons.SesamCommands.Sestra;

/// <summary>
/// Command used to execute sestra.exe.
/// </summary>
public class SestraCommand : SesamWorkerCommand<SesamExecutableContext>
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
            // Null or empty falls back to "sestra.inp", so the input name is never left empty
            // after this setter runs.
            if (string.IsNullOrEmpty(InputFileName))
            {
                base.InputFileName = "sestra.inp";
            }
        }
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="SestraCommand"/> class.
    /// </summary>
    public SestraCommand()
    {
        // Routed through the shadowing setter, which replaces the empty string with "sestra.inp".
        InputFileName = string.Empty;
        Arguments = string.Empty;
    }

    /// <inheritdoc />
    /// <returns> Returns a new Sesam Executable Task that encapsulates the command </returns>
    public override IExecutableTask GetExecutableTask()
    {
        // Folder, output filters and move flag are forwarded; lookup by application name runs only
        // when no executable folder is set.
        return new GenericSesamTask()
        {
            DefaultExecutableName = "sestra.exe",
            Application = "Sestra",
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
