namespace Allegro.TaskExecution;

using System.Diagnostics;
using Allegro.Framework;

/// <summary>
/// The process-wide Allegro log: entries at or above Verbosity go to the trace listeners and to
/// the Logged subscribers.
/// </summary>
public static class Log
{
    public static LogLevel Verbosity { get; set; } = LogLevel.Info;

    public static event LogEvent Logged;

    public static void Error( string message, object eventSource, LogEventTypes eventType )
    {
        Write( LogLevel.Error, message, eventSource, eventType );
    }

    public static void Write( LogLevel level, string message, object eventSource, LogEventTypes eventType )
    {
        if( level < Verbosity || Verbosity == LogLevel.Off )
            return;

        Trace.WriteLine( message, "Allegro " + level );
        Logged?.Invoke( eventSource, new LogEventArgs( level, eventType, message ) );
    }
}
