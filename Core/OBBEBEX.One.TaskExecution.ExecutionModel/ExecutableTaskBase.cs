/*
 * Base class for a unit of work that sits in a tree of tasks, reports progress and runs either on
 * the calling thread or as a started Task. A caller registers listeners through NotifyProgress or
 * TaskStatusChanged, then starts a run with Execute or ExecuteAsync. Execute checks out licences
 * and hands control to the subclass's ExecuteTask, which may call PostEvent to fan out events and
 * CheckIfSuspendOrAbort to honour the scope. The parent link drives RootExecutableTask and the
 * inheritance of breakpoints, while Inspect, FindFirst and FindAll walk the subtasks of composite
 * tasks. Listener lists are guarded by locking the instance itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using OBBEBEX.One.TaskExecution.ExecutionModel.Core;
using System.Threading.Tasks;
using System.Xml.Serialization;

namespace OBBEBEX.One.TaskExecution.ExecutionModel
{
    public abstract class ExecutableTaskBase : IExecutableTask, IExecutableTaskHierarchy, IExecutableTaskEventNotification, IExecutableTaskMonitorAndControl, IGloballyIdentifiable, IInspectable<IExecutableTask>, ISearchable<IExecutableTask>, ITaskCapabilitiesRequirementsMatching
    {
        /// <summary>
        /// Breakpoints a task gets when it has no parent of this class to copy from; each task
        /// copies them into its own list, so this array is not changed through BreakPoints.
        /// </summary>
        private static string[] defaultBreakpoints = new string[] { "B", "E" };

        /// <summary>
        /// Tasks registered through DependsOn; stays null until the first registration.
        /// </summary>
        private List<IExecutableTask> _dependsOn;
        private List<string> _breakPoints;
        private Guid _oid;
        /// <summary>
        /// Context-free progress callbacks, already wrapped by Deliver; created lazily and guarded
        /// by locking the instance.
        /// </summary>
        private List<TaskProgressNotification> _callbacks;
        /// <summary>
        /// Progress callbacks keyed by the context object given to NotifyProgress; PostEvent adds
        /// them only for an event posted with an equal context, as the dictionary's default
        /// comparer decides.
        /// </summary>
        private Dictionary<object, List<TaskProgressNotification>> _contextCallbackTable;
        private Action<TaskStatusEvent> _taskStatusChanges;

        /// <summary>
        /// Shared by every task instance; GetLicenseService returns it.
        /// </summary>
        public static ITaskLicenseService TaskLicenseService
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }

        /// <summary>
        /// Each instance gets a fresh Oid, and Name defaults to the runtime type name, so a
        /// subclass CopyTask is named CopyTask until renamed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected ExecutableTaskBase() { _oid = Guid.NewGuid(); Name = GetType().Name; }
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected ExecutableTaskBase(string name) : this() { Name = name; }

        public double EstimatedDuration { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        #region IExecutableTask Members

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual double GetEstimatedDuration() { return EstimatedDuration; }

        public Guid Oid { [MethodImpl(MethodImplOptions.NoInlining)] get { return _oid; } [MethodImpl(MethodImplOptions.NoInlining)] set { _oid = value; } }
        public string Name
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            get;
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            set;
        }

        [XmlIgnore]
        public IExecutableTask RootExecutableTask
        {
            // Follows parent links upward: for A above B above C, all deriving from this class,
            // C's root is A. A parent of another IExecutableTask type ends the walk and is
            // returned as root, and a task with no parent is its own root.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => (ParentExecutableTask as ExecutableTaskBase)?.RootExecutableTask ?? ParentExecutableTask ?? this;
        }

        /// <summary>
        /// The context of the latest run (see DataAdapterTask).
        /// </summary>
        [XmlIgnore]
        public object EffectiveContext { get; private set; }

        [XmlIgnore]
        public IExecutableTask ParentExecutableTask { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] internal set; }

        [XmlIgnore]
        public ITaskProcessingCapabilityRequirement RequiredCapability
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }

        /// <summary>
        /// A task with no requirement accepts any processing unit, even one offering no
        /// capabilities; otherwise at least one capability must satisfy Matches, so an empty
        /// sequence fails.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual bool MatchCapabilitiesWithRequirements(IEnumerable<ITaskProcessingCapability> capabilities) { return RequiredCapability == null || capabilities.Any(RequiredCapability.Matches); }

        #endregion

        #region IExecutableTaskHierarchy Members

        /// <summary>
        /// Delivery order is the context-free callbacks, then those registered for this context,
        /// then TaskStatusChanged handlers. The lists are copied under the lock and the callbacks
        /// run outside it on that copy, so a callback that registers another listener does not
        /// change the list being walked; the new one first hears the next event.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PostEvent(object context, TaskProgressEventType eventType, double progress,
            string message, object attachment)
        {
            if (EventsAreSuppressed())
                return;

            List<TaskProgressNotification> callbacks;
            lock (this)
            {
                callbacks = new List<TaskProgressNotification>(_callbacks ?? new List<TaskProgressNotification>());
                // A null context reaches only the context-free callbacks; it is not used as a
                // dictionary key here.
                if (context != null && _contextCallbackTable != null && _contextCallbackTable.TryGetValue(context, out var forContext))
                    callbacks.AddRange(forContext);
            }

            foreach (var callback in callbacks)
                callback(this, context, eventType, progress, message, attachment);

            _taskStatusChanges?.Invoke(new TaskStatusEvent { Task = this, Context = context, EventType = eventType, Progress = progress, Message = message, Attachment = attachment });
        }

        /// <summary>
        /// Appends in call order; registering the same task twice keeps both entries.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DependsOn(IExecutableTask task)
        {
            (_dependsOn ??= new List<IExecutableTask>()).Add(task);
        }

        /// <summary>
        /// The tasks DependsOn named, which a composite runs first.
        /// </summary>
        internal IEnumerable<IExecutableTask> Dependencies => _dependsOn ?? Enumerable.Empty<IExecutableTask>();

        #endregion

        #region IExecutableTaskEventNotification

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void NotifyProgress(TaskProgressNotification callback)
        {
            NotifyProgress(callback, true);
        }

        /// <summary>
        /// Synchronous callbacks run on the thread that posts the event; the others are queued to
        /// the thread pool by Deliver, so their order relative to each other is not kept.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void NotifyProgress(TaskProgressNotification callback, bool synchronous)
        {
            lock (this)
                (_callbacks ??= new List<TaskProgressNotification>()).Add(Deliver(callback, synchronous));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void NotifyProgress(TaskProgressNotification callback, object context)
        {
            NotifyProgress(callback, context, true);
        }

        /// <summary>
        /// The context is used as a dictionary key, so it must not be null; Dictionary throws
        /// ArgumentNullException for a null key. Several callbacks may share one context and are
        /// kept in registration order.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void NotifyProgress(TaskProgressNotification callback, object context, bool synchronous)
        {
            lock (this)
            {
                _contextCallbackTable ??= new Dictionary<object, List<TaskProgressNotification>>();
                if (!_contextCallbackTable.TryGetValue(context, out var list))
                    _contextCallbackTable[context] = list = new List<TaskProgressNotification>();
                list.Add(Deliver(callback, synchronous));
            }
        }

        /// <summary>
        /// An asynchronous callback is handed each event on the thread pool.
        /// </summary>
        private static TaskProgressNotification Deliver(TaskProgressNotification callback, bool synchronous)
        {
            if (synchronous)
                return callback;
            // The poster's call returns once the work item is queued, so a slow or failing
            // callback runs on a pool thread rather than in PostEvent.
            return (t, c, e, p, m, a) => ThreadPool.QueueUserWorkItem(_ => callback(t, c, e, p, m, a));
        }

        public event Action<TaskStatusEvent> TaskStatusChanged { [MethodImpl(MethodImplOptions.NoInlining)] add { _taskStatusChanges += value; } [MethodImpl(MethodImplOptions.NoInlining)] remove { _taskStatusChanges -= value; } }
        #endregion

        #region helpers

        /// <summary>
        /// The subclass's work; Execute calls it once per run while licences are checked out.
        /// </summary>
        protected abstract void ExecuteTask(IScope scope, object context);
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void PreExecute(IScope scope, object context)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void PostExecute(IScope scope, object context)
        {
        }

        #endregion

        #region IExecutableTaskMonitorAndControl


        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CheckIfSuspendOrAbort(IScope context)
        {
            // A null scope means nothing can request a suspend or abort, so the call does nothing.
            context?.CheckIfSuspendOrAbort();
        }

        #endregion

        [XmlIgnore]
        public IList<string> BreakPoints
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // The list is built on first read and then owned by this task, so edits to it
                // reach only descendants that read their own list afterwards.
                if (this._breakPoints == null)
                {
                    ExecutableTaskBase source = null;
                    // RootExecutableTask is consulted only with no parent, and then it is this
                    // task itself, so the default list is used; a task under a parent of another
                    // type also gets the defaults.
                    if (this.ParentExecutableTask != null)
                    {
                        source = this.ParentExecutableTask as ExecutableTaskBase;
                    }
                    else if (this.RootExecutableTask != null)
                    {
                        source = this.RootExecutableTask as ExecutableTaskBase;
                    }

                    // Example: a child read after its parent's list became B, E, X starts as its
                    // own copy of B, E, X; adding Y to the parent later does not reach that child.
                    this._breakPoints = source != null && source != this
                        ? new List<string>(source.BreakPoints)
                        : new List<string>(defaultBreakpoints);
                }

                return this._breakPoints;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Execute(object context)
        {
            this.Execute(null, context);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Execute(IScope scope, object context)
        {
            // Runs the subclass work directly on the calling thread; PreExecute and PostExecute
            // are not called from here. The licences the task class requires are held meanwhile.
            EffectiveContext = context;
            // Without a scope, Scope.Current keeps whatever value it had before the call.
            if (scope != null)
                Scope.Current = scope;
            // The using block disposes the checker even when ExecuteTask throws.
            using (var licenses = new TaskLicenseChecker(this))
            {
                licenses.CheckOutLicenses();
                ExecuteTask(scope, context);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void WaitOnTaskCompletion(object context)
        {
            // Any other context, null included, returns at once; a faulted Task makes Wait throw
            // AggregateException.
            if (context is Task)
                ((Task)context).Wait();
        }

        /// <summary>
        /// Pre-order walk that stops at the first false: this task is tested first, then each
        /// subtask in turn; an inspectable subtask checks its own subtree, any other is tested
        /// alone. A non-composite task checks only itself.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual bool Inspect(Predicate<IExecutableTask> inspector)
        {
            if (!inspector(this))
                return false;
            foreach (var subTask in (this as ICompositeExecutableTask)?.SubTasks ?? Enumerable.Empty<IExecutableTask>())
            {
                if (!(subTask is IInspectable<IExecutableTask> inspectable ? inspectable.Inspect(inspector) : inspector(subTask)))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Builds the full match list before taking the first entry, so the condition runs on every
        /// task in the tree; the result is the first match in pre-order, or null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IExecutableTask FindFirst(Predicate<IExecutableTask> condition)
        {
            var foundTasks = FindAll(condition);
            if (foundTasks != null)
                return foundTasks.FirstOrDefault();

            return null;
        }

        /// <summary>
        /// Pre-order result: this task first if it matches, then each subtask followed by its own
        /// matches.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<IExecutableTask> FindAll(Predicate<IExecutableTask> condition)
        {
            var foundTasks = new List<IExecutableTask>();

            if (condition(this))
                foundTasks.Add(this);

            FindSubTasks(foundTasks, condition);

            return foundTasks;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void FindSubTasks(List<IExecutableTask> foundTasks, Predicate<IExecutableTask> condition)
        {
            // Only subtasks deriving from this class are searched further, and through
            // FindSubTasks, so a subtask is tested once and not again as the head of its own
            // search.
            foreach (var subTask in (this as ICompositeExecutableTask)?.SubTasks ?? Enumerable.Empty<IExecutableTask>())
            {
                if (condition(subTask))
                    foundTasks.Add(subTask);
                (subTask as ExecutableTaskBase)?.FindSubTasks(foundTasks, condition);
            }
        }

        /// <summary>
        /// Once created, the callback list and table are not set back to null here, so registering
        /// one listener keeps events flowing; removing every TaskStatusChanged handler does make
        /// that delegate null again.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected bool EventsAreSuppressed()
        {
            // Nobody listens.
            return _callbacks == null && _contextCallbackTable == null && _taskStatusChanges == null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal ITaskLicenseService GetLicenseService()
        {
            return TaskLicenseService;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ActionTypeMatchesCapability(ITaskProcessingCapability c)
        {
            return true;
        }

        /// <summary>
        /// Creates the task and starts it on the current scheduler, returning it so the caller can
        /// wait. The fault-only continuation reads Exception, which marks a failure as observed;
        /// Wait on the returned task still throws it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Task ExecuteAsync(IScope scope, object context)
        {
            Task taskItself = new Task(() => Execute(scope, context));
            taskItself.ContinueWith(t => { var x = t.Exception; }, TaskContinuationOptions.OnlyOnFaulted);
            taskItself.Start();

            return taskItself;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Task ExecuteAsync(object context)
        {
            return ExecuteAsync(null, context);
        }

        /// <summary>
        /// Obsolete as an error, so any call fails to compile; it only forwards to ExecuteAsync.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Obsolete("Use ExecuteAsync instead", true)]
        public Task Start(object context)
        {
            return ExecuteAsync(context);
        }
    }
}
