namespace Allegro.TaskExecution;

using System.Collections.Generic;

/// <summary>
/// The variables and the event channel an ITask runs with.
/// </summary>
public interface IExecutionContext
{
    object this[string varName] { get; set; }

    IList<IContextVariable> Variables { get; }

    bool HasVariable( string varName );

    IExecutionProgressAggregator ProgressAggregator { get; set; }

    /// <summary>
    /// The object the context was derived for.
    /// </summary>
    object This { get; }

    void SetProgressAndCompute( ITask task, double progress, string msg );

    void CheckIfSuspendOrAbort();

    IExecutionContext OuterContext { get; }

    IExecutionContext RootContext { get; }

    bool IsExecuting { get; }

    void Clear();

    /// <summary>
    /// The job data the task works on.
    /// </summary>
    object Data { get; set; }

    /// <summary>
    /// Where the task raises its progress and messages.
    /// </summary>
    ExecutionEvent Event { get; }
}

/// <summary>
/// A named variable of an execution context.
/// </summary>
public interface IContextVariable
{
    string Name { get; }

    object Value { get; set; }
}

/// <summary>
/// Receives the progress a context reports through SetProgressAndCompute.
/// </summary>
public interface IExecutionProgressAggregator
{
    void SetProgress( ITask task, double progress, string message );
}

/// <summary>
/// The event channel of an execution context: Raise hands the event to the Raised handlers (the
/// job the context runs for).
/// </summary>
public class ExecutionEvent
{
    public event System.Action<OBBEBEX.One.TaskExecution.TaskExecutionEvent> Raised;

    public void Raise( OBBEBEX.One.TaskExecution.TaskExecutionEvent e )
    {
        Raised?.Invoke( e );
    }
}

/// <summary>
/// Where the task engine looks task services up.
/// </summary>
public enum TaskServiceLookup
{
    Default,
    UserLibrary
}
