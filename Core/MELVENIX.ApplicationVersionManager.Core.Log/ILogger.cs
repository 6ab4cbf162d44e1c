/*
 * Logger contract taking either a caller type, level, message and exception, or one prebuilt
 * LoggingEvent.
 */
using System;

namespace MELVENIX.ApplicationVersionManager.Core.Log
{
    interface ILogger
    {
        void Log(Type callerStackBoundaryDeclaringType, Level level, object message, System.Exception exception);
        void Log(LoggingEvent logEvent);
    }
}
