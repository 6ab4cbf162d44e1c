using Allegro.TaskExecution;
using System;

namespace OBBEBEX.One.TaskExecution.ExecutionModel
{
    /// <summary>
    /// Specifies how to subscribe for the task execution events
    /// </summary>
    public interface IExecutableTaskMonitorAndControl
    {
        /// <summary>
        /// Notifies when task execution progress has changed
        /// </summary>
        /// <seealso cref="NotifyProgress(TaskProgressNotification, object)"/>
        event Action<TaskStatusEvent> TaskStatusChanged;

        /// <summary>
        /// Subscribes for the notification when task execution progress has changed
        /// </summary>
        /// <remarks>An alternative way to subscribe was provided with <see cref="TaskStatusChanged"/> which allow to specify the notification callback with execution context.</remarks>
        /// <param name="callback">The callback handler</param>
        void NotifyProgress(TaskProgressNotification callback);

        /// <summary>
        /// Subscribes for the notification when task execution progress has changed
        /// </summary>
        /// <param name="callback">The callback handler</param>
        /// <param name="context">Execution context</param>
        void NotifyProgress(TaskProgressNotification callback, object context);
    }
}
