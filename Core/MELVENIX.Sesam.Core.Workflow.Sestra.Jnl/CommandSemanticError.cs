namespace MELVENIX.Sesam.Core.Workflow.Sestra.Jnl;

/// <summary>
/// A validation error message, with the command context it came from when known.
/// </summary>
public class CommandSemanticError
{
    /// <summary>
    /// The context is optional, for errors not tied to a specific command.
    /// </summary>
    public CommandSemanticError(string errorMessage, ICommandContext? commandContext = null)
    {
        ErrorMessage = errorMessage;
        CommandContext = commandContext;
    }

    /// <summary>
    /// The error message.
    /// </summary>
    public string ErrorMessage { get; }

    /// <summary>
    /// The command context.
    /// </summary>
    public ICommandContext? CommandContext { get; }

}
