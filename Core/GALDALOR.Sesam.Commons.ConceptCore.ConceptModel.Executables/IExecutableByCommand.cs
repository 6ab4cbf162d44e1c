using MELVENIX.One.Workflow.CommandModel.ExecutableCommands;

namespace GALDALOR.Sesam.Commons.ConceptCore.ConceptModel.Executables;

/// <summary>
/// Interface for concepts that can be executed by using a command.
/// </summary>
public interface IExecutableByCommand : IExecutable
{
    /// <summary>
    /// Obtains the command.
    /// </summary>
    /// <returns>Returns the command used to perform the execution of the concept.</returns>
    IExecutableCommand GetCommand();

    /// <summary>
    /// Obtains the input to the command.
    /// </summary>
    object GetCommandInput();
}
