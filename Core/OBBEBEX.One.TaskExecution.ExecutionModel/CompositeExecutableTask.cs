/*
 * Groups subtasks into one task and runs them over child scopes of the caller's scope. With a
 * plain context there is one scope per subtask. With an enumerable context there is one scope per
 * item, and each item scope runs every subtask. ExecuteTask builds the scopes first, then hands
 * them to ExecuteInternalParallel on a pool thread and blocks until it returns.
 * MaxDegreeOfParallelism, RunSequentially and ContinueOnError decide how the runs are spread out
 * and how failures end them.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Allegro.TaskExecution;

namespace OBBEBEX.One.TaskExecution.ExecutionModel
{
    public class CompositeExecutableTask : ExecutableTaskBase, ICompositeExecutableTask
    {
        /// <summary>
        /// Created on first read of TaskContainer. GetEstimatedDuration sums over this container,
        /// not over SubTasks.
        /// </summary>
        private ExecutableTaskContainer taskContainer;
        /// <summary>
        /// Reset at the start of each ExecuteInternalParallel call. It is a concurrent queue
        /// because Parallel.For threads may record failures at the same time.
        /// </summary>
        private ConcurrentQueue<Exception> exceptions;
        private bool continueOnError = true;
        /// <summary>
        /// The default of 1 makes runs sequential unless it is changed.
        /// </summary>
        private int maxDegreeOfParallelism = 1;

        public int MaxDegreeOfParallelism
        {
            get => maxDegreeOfParallelism;
            set => maxDegreeOfParallelism = value;
        }

        public CompositeExecutableTask()
        {
        }

        public CompositeExecutableTask(params IExecutableTask[] subTasks)
        {
            AddSubTasks(subTasks);
        }

        public bool ContinueOnError
        {
            get => continueOnError;
            set => continueOnError = value;
        }

        public override double GetEstimatedDuration()
        {
            // Tasks not derived from ExecutableTaskBase add nothing, and an empty container gives
            // 0.
            return TaskContainer.Tasks.OfType<ExecutableTaskBase>().Sum(e => e.GetEstimatedDuration());
        }

        public void AddSubTask(IExecutableTask task)
        {
            // Works on a copy and assigns it back, so the list held by SubTasks is replaced rather
            // than changed in place. Every subtask of the base type, not only the new one, gets
            // this composite as its parent again.
            var subTasks = SubTasks.ToList();
            subTasks.Add(task);
            subTasks.OfType<ExecutableTaskBase>().ToList().ForEach(t => t.ParentExecutableTask = this);
            SubTasks = subTasks;
        }

        public void AddSubTasks(params IExecutableTask[] tasks)
        {
            foreach (var task in tasks)
                AddSubTask(task);
        }

        public void RemoveSubTask(IExecutableTask task)
        {
            // Only the first equal entry is removed, and the removed task keeps its
            // ParentExecutableTask.
            var subTasks = SubTasks.ToList();
            subTasks.Remove(task);
            SubTasks = subTasks;
        }

        public bool RunSequentially { get; set; }

        /// <summary>
        /// The subtasks, each after the subtasks it depends on (see DependsOn).
        /// </summary>
        protected IEnumerable<IExecutableTask> SubTasksOrdered
        {
            get
            {
                var ordered = new List<IExecutableTask>();
                void Visit(IExecutableTask t, HashSet<IExecutableTask> path)
                {
                    // Tasks already placed are skipped, and dependencies that are not subtasks of
                    // this composite are left out.
                    if (ordered.Contains(t) || !SubTasks.Contains(t))
                        return;
                    // path holds the chain of tasks being visited that are not yet placed, so
                    // meeting one again means a cycle. For example, with subtasks [A, B] where A
                    // depends on B, visiting A places B first, giving [B, A].
                    if (!path.Add(t))
                        throw new InvalidOperationException("Subtask dependencies form a cycle.");
                    // Tasks not derived from ExecutableTaskBase count as having no dependencies.
                    foreach (var d in (t as ExecutableTaskBase)?.Dependencies ?? Enumerable.Empty<IExecutableTask>())
                        Visit(d, path);
                    ordered.Add(t);
                }

                foreach (var t in SubTasks)
                    Visit(t, new HashSet<IExecutableTask>());
                return ordered;
            }
        }

        /// <summary>
        /// Runs the subtasks over count scopes, in order or in parallel: a scope made for an item
        /// of an enumerable context runs every subtask, otherwise scope i runs subtask i. Each run
        /// is reported on its scope; with ContinueOnError the failures are raised together at the
        /// end, otherwise the first one stops the rest.
        /// </summary>
        protected void ExecuteInternalParallel(Func<IEnumerable<IExecutableTask>> tasks, Func<int, IScope> scopes, int count)
        {
            // Materialised once so that every call of run indexes the same ordering.
            var taskList = tasks().ToList();
            exceptions = new ConcurrentQueue<Exception>();

            void RunOne(IExecutableTask task, IScope s)
            {
                // Ties the scope to the task before any event is posted on it.
                s.Task = task;
                try
                {
                    // Checked before TaskStarted is posted.
                    s.CheckIfSuspendOrAbort();
                    s.PostEvent(TaskProgressEventType.TaskStarted);
                    task.Execute(s, s.Context);
                    s.Progress = 1;
                    s.PostEvent(TaskProgressEventType.TaskCompleted);
                }
                catch (ExecutableTaskAbortException)
                {
                    s.PostEvent(TaskProgressEventType.TaskAborted);
                    // Aborts are never queued; they always propagate, whatever ContinueOnError
                    // says.
                    throw;
                }
                catch (Exception ex)
                {
                    s.PostEvent(TaskProgressEventType.TaskFaulted, ex.Message);
                    exceptions.Enqueue(ex);
                    // Without ContinueOnError the error is rethrown at once, which in sequential
                    // mode skips the later runs. With it, the error waits in the queue and the
                    // runs go on.
                    if (!ContinueOnError)
                        throw;
                }
            }

            Action<int> run = i =>
            {
                var s = scopes(i);
                // Item scopes carry the TaskExecutionContext set by the enumerable overload. Each
                // runs the whole list one subtask after another, each in its own nested scope.
                if (s is Scope itemScope && itemScope.TaskExecutionContext != null)
                    foreach (var task in taskList)
                        RunOne(task, s.NestScope(task, s.Context));
                else
                    RunOne(taskList[i], s);
            };

            // Also taken whenever RunSequentially is set, whatever the limit.
            if (RunSequentially || MaxDegreeOfParallelism == 1)
            {
                for (var i = 0; i < count; i++)
                    run(i);
            }
            else
            {
                // A limit of zero or below becomes -1, which ParallelOptions reads as no limit: 0
                // gives -1, and 4 stays 4.
                var options = new ParallelOptions { MaxDegreeOfParallelism = MaxDegreeOfParallelism > 0 ? MaxDegreeOfParallelism : -1 };
                try
                {
                    Parallel.For(0, count, options, run);
                }
                catch (AggregateException ae) when (ae.InnerExceptions.OfType<ExecutableTaskAbortException>().Any())
                {
                    // An abort among the failures becomes one fresh abort, dropping the other
                    // inner exceptions. Other failures leave as the AggregateException from
                    // Parallel.For.
                    throw new ExecutableTaskAbortException();
                }
            }

            // The queue is non-empty here only when ContinueOnError let every run finish.
            if (!exceptions.IsEmpty)
                throw new AggregateException(exceptions);
        }

        protected override void ExecuteTask(IScope scope, object context)
        {
            // With no subtasks nothing runs and no events are posted.
            if (SubTasks.IsNullOrEmpty())
            {
                return;
            }

            // Any enumerable context, a string included, takes the per-item path.
            if (context is IEnumerable contextIEnumerable)
            {
                var t = Task.Run(() => ExecuteTask(scope, contextIEnumerable));
                // Wait wraps a failure in a further AggregateException, aborts included.
                t.Wait();
            }
            else
            {
                // One scope per subtask, all sharing the same context object.
                var subtaskScopes = new List<IScope>();
                for (var i = 0; i < SubTasks.Count; i++)
                {
                    subtaskScopes.Add(scope.CreateSubScope(context));
                }

                // Scope i runs the i-th task in dependency order. That order decides start order
                // only when the tasks run one at a time.
                var t = Task.Run(() => ExecuteInternalParallel(() => SubTasksOrdered, i => subtaskScopes[i], subtaskScopes.Count));
                t.Wait();
            }
        }

        protected void ExecuteTask(IScope scope, IEnumerable context)
        {
            var subtaskScopes = new List<IScope>();
            // An empty enumerable makes no scopes, so nothing runs.
            foreach (var ctx in context)
            {
                var childScope = scope.CreateSubScope(ctx);
                childScope.TaskExecutionContext = ctx;
                subtaskScopes.Add(childScope);
            }

            // Here count is the number of items, and subtasks run in list order rather than
            // dependency order.
            var t = Task.Run(() => ExecuteInternalParallel(() => SubTasks, i => subtaskScopes[i], subtaskScopes.Count));
            t.Wait();
        }

        [XmlIgnore]
        public IList<IExecutableTask> SubTasks { get; set; } = new List<IExecutableTask>();

        public ExecutableTaskContainer TaskContainer
        {
            get => taskContainer ?? (taskContainer = new ExecutableTaskContainer());
            set => taskContainer = value;
        }
    }
}
