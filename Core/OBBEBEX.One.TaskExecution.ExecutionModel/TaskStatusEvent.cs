/*
 * Plain data record for one progress report: the task, its context, the event kind, a progress
 * value, a message and an attachment.
 */
using System;
using System.Threading.Tasks;
using Allegro.TaskExecution;

namespace OBBEBEX.One.TaskExecution.ExecutionModel
{
    public class TaskStatusEvent
    {
        public object Task { get; set; }
        public object Context { get; set; }
        public TaskProgressEventType EventType { get; set; }
        public double Progress { get; set; }
        public string Message { get; set; }
        public object Attachment { get; set; }
    }
}
