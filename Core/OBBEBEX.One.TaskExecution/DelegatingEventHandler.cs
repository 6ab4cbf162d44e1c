using System;

namespace OBBEBEX.One.TaskExecution
{
  /// <summary>
  /// Implements the ITaskExecutionEvent interface to deliver a delegate method.
  /// </summary>
  [Obsolete("Use methods and constructors that take Action<TaskExecutionEvent> directly")]
  public class DelegatingEventHandler : ITaskExecutionEvent
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="DelegatingEventHandler"/> class.
    /// </summary>
    public DelegatingEventHandler() { }

    /// <summary>
    /// Initializes a new instance of the <see cref="DelegatingEventHandler"/> class with
    /// the provided delegate allowing for notification.
    /// </summary>
    /// <param name="callback"></param>
    public DelegatingEventHandler( TaskExecutionEventCallback callback) { Callback = callback; }

    /// <summary>
    /// Retrieves previous callback function
    /// </summary>
    public TaskExecutionEventCallback Callback { get; private set; }

    /// <summary>
    /// Delivers the event to the callback, if any.
    /// </summary>
    /// <param name="e"></param>
    public void NotifyEvent(TaskExecutionEvent e) { if (Callback != null) Callback(e); }
  }

  /// <summary>
  /// Implements the ITaskExecutionEvent interface to deliver a delegate method.
  /// </summary>
  internal class ActionEventHandler : ITaskExecutionEvent
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="ActionEventHandler"/> class.
    /// </summary>
    public ActionEventHandler() { }

    /// <summary>
    /// Initializes a new instance of the <see cref="ActionEventHandler"/> class with
    /// the provided delegate allowing for notification.
    /// </summary>
    /// <param name="callback"></param>
    public ActionEventHandler(Action<TaskExecutionEvent> callback) { Action = callback; }

    /// <summary>
    /// Retrieves previous callback function
    /// </summary>
    public Action<TaskExecutionEvent> Action { get; private set; }

    /// <summary>
    /// Delivers the event to the action, if any.
    /// </summary>
    /// <param name="e"></param>
    public void NotifyEvent(TaskExecutionEvent e) { if (Action != null) Action(e); }
  }
}
