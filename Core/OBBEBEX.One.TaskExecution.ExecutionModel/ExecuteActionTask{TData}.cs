/*
 * Typed action task: runs either a delegate taking the scope and the data or one taking only the
 * data, on the executing thread or, when asked and a context was captured by the constructor,
 * synchronously on that synchronisation context.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Xml.Serialization;

namespace OBBEBEX.One.TaskExecution.ExecutionModel
{
    public class ExecuteActionTask<TData> : ExecutableTaskBase<TData>
    {
        private SynchronizationContext _syncContext;
        private Action<IScope, TData> _scopedActionToExecute;
        private Action<TData> _actionToExecute;

        /// <summary>
        /// Takes precedence over ActionToExecute when both are set.
        /// </summary>
        [XmlIgnore]
        public Action<IScope, TData> ScopedActionToExecute
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            private get => _scopedActionToExecute;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => _scopedActionToExecute = value;
        }

        [XmlIgnore]
        public Action<TData> ActionToExecute
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            private get => _actionToExecute;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => _actionToExecute = value;
        }

        private bool _invokeOnCurrentThread;

        /// <summary>
        /// No synchronisation context is captured here, so InvokeActionOnCurrentThread has no
        /// effect for tasks made with this constructor.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ExecuteActionTask()
        {
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ExecuteActionTask(Action<TData> exec)
            : this(exec, false)
        {
        }
        /// <summary>
        /// The scoped overload hands the action the scope, which is null when the run started
        /// without one.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ExecuteActionTask(Action<IScope, TData> exec)
            : this(exec, false)
        {
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ExecuteActionTask(Action<TData> exec, bool invokeActionOnCurrentThread)
        {
            _actionToExecute = exec;
            _invokeOnCurrentThread = invokeActionOnCurrentThread;
            _syncContext = SynchronizationContext.Current;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ExecuteActionTask(Action<IScope, TData> exec, bool invokeActionOnCurrentThread)
        {
            _scopedActionToExecute = exec;
            _invokeOnCurrentThread = invokeActionOnCurrentThread;
            _syncContext = SynchronizationContext.Current;
        }

        public bool InvokeActionOnCurrentThread
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => _invokeOnCurrentThread;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => _invokeOnCurrentThread = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void ExecuteTask(IScope scope, TData context)
        {
            CheckIfSuspendOrAbort(scope);
            // The closure captures scope and context, so Send gets null as its state; the
            // delegates are read when run executes, not when the closure is built.
            Action run = () =>
            {
                if (_scopedActionToExecute != null)
                    _scopedActionToExecute(scope, context);
                else
                    _actionToExecute?.Invoke(context);
            };
            // Send waits for the captured context to finish run, so Execute returns only after the
            // action completes on either path.
            if (InvokeActionOnCurrentThread && _syncContext != null)
                _syncContext.Send(_ => run(), null);
            else
                run();
        }
    }
}
