using System;

namespace OBBEBEX.One.TaskExecution.ExecutionModel
{
    /// <summary>
    /// Specifies how to post an event
    /// </summary>
    internal interface IExecutableTaskEventNotification
    {
        /// <summary>
        /// Posts event to the current scope
        /// </summary>
        /// <param name="context">Execution context</param>
        /// <param name="eventType">Event type</param>
        /// <param name="progress">The progress indicator. Should be in 0.0 - 1.0 range</param>
        /// <param name="message">The status message</param>
        /// <param name="attachment">Object holding custom data</param>
        void PostEvent(object context, TaskProgressEventType eventType, double progress, string message, object attachment);
    }
}
