namespace MELVENIX.Sesam.Core.CLI.Commands;

/// <summary>
/// Provides the CommandContext which is set as an entry point of the execution via the Sesam.Core.Commands.CommandProcessor.
/// The context allows passing the execution environment information down to the low level access to assure access to correct resources - 
/// e.g. licensing resources provided by the server to the executions routines.
/// </summary>
public static class CommandContext
{
    /// <summary>
    /// This is an early introduced assumption for the service - that there should only be one instance of the context per service call.
    /// Providing a possibility to inject the command context.
    /// </summary>
    public static ICommandContext GlobalContext { get; set; }
}
