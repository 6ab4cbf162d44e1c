using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace OBBEBEX.One.TaskExecution.ExecutionModel
{
    /// <summary>
    /// One node of the execution tree: the task and context it runs with, its state, status and
    /// progress, and the abort/suspend control, which all scopes of a tree share with the root.
    /// Events posted here reach the progress callbacks of the tasks of this scope's chain.
    /// </summary>
    public class Scope : IScope
    {
        private readonly List<IScope> nestedScopes = new List<IScope>();
        private readonly ManualResetEventSlim resumed = new ManualResetEventSlim(true);
        private object context;
        private bool aborted;

        public Scope(IExecutableTask task, object context)
            : this(task, context, null)
        {
        }

        /// <summary>
        /// Root scope of a job.
        /// </summary>
        public Scope(object context, IExecutableTask task, Guid jobId)
            : this(task, context, null)
        {
            JobId = jobId;
        }

        protected Scope(IExecutableTask task, object context, Scope parentScope)
        {
            Task = task;
            this.context = context;
            ParentScope = parentScope;
            EventBehaviour = parentScope?.EventBehaviour ?? EventTriggerBehaviour.TriggerAll;
        }

        private static readonly AsyncLocal<IScope> current = new AsyncLocal<IScope>();

        /// <summary>The scope of the task running on this flow of execution.</summary>
        public static IScope Current { get => current.Value; internal set => current.Value = value; }

        public Guid JobId { get; }

        public IExecutableTask Task { get; set; }

        public object Context => context;

        /// <summary>
        /// The item of an enumerable context this scope was made for (see CompositeExecutableTask).
        /// </summary>
        public object TaskExecutionContext { get; set; }

        public IScope ParentScope { get; }

        public IScope RootScope => ParentScope == null ? this : ParentScope.RootScope;

        public TaskProgressEventType State { get; set; }

        public string Status { get; set; }

        public object CurrentState { get; set; }

        public double Progress { get; set; }

        public IEnumerable<IScope> NestedScopes
        {
            get { lock (nestedScopes) return nestedScopes.ToArray(); }
        }

        public IEnumerable<IScope> ScopeChain
        {
            get
            {
                for (IScope s = this; s != null; s = s.ParentScope)
                    yield return s;
            }
        }

        public EventTriggerBehaviour EventBehaviour { get; set; }

        public bool SuppressEvents { get; set; }

        internal void SetContext(object newContext)
        {
            context = newContext;
        }

        public IScope NestScope(IExecutableTask task, object context)
        {
            var child = new Scope(task, context, this);
            lock (nestedScopes)
                nestedScopes.Add(child);
            return child;
        }

        /// <summary>
        /// The progress of a scope with nested scopes is the mean of theirs.
        /// </summary>
        public void AggregateProgress()
        {
            var nested = NestedScopes.ToArray();
            if (nested.Length > 0)
                Progress = nested.Average(s => s.Progress);
        }

        public void Update()
        {
            PostEvent(State, CurrentState, Status);
        }

        public void PostEvent(TaskProgressEventType eventType, string status = null)
        {
            PostEvent(eventType, null, status);
        }

        public void PostEvent(TaskProgressEventType eventType, object attachment, string status = null)
        {
            State = eventType;
            CurrentState = attachment;
            if (status != null)
                Status = status;

            if (SuppressEvents || RootScope.SuppressEvents)
                return;

            foreach (var s in ScopeChain.Skip(1))
                s.AggregateProgress();

            var targets = EventBehaviour == EventTriggerBehaviour.TriggerRoot ? new[] { RootScope } : ScopeChain;
            foreach (var s in targets)
            {
                if (s.Task is IExecutableTaskEventNotification task)
                    task.PostEvent(s.Context, eventType, s.Progress, Status, attachment);
            }
        }

        #region ITaskController

        public bool IsAborted => ((Scope)RootScope).aborted;

        public bool IsSuspended => !((Scope)RootScope).resumed.IsSet;

        public void Suspend()
        {
            var root = (Scope)RootScope;
            root.resumed.Reset();
            PostEvent(TaskProgressEventType.TaskSuspended);
        }

        public void Resume()
        {
            var root = (Scope)RootScope;
            root.resumed.Set();
            PostEvent(TaskProgressEventType.TaskResumed);
        }

        /// <summary>
        /// Also releases a suspended tree, so that its waiting tasks see the abort.
        /// </summary>
        public void Abort()
        {
            var root = (Scope)RootScope;
            root.aborted = true;
            root.resumed.Set();
            PostEvent(TaskProgressEventType.TaskAborted);
        }

        #endregion

        #region IControlEventCoordination

        public void CheckIfSuspendOrAbort()
        {
            WaitIfJobIsSuspended();
            ExitIfJobIsAborted();
        }

        public void ExitIfJobIsAborted()
        {
            if (IsAborted)
                throw new ExecutableTaskAbortException();
        }

        public void WaitIfJobIsSuspended()
        {
            ((Scope)RootScope).resumed.Wait();
        }

        #endregion
    }
}
