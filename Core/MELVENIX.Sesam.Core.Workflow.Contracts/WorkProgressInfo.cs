namespace MELVENIX.Sesam.Core.Workflow.Contracts;

/// <summary>
/// A progress report from a worker.
/// </summary>
public class WorkProgressInfo
{
    /// <summary>
    /// The unique ID of the work item.
    /// </summary>
    public string WorkItemId { get; set; }
    /// <summary>
    /// The current status of the work item.
    /// </summary>
    public WorkStatus Status { get; set; }
    /// <summary>
    /// Log message for work item. Not displayed by default.
    /// </summary>
    public string Message { get; set; }
    /// <summary>
    /// Progress in range 0 &lt; progress &lt; 1.
    /// </summary>
    public double Progress { get; set; }
}
