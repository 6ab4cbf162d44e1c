using System;
using System.Diagnostics.CodeAnalysis;
using System.Xml;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using System.Collections;
using System.Collections.Generic;
using Allegro.TaskExecution;
using Allegro.TaskExecution.Executors;
using System.Threading;
using OBBEBEX.One.TaskExecution;

namespace OBBEBEX.One.TaskExecution
{
    #region Type Defintion

    /// <summary>
    /// Encapsulates common code for TaskExecutionContext and JobExecutionContext.
    /// </summary>
    /// <typeparam name="TContext">Type of the execution context.</typeparam>
    public abstract class TaskExecutionContextBase<TContext> : IJobExecutionContext where TContext : class, IExecutionContext, new()
    {
        /// <summary>
        /// The constraint needs a reference type implementing IExecutionContext with a public
        /// parameterless constructor. This lets the wrapper create its own inner context with new
        /// TContext() and forward the IExecutionContext members to it.
        /// </summary>
        public TContext Context { get; set; }

        protected TaskExecutionContextBase()
        {
        }

        protected void EnsureInitialized()
        {
        }

        #region IExecutionContext interface implementation

        /// <summary>
        /// Reads or writes a context variable by name. XmlIgnore keeps the indexer out of the XML
        /// form, so variables are not written through it.
        /// </summary>
        [XmlIgnore]
        public object this[string varName]
        {
            get
            {
                return default(object);
            }
            set
            {
            }
        }

        [XmlIgnore]
        public IList<IContextVariable> Variables
        {
            get
            {
                return default(IList<IContextVariable>);
            }
        }

        public bool HasVariable(string varName)
        {
            return true;
        }

        [XmlIgnore]
        public IExecutionProgressAggregator ProgressAggregator
        {
            get
            {
                return default(IExecutionProgressAggregator);
            }
            set
            {
            }
        }

        [XmlIgnore]
        public object This
        {
            get { return null; }
        }

        public void SetProgressAndCompute(ITask task, double progress, string msg)
        {
        }

        public void CheckIfSuspendOrAbort()
        {
        }

        [XmlIgnore]
        public IExecutionContext OuterContext { get { return default(IExecutionContext); } }

        [XmlIgnore]
        public IExecutionContext RootContext { get { return default(IExecutionContext); } }

        [XmlIgnore]
        public bool IsExecuting { get { return true; } }

        public void Clear()
        {
        }

        #endregion

        [XmlIgnore]
        public TaskExecutionJob Job
        {
            get
            {
                return default(TaskExecutionJob);
            }
            set
            {
            }
        }

        [XmlIgnore]
        public ITaskExecutionMonitorAndControl Connection
        {
            get
            {
                return default(ITaskExecutionMonitorAndControl);
            }
        }
    }

    /// <summary>
    /// Non-generic shorthand that fixes TContext to BasicTaskExecutionContext.
    /// </summary>
    public abstract class TaskExecutionContextBase
    : TaskExecutionContextBase<BasicTaskExecutionContext>
    {
        /// <summary>
        /// Creates new instance of TaskExecutionContext class.
        /// </summary>
        protected TaskExecutionContextBase()
        {
        }
    }

    /// <summary>
    /// Gives BasicTaskExecutionContext the same Job and Connection members that JobExecutionContext
    /// adds to ParallelTaskExecutionContext.
    /// </summary>
    public abstract class BasicJobExecutionContext : BasicTaskExecutionContext, IJobExecutionContext
    {
        /// <summary>
        /// Excluded from binary and XML serialization for the same reason as in
        /// JobExecutionContext: a live connection cannot travel with the context.
        /// </summary>
        [NonSerialized]
        [XmlIgnore]
        private ITaskExecutionMonitorAndControl _connection;

        [XmlIgnore]
        public TaskExecutionJob Job
        {
            get
            {
                return default(TaskExecutionJob);
            }
            set
            {
            }
        }

        public ITaskExecutionMonitorAndControl Connection
        {
            get
            {
                return default(ITaskExecutionMonitorAndControl);
            }
        }
    }

    /// <summary>
    /// Under DataContract, only the DataMember fields, ContextElement and TypeId, are serialized.
    /// The _context field and the Context, Content and Job properties are not sent.
    /// </summary>
    [DataContract]
    internal class ContextMessage
    {
        internal ContextMessage(IExecutionContext context, TaskExecutionJob job)
        {
        }

        internal ContextMessage(object context, TaskExecutionJob job)
        {
        }

        private object _context;

        /// <summary>
        /// The context travels as an XML element instead of as an object. TypeId records which type
        /// the receiving side must rebuild it as.
        /// </summary>
        [DataMember]
        private XmlElement ContextElement;

        [DataMember]
        private string TypeId;

        public object Content { get { return default(object); } set { } }

        public IExecutionContext Context
        {
            get
            {
                return default(IExecutionContext);
            }
            internal set
            {
            }
        }

        public TaskExecutionJob Job
        {
            get
            {
                return default(TaskExecutionJob);
            }
            internal set
            {
            }
        }

        /// <summary>
        /// Runs before the data members are written, so ContextElement and TypeId have to be filled
        /// from the current context at this point.
        /// </summary>
        [OnSerializing]
        private void OnSerializing(StreamingContext streamingContext)
        {
        }

        /// <summary>
        /// Runs after ContextElement and TypeId have been read, which is the earliest point the
        /// context can be rebuilt from them.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext streamingContext)
        {
        }

        private void _DeserializeContext()
        {
        }

        private Type _GetContextType()
        {
            return default(Type);
        }

    }

    /// <summary>
    /// Identifies a breakpoint by the Guid of its task plus a string Id. Both fields are
    /// DataMember, so the pair can be serialized.
    /// </summary>
    [DataContract]
    public class TaskExecutionBreakpoint
    {
        [DataMember]
        public Guid TaskId;

        [DataMember]
        public string Id;

        public TaskExecutionBreakpoint()
        {
        }

        public TaskExecutionBreakpoint(ITask t, string id)
        {
        }
    }
    #endregion

    #region Helpers classes

    /// <summary>
    /// Holds a list of callbacks and is itself an ITaskExecutionEvent. It can therefore be
    /// registered anywhere a single handler is expected while feeding several.
    /// </summary>
    internal class JobEventDispatcher : ITaskExecutionEvent
    {
        internal List<ITaskExecutionEvent> Callbacks;

        internal void AddCallback(ITaskExecutionEvent callback)
        {
        }

        public void NotifyEvent(TaskExecutionEvent e)
        {
        }
    }

    /// <summary>
    /// Wraps either a plain delegate or an ITaskExecutionEvent handler. The SynchronizationContext
    /// field allows an event to be delivered through that context instead of on the thread that
    /// raised it.
    /// </summary>
    internal class EventDispatcher : ITaskExecutionEvent
    {
        private Action<TaskExecutionEvent> _callback;

        private ITaskExecutionEvent _eventHandler;

        private SynchronizationContext _syncContext;

        internal EventDispatcher(Action<TaskExecutionEvent> callback)
        {
        }

        internal EventDispatcher(ITaskExecutionEvent eventHandler)
        {
        }

        public void NotifyEvent(TaskExecutionEvent e)
        {
        }

        public override bool Equals(object obj)
        {
            return true;
        }
    }
    #endregion
}
