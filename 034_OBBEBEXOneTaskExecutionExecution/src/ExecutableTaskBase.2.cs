using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace OBBEBEX.One.TaskExecution.ExecutionModel
{
    /// <summary>
    /// Typed variant: the object-based ExecuteTask is sealed so subclasses implement only the TData
    /// overload.
    /// </summary>
    public abstract class ExecutableTaskBase<TData> : ExecutableTaskBase, IExecutableTask<TData>, IExecutableTask
    {
        #region IExecutableTask<T> Members

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public void Execute(TData data)
        {
        }

        #endregion

        protected abstract void ExecuteTask(IScope scope, TData data);

        /// <summary>
        /// Sealed so every untyped call into a typed task goes through this single bridge to the
        /// TData overload.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        sealed protected override void ExecuteTask(IScope scope, object context)
        {

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Execute(IScope scope, TData context)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Task ExecuteAsync(IScope scope, TData context)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Task ExecuteAsync(TData context)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Obsolete("Use ExecuteAsync instead", true)]
        public Task Start(TData context)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected ExecutableTaskBase()
        {
        }
    }
}
