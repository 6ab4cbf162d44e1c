namespace Allegro.TaskExecution.Executors;

/// <summary>
/// Base of the tasks the task processor runs with an IExecutionContext: Execute checks for a
/// requested abort or suspension and then runs ExecuteTask.
/// </summary>
public abstract class Task : ITask
{
    public string Name { get; set; }

    public ExecutionTarget ExecutionTarget { get; set; } = ExecutionTarget.Single;

    protected Task()
    {
        Name = GetType().Name;
    }

    public void Execute( IExecutionContext context )
    {
        context?.CheckIfSuspendOrAbort();
        ExecuteTask( context );
    }

    protected abstract void ExecuteTask( IExecutionContext context );
}
