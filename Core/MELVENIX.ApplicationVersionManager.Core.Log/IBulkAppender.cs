/*
 * Appender contract extended with an overload that takes an array of events.
 */
namespace MELVENIX.ApplicationVersionManager.Core.Log
{
    interface IBulkAppender : IAppender
    {
        void DoAppend(LoggingEvent[] loggingEvents);
    }
}
