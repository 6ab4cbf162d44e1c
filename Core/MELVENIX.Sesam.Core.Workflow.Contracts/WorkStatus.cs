namespace MELVENIX.Sesam.Core.Workflow.Contracts;

/// <summary>
/// Workstates.
/// </summary>
public enum WorkStatus
{
    /// <summary>
    /// No state
    /// </summary>
    None = -1,
    /// <summary>
    /// Queued work but not assigned to queue.
    /// </summary>
    Created = 0,
    /// <summary>
    /// Work is in queue.
    /// </summary>
    Pending = 1,
    /// <summary>
    /// Work is executing.
    /// </summary>
    Executing = 2,
    /// <summary>
    /// Work has been suspended by caller.
    /// </summary>
    Suspended = 3,
    /// <summary>
    /// Work has released all resources without error.
    /// </summary>
    Completed = 4,
    /// <summary>
    /// Work has released all resources with error.
    /// </summary>
    Faulting = 5,
    /// <summary>
    /// Work has released all resources with error or not.
    /// </summary>
    Faulted = 6,
    /// <summary>
    /// Work has been aborted by caller.
    /// </summary>
    Aborting = 7,
    /// <summary>
    /// Work has been aborted by caller.
    /// </summary>
    Aborted = 8,
    /// <summary>
    /// States of the analysis network and the runs that report its progress.
    /// </summary>
    Undefined = 9,
    Unknown = 10,
    NotInitialized = 11,
    WaitingToStart = 12,
    Starting = 13,
    Running = 14,
    Cancelled = 15,
    Failed = 16
}
