/*
 * Wraps an execution context so that it is created lazily, and moves contexts between processes as
 * XML. TaskExecutionContextBase forwards every IExecutionContext member to a TContext, calling
 * EnsureInitialized first, so a wrapper that was built empty or deserialized gets a fresh context
 * on first use. ContextMessage sends a context as an XML element plus its assembly-qualified type
 * name, and rebuilds it on arrival by resolving that name through two type registries.
 * JobEventDispatcher fans one event out to many callbacks, while EventDispatcher delivers to a
 * single callback or handler on the SynchronizationContext captured when it was built.
 */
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
using ExecutionModel = OBBEBEX.One.TaskExecution.ExecutionModel;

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
        /// This is the only public property not marked XmlIgnore, so it is what XML serialization
        /// of the wrapper carries. Every other member reaches the context through it.
        /// </summary>
        public TContext Context { get; set; }

        protected TaskExecutionContextBase()
        {
        }

        /// <summary>
        /// Lazy creation is allowed by the new() constraint on TContext. Connection does not call
        /// it directly but goes through Job, so every member ends up initialized.
        /// </summary>
        protected void EnsureInitialized()
        {
            if (Context == null)
                Context = new TContext();
        }

        #region IExecutionContext interface implementation

        [XmlIgnore]
        public object this[string varName]
        {
            get
            {
                EnsureInitialized();
                return Context[varName];
            }
            set
            {
                EnsureInitialized();
                Context[varName] = value;
            }
        }

        [XmlIgnore]
        public IList<IContextVariable> Variables
        {
            get
            {
                EnsureInitialized();
                return Context.Variables;
            }
        }

        public bool HasVariable(string varName)
        {
            EnsureInitialized();
            return Context.HasVariable(varName);
        }

        [XmlIgnore]
        public IExecutionProgressAggregator ProgressAggregator
        {
            get
            {
                EnsureInitialized();
                return Context.ProgressAggregator;
            }
            set
            {
                EnsureInitialized();
                Context.ProgressAggregator = value;
            }
        }

        [XmlIgnore]
        public object This
        {
            get { EnsureInitialized(); return Context.This; }
        }

        [XmlIgnore]
        public object Data
        {
            get { EnsureInitialized(); return Context.Data; }
            set { EnsureInitialized(); Context.Data = value; }
        }

        [XmlIgnore]
        public ExecutionEvent Event
        {
            get { EnsureInitialized(); return Context.Event; }
        }

        public void SetProgressAndCompute(ITask task, double progress, string msg)
        {
            EnsureInitialized();
            Context.SetProgressAndCompute(task, progress, msg);
        }

        public void CheckIfSuspendOrAbort()
        {
            EnsureInitialized();
            Context.CheckIfSuspendOrAbort();
        }

        [XmlIgnore]
        public IExecutionContext OuterContext { get { EnsureInitialized(); return Context.OuterContext; } }

        [XmlIgnore]
        public IExecutionContext RootContext { get { EnsureInitialized(); return Context.RootContext; } }

        [XmlIgnore]
        public bool IsExecuting { get { EnsureInitialized(); return Context.IsExecuting; } }

        public void Clear()
        {
            EnsureInitialized();
            Context.Clear();
        }

        #endregion

        /// <summary>
        /// When Context is not an ExecutionContextBase, the getter returns null and the setter does
        /// nothing.
        /// </summary>
        [XmlIgnore]
        public TaskExecutionJob Job
        {
            get
            {
                EnsureInitialized();
                return (Context as ExecutionContextBase)?.Job;
            }
            set
            {
                EnsureInitialized();
                if (Context is ExecutionContextBase c)
                    c.Job = value;
            }
        }

        /// <summary>
        /// Derived entirely from Job, so it is null whenever no job is attached.
        /// </summary>
        [XmlIgnore]
        public ITaskExecutionMonitorAndControl Connection
        {
            get
            {
                return Job?.Connection;
            }
        }
    }

    /// <summary>
    /// Fixes TContext to BasicTaskExecutionContext for wrappers that need no other context type.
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
    /// Connection prefers the non-serialized _connection field and falls back on the job's
    /// connection. After deserialization only the job route remains.
    /// </summary>
    public abstract class BasicJobExecutionContext : BasicTaskExecutionContext, IJobExecutionContext
    {
        [NonSerialized]
        [XmlIgnore]
        private ITaskExecutionMonitorAndControl _connection;

        /// <summary>
        /// Hides the inherited Job with the same get and set, adding XmlIgnore so the job is not
        /// written with the context.
        /// </summary>
        [XmlIgnore]
        public new TaskExecutionJob Job
        {
            get
            {
                return base.Job;
            }
            set
            {
                base.Job = value;
            }
        }

        public ITaskExecutionMonitorAndControl Connection
        {
            get
            {
                return _connection ?? Job?.Connection;
            }
        }
    }

    /// <summary>
    /// Only ContextElement and TypeId are data members, so _job is not transferred. On the
    /// receiving side Job stays null until it is set again.
    /// </summary>
    [DataContract]
    internal class ContextMessage
    {
        /// <summary>
        /// The cast to object sends the call to the other overload. Without it the constructor
        /// would call itself.
        /// </summary>
        internal ContextMessage(IExecutionContext context, TaskExecutionJob job = null)
            : this((object)context, job)
        {
        }

        internal ContextMessage(object context, TaskExecutionJob job = null)
        {
            _context = context;
            Job = job;
        }

        private TaskExecutionJob _job;

        private object _context;

        [DataMember]
        private XmlElement ContextElement;

        [DataMember]
        private string TypeId;

        /// <summary>
        /// Content returns whatever was stored. Context returns null when that object is not an
        /// IExecutionContext.
        /// </summary>
        public object Content { get { return _context; } set { _context = value; } }

        public IExecutionContext Context
        {
            get
            {
                return _context as IExecutionContext;
            }
            internal set
            {
                _context = value;
            }
        }

        public TaskExecutionJob Job
        {
            get
            {
                return _job;
            }
            internal set
            {
                _job = value;
            }
        }

        /// <summary>
        /// Fills the two data members from _context just before they are written. With a null
        /// context both are null.
        /// </summary>
        [OnSerializing]
        private void OnSerializing(StreamingContext streamingContext)
        {
            TypeId = _context?.GetType().AssemblyQualifiedName;
            ContextElement = _context?.ToXmlElement();
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext streamingContext)
        {
            _DeserializeContext();
        }

        /// <summary>
        /// If the type cannot be resolved or no element arrived, _context keeps its default null.
        /// </summary>
        private void _DeserializeContext()
        {
            Type type = _GetContextType();
            if (type != null && ContextElement != null)
                _context = type.FromXmlElement(ContextElement);
        }

        /// <summary>
        /// The general registry is tried first. The ExecutionModel registry is consulted only when
        /// the first returns null.
        /// </summary>
        private Type _GetContextType()
        {
            return CommonTypes.TryResolve(TypeId) ?? ExecutionModel.CommonTypes.TryResolve(TypeId);
        }

    }

    /// <summary>
    /// Identifies a breakpoint by the task's Oid together with a caller-chosen string id.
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
            // Tasks that do not implement IGloballyIdentifiable fall back to Guid.Empty.
            TaskId = (t as ExecutionModel.IGloballyIdentifiable)?.Oid ?? Guid.Empty;
            Id = id;
        }
    }
    #endregion

    #region Helpers classes

    internal class JobEventDispatcher : ITaskExecutionEvent
    {
        internal List<ITaskExecutionEvent> Callbacks = new List<ITaskExecutionEvent>();

        /// <summary>
        /// Null callbacks are ignored. Duplicates are kept, so a callback added twice receives each
        /// event twice, and one Remove takes away only one of those copies.
        /// </summary>
        internal void AddCallback(ITaskExecutionEvent callback)
        {
            if (callback == null)
                return;
            lock (Callbacks)
                Callbacks.Add(callback);
        }

        /// <summary>
        /// Removes the callback; with none left there is no dispatcher (null).
        /// </summary>
        internal JobEventDispatcher Remove(ITaskExecutionEvent callback)
        {
            lock (Callbacks)
            {
                Callbacks.Remove(callback);
                return Callbacks.Count == 0 ? null : this;
            }
        }

        /// <summary>
        /// Callbacks are copied under the lock and invoked outside it, so a callback can add or
        /// remove entries during dispatch without deadlocking. An exception from one callback ends
        /// the loop for the ones after it.
        /// </summary>
        public void NotifyEvent(TaskExecutionEvent e)
        {
            ITaskExecutionEvent[] callbacks;
            lock (Callbacks)
                callbacks = Callbacks.ToArray();
            foreach (var callback in callbacks)
                callback.NotifyEvent(e);
        }
    }

    /// <summary>
    /// Captures SynchronizationContext.Current on the constructing thread, for example a UI thread,
    /// so events reach the callback there.
    /// </summary>
    internal class EventDispatcher : ITaskExecutionEvent
    {
        private Action<TaskExecutionEvent> _callback;

        private ITaskExecutionEvent _eventHandler;

        private SynchronizationContext _syncContext;

        internal EventDispatcher(Action<TaskExecutionEvent> callback)
        {
            _callback = callback;
            _syncContext = SynchronizationContext.Current;
        }

        internal EventDispatcher(ITaskExecutionEvent eventHandler)
        {
            _eventHandler = eventHandler;
            _syncContext = SynchronizationContext.Current;
        }

        /// <summary>
        /// With a captured context, delivery is posted asynchronously and NotifyEvent returns
        /// before the callback runs. Otherwise the callback runs synchronously on the calling
        /// thread.
        /// </summary>
        public void NotifyEvent(TaskExecutionEvent e)
        {
            Action deliver = () =>
            {
                _callback?.Invoke(e);
                _eventHandler?.NotifyEvent(e);
            };
            if (_syncContext != null)
                _syncContext.Post(_ => deliver(), null);
            else
                deliver();
        }

        /// <summary>
        /// Two dispatchers are equal when they deliver to the same delegate or handler.
        /// </summary>
        public override bool Equals(object obj)
        {
            // The captured SynchronizationContext is not compared. This lets a list Remove find a
            // dispatcher built again around the same delegate.
            return obj is EventDispatcher d && Equals(d._callback, _callback) && Equals(d._eventHandler, _eventHandler);
        }

        /// <summary>
        /// Null parts count as 0, which keeps the hash consistent with Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return (_callback?.GetHashCode() ?? 0) ^ (_eventHandler?.GetHashCode() ?? 0);
        }
    }
    #endregion
}
