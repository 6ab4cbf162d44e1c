namespace Allegro.TaskExecution;

/// <summary>
/// A unit of work the task processor runs with an execution context (see Task).
/// </summary>
public interface ITask
{
    string Name => GetType().Name;

    ExecutionTarget ExecutionTarget => ExecutionTarget.Single;

    void Execute( IExecutionContext context );
}

/// <summary>
/// Whether a task runs on one thread or may spread over several.
/// </summary>
public enum ExecutionTarget
{
    Single,
    Parallel
}

/// <summary>
/// Progress event types of ITask runs; the values match TaskProgressEventType.
/// </summary>
public enum ProgressEventType
{
    TaskStarted,
    TaskProgress,
    TaskCompleted,
    TaskAborted,
    TaskSuspended,
    TaskResumed,
    TaskBreaked,
    TaskFaulted
}
