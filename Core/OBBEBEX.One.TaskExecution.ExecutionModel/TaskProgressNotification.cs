namespace OBBEBEX.One.TaskExecution.ExecutionModel
{
    /// <summary>
    /// Progress callback a task hands each event to: the task, the execution context, the event
    /// type, the progress in 0..1, the status message and the attachment.
    /// </summary>
    public delegate void TaskProgressNotification(object task, object context, TaskProgressEventType eventType,
        double progress, string message, object attachment);
}
