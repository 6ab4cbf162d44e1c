namespace MELVENIX.Sesam.Core.CLI.Commands;

/// <summary>
/// Context for basic analysis commands
/// </summary>
public interface ICommandContext
{
    /// <summary>
    /// Name of the running program, as opposed to the product name.
    /// </summary>
    string ProgramName { get; }
    string ProductName { get; }
    /// <summary>
    /// Raw arguments exactly as the command was started with.
    /// </summary>
    string[] CommandLineArguments { get; }
}
