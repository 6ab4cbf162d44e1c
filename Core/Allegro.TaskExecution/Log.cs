namespace Allegro.TaskExecution;

using Allegro.Framework;

/// <summary>
/// Possible Log Events.
/// </summary>
public enum LogEventTypes
{
    OtherEvent,

    TaskEvent,

    ActivityEvent,

    ApplicationEvent
}

/// <summary>
/// Definition of the possible severity levels for events logged in the log object.
/// Events that have a lower level than the Verbosity level set in
/// the log object are not shown.
/// Error events are events that prevent an Allegro.Framework.Activity
/// from progressing.
/// Warning events are events that do not prevent an activity from completing the task
/// it is expected to carry out.
/// Info events are just the level at which something is reported.
/// Verbose events are events that should probably only be shown
/// while debugging.
/// </summary>
public enum LogLevel
{
    /// <summary>
    /// Events ordered by severity; a verbosity threshold hides levels below it, and Off hides
    /// everything.
    /// </summary>
    Verbose,

    Info,

    Warning,

    Error,

    Off
}

public delegate void LogEvent( object eventSource, LogEventArgs eventInfo );
