using System.Runtime.Serialization;

using OBBEBEX.Sesam.Commons.ExecutionModel.Tasks;
using OBBEBEX.One.TaskExecution.ExecutionModel;

using GALDALOR.Sesam.Commons.ExecutionModel;

namespace MELVENIX.Sesam.Commons.SesamCommands;

/// <summary>
/// Command for executing a generic Sesam executable with minimal configuration.
/// This command allows specifying a default executable name and application context,
/// and can optionally skip application resolution if an executable folder is explicitly provided.
/// </summary>
public class GenericSesamCommand : SesamWorkerCommand<SesamExecutableContext>
{

    /// <summary>
    /// Gets or sets the default name of the executable file to be used when executing the command.
    /// </summary>
    [DataMember]
    public string DefaultExecutableName { get; set; }

    /// <summary>
    /// Gets or sets the name of the application to be executed.
    /// </summary>
    [DataMember]
    public string Application { get; set; }

    /// <inheritdoc />
    public override IExecutableTask GetExecutableTask()
    {
        // Application lookup is skipped whenever an explicit executable folder is given, since the
        // folder already says where the executable is.
        return new GenericSesamTask()
        {
            DefaultExecutableName = this.DefaultExecutableName,
            Application = this.Application,
            SkipApplicationFind = !string.IsNullOrEmpty(ExecutableFolder),
            ExecutableFolder = ExecutableFolder
        };
    }
}
