/*
 * Describes one event in a job's life: job id and name, time, event and job state, progress,
 * processor, message text and error details, all as data contract members. An optional attachment
 * object is not serialized directly. OnSerializing stores its assembly-qualified type name and an
 * XML form. _DeserializeAttachment rebuilds it from those two values, resolving the type through
 * CommonTypes first and ExecutionModel.CommonTypes second. JobHasCompleted and JobHasFailed sort
 * JobState into finished and failed outcomes for callers.
 */
using System;
using Allegro.TaskExecution;
using System.Runtime.Serialization;
using System.Runtime.CompilerServices;
using System.Xml;
using ExecutionModel = OBBEBEX.One.TaskExecution.ExecutionModel;

namespace OBBEBEX.One.TaskExecution
{
    [DataContract]
    public class TaskExecutionEvent
    {
        [DataMember]
        public Guid JobId;

        [DataMember] public string JobName;

        [DataMember]
        public DateTime Time;

        [DataMember]
        public TaskExecutionEventType EventType;

        [DataMember]
        public TaskExecutionJobState JobState;

        [DataMember]
        public double Progress;

        [DataMember]
        public string Processor;

        [DataMember]
        public string MessageType;

        [DataMember]
        public string Message;

        [DataMember]
        public string Source;

        [DataMember]
        public string StackTrace;

        [DataMember]
        public TaskStatus TaskStatusEvent;

        /// <summary>
        /// Filled from the job's CurrentErrorInfo when a job posts a Failed event. Only the
        /// message, source and stack trace travel with it.
        /// </summary>
        [DataMember]
        public ErrorInformation ErrorInfo;

        // Private temp object not transferred
        private object _attachment;

        /// <summary>
        /// XML form of Attachment. It is written only in OnSerializing and only when an attachment
        /// is set.
        /// </summary>
        [DataMember]
        private XmlElement _attachmentElement;

        /// <summary>
        /// Assembly-qualified type name of the attachment. _GetAttachmentType needs it to rebuild
        /// the object from _attachmentElement.
        /// </summary>
        [DataMember]
        private string _attachmentTypeId;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public TaskExecutionEvent() {}

        /// <summary>
        /// Leaves JobState at the enum's default value. Use New when a specific state is needed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public TaskExecutionEvent(Guid jobId, TaskExecutionEventType type, string message)
        {
            JobId = jobId;
            EventType = type;
            Message = message;
        }

        /// <summary>
        /// A message of the given type, as a running task raises it.
        /// </summary>
        public TaskExecutionEvent(string messageType, string message)
        {
            EventType = TaskExecutionEventType.Message;
            MessageType = messageType;
            Message = message;
        }

        /// <summary>
        /// Adds JobState to the three-argument constructor. JobName and Time stay unset here;
        /// _PostEvent in TaskExecutionJob fills them when the event is posted through a job.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static TaskExecutionEvent New(Guid jobId, TaskExecutionEventType type, TaskExecutionJobState state, string message)
        {
            return new TaskExecutionEvent(jobId, type, message)
                {
                    EventType = type,
                    JobState = state
                };

        }

        /// <summary>
        /// Aborted and Completed both count as completed, but Failed does not. Failure is reported
        /// only by JobHasFailed.
        /// </summary>
        public bool JobHasCompleted { [MethodImpl(MethodImplOptions.NoInlining)] get { return JobState == TaskExecutionJobState.Aborted || JobState == TaskExecutionJobState.Completed;}}
        public bool JobHasFailed { [MethodImpl(MethodImplOptions.NoInlining)] get { return JobState == TaskExecutionJobState.Failed; } }

        public object Attachment { [MethodImpl(MethodImplOptions.NoInlining)] get { return _attachment; } [MethodImpl(MethodImplOptions.NoInlining)] set => _attachment = value; }

        /// <summary>
        /// Gives "EventType: Message". A Completed event with an empty message yields "Completed:
        /// ".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ToString()
        {
            return string.Format("{0}: {1}", EventType, Message);
        }

        [OnSerializing]
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnSerializing(StreamingContext streamingContext)
        {
            // With no attachment, both serialized fields keep their current values, which are
            // normally null.
            if (_attachment != null)
            {
                _attachmentTypeId = _attachment.GetType().AssemblyQualifiedName;
                _attachmentElement = _attachment.ToXmlElement();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void _DeserializeAttachment()
        {
            // Both the XML and the type name are required; otherwise _attachment is left
            // untouched.
            if (_attachmentElement != null && !string.IsNullOrEmpty(_attachmentTypeId))
            {
                try
                {
                    Type taskType = _GetAttachmentType();
                    // An unresolved type leaves _attachment as it was. Any exception while
                    // rebuilding sets it to null instead of propagating.
                    if (taskType != null)
                        _attachment = taskType.FromXmlElement(_attachmentElement);
                    // A rebuilt ExecutionContextBase is switched to look up task services from
                    // TaskServiceLookup.UserLibrary.
                    if (_attachment is ExecutionContextBase)
                        ((ExecutionContextBase)_attachment).TaskServiceLookup = TaskServiceLookup.UserLibrary;
                }
                catch
                {
                    _attachment = null;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private Type _GetAttachmentType()
        {
            // Tries CommonTypes first. ExecutionModel.CommonTypes is consulted only when the first
            // lookup returns null.
            Type type = CommonTypes.TryResolve(_attachmentTypeId);
            if (type == null)
                type = ExecutionModel.CommonTypes.TryResolve(_attachmentTypeId);
            return type;
        }
    }
}
