using System.Runtime.CompilerServices;

namespace OBBEBEX.One.TaskExecution.ExecutionModel
{
    /// <summary>
    /// Typed builder: subclasses supply only BuildTask for TData, and ExecuteTask is sealed against
    /// overriding.
    /// </summary>
    public abstract class ExecutableTaskBuilder<TData> : ExecutableTaskBase<TData>
    {
        private object _lock;
        private IExecutableTask<TData> _task;

        protected abstract IExecutableTask<TData> BuildTask(TData data);

        [MethodImpl(MethodImplOptions.NoInlining)]
        sealed protected override void ExecuteTask(IScope scope, TData context)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected ExecutableTaskBuilder()
        {
        }
    }
}
