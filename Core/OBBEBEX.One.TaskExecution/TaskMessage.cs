/*
 * Carries a task across a data-contract boundary, where the task object itself is not serialized.
 * OnSerializing stores the task's XML form and the assembly-qualified name of its type, preferring
 * the executable task's type. OnDeserialized resolves that type and rebuilds the task. If no type
 * name arrived and nothing was built, it takes ExecutionContext.Current.RequestedTask instead. A
 * rebuild failure is not rethrown: the task is set to null and each job registered through
 * SubscribeForProgressNotification is moved to GotoFaulted.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.CompilerServices;
using System.Xml;
using Allegro.TaskExecution;
using ExecutionModel = OBBEBEX.One.TaskExecution.ExecutionModel;

namespace OBBEBEX.One.TaskExecution
{
    [DataContract]
    internal class TaskMessage
    {
        /// <summary>
        /// Set from the task's ExecutionTarget by TaskExecutionJob, and reset to false by its task
        /// setters.
        /// </summary>
        [DataMember]
        public bool SingleThreaded;

        /// <summary>
        /// XML form of the task, written only in OnSerializing.
        /// </summary>
        [DataMember]
        private XmlElement TaskElement;

        [DataMember]
        private string TypeId;

        /// <summary>
        /// Set only when the task came from ExecutionContext.Current.RequestedTask.
        /// </summary>
        private bool _deserializedTask;
        private ITask _task;
        private ExecutionModel.IExecutableTask _executableTask;
        /// <summary>
        /// Jobs to fault if the task cannot be rebuilt. This list is not serialized.
        /// </summary>
        private List<TaskExecutionJob> _notifications;


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal TaskMessage()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal TaskMessage(ITask task, bool isSingleThreaded)
        {
            Task = task;
            SingleThreaded = isSingleThreaded;
        }

        public ITask Task
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _task; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _task = value; }
        }

        public ExecutionModel.IExecutableTask ExecutableTask
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _executableTask; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _executableTask = value; }
        }

        [OnSerializing]
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnSerializing(StreamingContext streamingContext)
        {
            // At least one of the two tasks must be set, or GetType fails. The XML is always taken
            // from _task, even when the type name comes from _executableTask.
            TypeId = ( _executableTask != null ? _executableTask.GetType() : _task.GetType()).AssemblyQualifiedName;
            TaskElement = _task?.ToXmlElement();
        }

        [OnDeserialized]
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnDeserialized(StreamingContext streamingContext)
        {
            if (!_deserializedTask)
            {
                _DeserializeTask();
                // The fallback applies only when nothing was rebuilt and no type name arrived.
                if (_task == null && string.IsNullOrWhiteSpace(TypeId) && ExecutionContext.Current != null && ExecutionContext.Current.RequestedTask != null)
                {
                    _task = ExecutionContext.Current.RequestedTask;
                    _deserializedTask = true;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void SubscribeForProgressNotification(TaskExecutionJob job)
        {
            if (_notifications == null)
                _notifications = new List<TaskExecutionJob>();
            _notifications.Add(job);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void _DeserializeTask()
        {
            try
            {
                Type taskType = _GetTaskType();
                // FromXmlElement rebuilds the task from TaskElement with the resolved type.
                if (taskType != null)
                    _task = (ITask)taskType.FromXmlElement(TaskElement);
                else
                {
                    // Without a resolvable type, _task keeps its current value. An
                    // ExecutionContextBase there is switched to TaskServiceLookup.UserLibrary.
                    if (_task is ExecutionContextBase)
                        ((ExecutionContextBase) _task).TaskServiceLookup = TaskServiceLookup.UserLibrary;
                }
                _executableTask = _task as ExecutionModel.IExecutableTask;
            }
            catch (Exception x)
            {
                // Jobs receive the wrapper's fixed message, "Failed to deserialize task", not the
                // inner exception's text.
                Exception err = new Exception("Failed to deserialize task", x);
                if (_notifications != null)
                    foreach (TaskExecutionJob j in _notifications)
                    {
                        j.GotoFaulted(err.Message);
                    }
                _task = null;
                // don't rethrow, instead we keep the invalid state that has been set
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private Type _GetTaskType()
        {
            Type type = null; 
            // A blank TypeId skips CommonTypes, but ExecutionModel.CommonTypes.TryResolve is still
            // called with it.
            if(!string.IsNullOrWhiteSpace(TypeId))
             type = CommonTypes.TryResolve(TypeId);
            if (type == null)
                type = ExecutionModel.CommonTypes.TryResolve(TypeId);
            return type;
        }
    }
}
