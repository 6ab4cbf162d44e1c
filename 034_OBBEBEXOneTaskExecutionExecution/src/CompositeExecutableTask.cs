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
    /// <summary>
    /// Runs its subtasks over one context, or over each item when the context is an enumerable;
    /// subtasks get Parent set to this instance when added through AddSubTask.
    /// </summary>
    public class CompositeExecutableTask : ExecutableTaskBase, ICompositeExecutableTask
    {
        private ExecutableTaskContainer taskContainer;
        private ConcurrentQueue<Exception> exceptions;
        private bool continueOnError = true;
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
            // Sums the executers held in TaskContainer, not SubTasks, so the estimate only covers
            // tasks placed in the container.
            return TaskContainer.TaskExecuters.Sum(e => e.GetEstimatedDuration());
        }

        public void AddSubTask(IExecutableTask task)
        {
            // SubTasks is replaced with a new list rather than mutated, so a caller holding the
            // old list does not see the change.
            var subTasks = SubTasks.ToList();
            subTasks.Add(task);
            subTasks.ForEach(t => t.Parent = this);
            SubTasks = subTasks;
        }

        public void RemoveSubTask(IExecutableTask task)
        {
            var subTasks = SubTasks.ToList();
            subTasks.Remove(task);
            SubTasks = subTasks;
        }

        public bool RunSequentially { get; set; }

        protected override void ExecuteTask(IScope scope, object context)
        {
            // Empty or null subtasks make the task a no-op, so no child scopes are created.
            if (SubTasks.IsNullOrEmpty())
            {
                return;
            }

            // An enumerable context takes precedence: each item gets its own sub-scope instead of
            // one scope per subtask.
            if (context is IEnumerable contextIEnumerable)
            {
                var t = Task.Run(() => ExecuteTask(scope, contextIEnumerable));
                t.Wait();
            }
            else
            {
                // One sub-scope per subtask, all over the same context, indexed to match
                // SubTasksOrdered.
                var subtaskScopes = new List<IScope>();
                for (var i = 0; i < SubTasks.Count; i++)
                {
                    subtaskScopes.Add(scope.CreateSubScope(context));
                }

                var t = Task.Run(() => ExecuteInternalParallel(() => SubTasksOrdered, i => subtaskScopes[i], subtaskScopes.Count));
                t.Wait();
            }
        }

        protected void ExecuteTask(IScope scope, IEnumerable context)
        {
            // The number of scopes equals the number of items, not subtasks; an empty enumerable
            // yields zero scopes.
            var subtaskScopes = new List<IScope>();
            foreach (var ctx in context)
            {
                var childScope = scope.CreateSubScope(ctx);
                childScope.TaskExecutionContext = ctx;
                subtaskScopes.Add(childScope);
            }

            var t = Task.Run(() => ExecuteInternalParallel(() => SubTasks, i => subtaskScopes[i], subtaskScopes.Count));
            t.Wait();
        }

        /// <summary>
        /// Excluded from XML serialization; subtasks must be rebuilt after deserializing.
        /// </summary>
        [XmlIgnore]
        public IList<IExecutableTask> SubTasks { get; set; }

        public ExecutableTaskContainer TaskContainer
        {
            get => taskContainer ?? (taskContainer = new ExecutableTaskContainer());
            set => taskContainer = value;
        }
    }
}
