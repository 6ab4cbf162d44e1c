namespace Allegro.Framework;

using System;
using Allegro.TaskExecution;

/// <summary>
/// One entry posted through Allegro.TaskExecution.Log to its LogEvent subscribers.
/// </summary>
public class LogEventArgs : EventArgs
{
    public LogEventArgs( LogLevel level, LogEventTypes eventType, string message )
    {
        Level = level;
        EventType = eventType;
        Message = message;
    }

    public LogLevel Level { get; }

    public LogEventTypes EventType { get; }

    public string Message { get; }
}
