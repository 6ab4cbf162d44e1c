/*
 * Runs the Do task once for each item that In yields from the input data. Each item gets a new
 * subtask scope holding it as context, and the items run either in order or in parallel. Finally
 * is then called with the data and the items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Allegro.TaskExecution;
using ScopeExtensions = Allegro.TaskExecution.ScopeExtensions;

namespace OBBEBEX.One.TaskExecution.ExecutionModel
{
    public class Foreach<TData, TIteration> : ExecutableTaskBase<TData>
    {
        private bool runSequentially;

        public bool RunSequentially { get { return runSequentially; } set { runSequentially = value; } }
        public int MaxDegreeOfParallelism { get; set; }
        public Func<TData, IEnumerable<TIteration>> In { get; set; }
        public Action<TData, IEnumerable<TIteration>> Finally { get; set; }
        public IExecutableTask<TIteration> Do { get; set; }

        protected override void ExecuteTask(IScope scope, TData data)
        {
            // All scopes are built before any item runs. In is called again for Finally, so
            // Finally receives a second evaluation rather than this list.
            IList<IScope> subtaskScopes = In(data).Select(d =>
            {
                var s = ScopeExtensions.CreateSubtaskScope(scope);
                ScopeExtensions.AddContext(s, d);
                return s;
            }).ToList();

            Action<IScope> executeSubtask = s => Do.Execute(s);

            if (RunSequentially)
            {
                foreach (IScope s in subtaskScopes)
                    executeSubtask(s);
            }
            else
            {
                // A non-positive value becomes -1, which Parallel treats as unlimited.
                ParallelOptions options = new ParallelOptions { MaxDegreeOfParallelism = MaxDegreeOfParallelism > 0 ? MaxDegreeOfParallelism : -1 };
                Parallel.ForEach(subtaskScopes, options, executeSubtask);
            }

            // Finally runs only after every subtask returns; an exception from Do propagates and
            // skips it.
            if (Finally != null)
            {
                Finally(data, In(data));
            }
        }
    }
}
