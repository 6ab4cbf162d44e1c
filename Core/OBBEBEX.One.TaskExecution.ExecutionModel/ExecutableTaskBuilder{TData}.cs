/*
 * Typed form of the lazy builder: BuildTask receives the first run's data, and the task it returns
 * then runs with the data of each call.
 */
using System.Runtime.CompilerServices;

namespace OBBEBEX.One.TaskExecution.ExecutionModel
{
    public abstract class ExecutableTaskBuilder<TData> : ExecutableTaskBase<TData>
    {
        private object _lock;
        private IExecutableTask<TData> _task;

        protected abstract IExecutableTask<TData> BuildTask(TData data);

        [MethodImpl(MethodImplOptions.NoInlining)]
        sealed protected override void ExecuteTask(IScope scope, TData context)
        {
            // The task is built once, from the data of the first run, and reused after.
            lock (_lock)
            {
                if (_task == null)
                    _task = BuildTask(context);
            }

            // Only creation is serialised, so a slow BuildTask delays concurrent first runs, while
            // a long execution holds no lock.
            _task.Execute(scope, context);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected ExecutableTaskBuilder()
        {
            _lock = new object();
        }
    }
}
