/*
 * Runs a parameterless delegate as a task, optionally sending it to the synchronisation context
 * captured at construction and waiting there until it finishes.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Xml.Serialization;

namespace OBBEBEX.One.TaskExecution.ExecutionModel
{
    public class ExecuteActionTask : ExecutableTaskBase
    {
        private SynchronizationContext _syncContext;
        private Action _actionToExecute;

        /// <summary>
        /// Write-only from outside; a null action makes a run do nothing beyond the abort check.
        /// </summary>
        [XmlIgnore]
        public Action ActionToExecute
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            private get => _actionToExecute;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => _actionToExecute = value;
        }

        private bool _invokeOnCurrentThread;

        /// <summary>
        /// This constructor captures no synchronisation context, so setting
        /// InvokeActionOnCurrentThread later has no effect and the action runs on the executing
        /// thread.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ExecuteActionTask()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ExecuteActionTask(Action exec)
            : this(exec, false)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ExecuteActionTask(Action exec, bool invokeActionOnCurrentThread)
        {
            _actionToExecute = exec;
            _invokeOnCurrentThread = invokeActionOnCurrentThread;
            // The thread that creates the task is the one the action is sent back to.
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
        override protected void ExecuteTask(IScope scope, object context)
        {
            // A pending suspend or abort is honoured before the action starts.
            CheckIfSuspendOrAbort(scope);
            // Send blocks until the captured context has run the action, so Execute still returns
            // only after it; with no captured context the flag is ignored.
            if (InvokeActionOnCurrentThread && _syncContext != null)
                _syncContext.Send(ExecuteActionUsingCapability, context);
            else
                ExecuteActionUsingCapability(context);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ExecuteActionUsingCapability(object o)
        {
            ActionToExecute?.Invoke();
        }
    }
}
