/*
 * Typed layer over the base task: the TData overloads box the data and pass it through the base
 * Execute and ExecuteAsync, so licence checkout and scope handling stay in one place, and the
 * sealed object override casts it back before calling the typed ExecuteTask that subclasses
 * implement.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace OBBEBEX.One.TaskExecution.ExecutionModel
{
    public abstract class ExecutableTaskBase<TData> : ExecutableTaskBase, IExecutableTask<TData>, IExecutableTask
    {
        #region IExecutableTask<T> Members

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public void Execute(TData data)
        {
            Execute(null, data);
        }

        /// <summary>
        /// The context of the latest run (see DataAdapterTask).
        /// </summary>
        public new TData EffectiveContext => base.EffectiveContext is TData data ? data : default;

        #endregion

        protected abstract void ExecuteTask(IScope scope, TData data);

        [MethodImpl(MethodImplOptions.NoInlining)]
        sealed protected override void ExecuteTask(IScope scope, object context)
        {
            // A matching value passes as is; otherwise the cast decides: null stays null for a
            // reference TData, while for TData int a null context throws NullReferenceException
            // and a string throws InvalidCastException.
            ExecuteTask(scope, context is TData data ? data : (TData)context);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Execute(IScope scope, TData context)
        {
            base.Execute(scope, (object)context);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Task ExecuteAsync(IScope scope, TData context)
        {
            return base.ExecuteAsync(scope, context);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Task ExecuteAsync(TData context)
        {
            return ExecuteAsync(null, context);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Obsolete("Use ExecuteAsync instead", true)]
        public Task Start(TData context)
        {
            return ExecuteAsync(context);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected ExecutableTaskBase()
        {
        }
    }
}
