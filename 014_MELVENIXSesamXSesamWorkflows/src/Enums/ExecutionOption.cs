namespace MELVENIX.SesamX.SesamWorkflows.Enums;

/// <summary>
/// Defines the options for executing a series of commands.
/// </summary>
public enum ExecutionOption
{
    /// <summary>
    /// Commands are to be executed sequentially in the order they are defined.
    /// </summary>
    Sequential,

    /// <summary>
    /// Indicates that the commands can be executed in parallel.
    /// This allows multiple tasks to run concurrently.
    /// </summary>
    Parallel,
}
