namespace OBBEBEX.One.TaskExecution.ExecutionModel
{
    /// <summary>
    /// Specifies the event types while task state is changing
    /// </summary>
    public enum TaskProgressEventType
    {
        /// <summary>
        /// Task has started 
        /// </summary>
        TaskStarted,

        /// <summary>
        /// Task is in progress
        /// </summary>
        TaskProgress,

        /// <summary>
        /// Task has completed 
        /// </summary>
        TaskCompleted,

        /// <summary>
        /// Task has aborted
        /// </summary>
        TaskAborted,

        /// <summary>
        /// Task has suspended
        /// </summary>
        TaskSuspended,

        /// <summary>
        /// Task has resumed after suspending
        /// </summary>
        TaskResumed,

        /// <summary>
        /// Task was breaked
        /// </summary>
        TaskBreaked,

        /// <summary>
        /// Task was faulted
        /// </summary>
        TaskFaulted,

        /// <summary>
        /// Task was canceled
        /// </summary>
        TaskCanceled,

        /// <summary>
        /// Task reported an error
        /// </summary>
        Error
    }
}
