namespace Allegro.TaskExecution;

using System.Collections.Generic;
using OBBEBEX.One.TaskExecution;

/// <summary>
/// Common part of the execution contexts: data, the event channel, progress reporting and the
/// abort/suspend check against the job the context runs for (Job, set by the task processor).
/// </summary>
public abstract class ExecutionContextBase : IExecutionContext
{
    public abstract object this[string varName] { get; set; }

    public abstract IList<IContextVariable> Variables { get; }

    public abstract bool HasVariable( string varName );

    public abstract void Clear();

    public TaskServiceLookup TaskServiceLookup { get; set; }

    public IExecutionProgressAggregator ProgressAggregator { get; set; }

    public object This { get; set; }

    public object Data { get; set; }

    public ExecutionEvent Event { get; } = new ExecutionEvent();

    public IExecutionContext OuterContext { get; protected set; }

    public IExecutionContext RootContext => OuterContext?.RootContext ?? this;

    public bool IsExecuting => Job != null && Job.State == TaskExecutionJobState.Executing;

    public TaskExecutionJob Job { get; set; }

    public void SetProgressAndCompute( ITask task, double progress, string msg )
    {
        ProgressAggregator?.SetProgress( task, progress, msg );
        Event.Raise( new TaskProgressEvent( "Progress", msg, progress ) );
    }

    /// <summary>
    /// Waits while the job is suspended and throws when it has been asked to abort.
    /// </summary>
    public virtual void CheckIfSuspendOrAbort()
    {
        Job?.JobScope?.CheckIfSuspendOrAbort();
        if( Job != null && ( Job.State == TaskExecutionJobState.Aborting || Job.IsAborted ) )
            throw new OBBEBEX.One.TaskExecution.ExecutionModel.ExecutableTaskAbortException();
    }
}
