/*
 * Task whose work is a second task, produced by BuildTask on the first run and executed with the
 * context of every run.
 */
using System.Runtime.CompilerServices;

namespace OBBEBEX.One.TaskExecution.ExecutionModel
{
    public abstract class ExecutableTaskBuilder : ExecutableTaskBase
    {
        private object _lock;
        private IExecutableTask _task;

        protected abstract IExecutableTask BuildTask(object data);
        [MethodImpl(MethodImplOptions.NoInlining)]
        sealed protected override void ExecuteTask(IScope scope, object context)
        {
            // The task is built once, from the data of the first run, and reused after.
            lock (_lock)
            {
                if (_task == null)
                    _task = BuildTask(context);
            }

            // Building happens under the lock so concurrent first runs create one task, but
            // execution happens outside it, so concurrent runs share the built task.
            _task.Execute(scope, context);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected ExecutableTaskBuilder()
        {
            _lock = new object();
        }
    }
}
