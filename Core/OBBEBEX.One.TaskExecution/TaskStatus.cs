/*
 * Pairs a task id with a progress event type for transfer. The TaskStatusEvent in Event has no
 * DataMember attribute, so only TaskId and EventType are serialized.
 */
using System;
using System.Runtime.Serialization;
using System.Runtime.CompilerServices;
using OBBEBEX.One.TaskExecution.ExecutionModel;

namespace OBBEBEX.One.TaskExecution
{
    [DataContract]
    public class TaskStatus
    {
        [DataMember]
        public Guid TaskId;

        [DataMember]
        public TaskProgressEventType EventType;

        private TaskStatusEvent _event;
        public TaskStatusEvent Event { [MethodImpl(MethodImplOptions.NoInlining)] get { return _event; } [MethodImpl(MethodImplOptions.NoInlining)] set { _event = value; } }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public TaskStatus()
        {
            
        }
    }
}
