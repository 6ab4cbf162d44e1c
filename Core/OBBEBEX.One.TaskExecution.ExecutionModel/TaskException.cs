// A failure of a task, carrying the scope it ran in; used by FaultedEventArgsExtensions.
using System;

namespace OBBEBEX.One.TaskExecution.ExecutionModel
{
    public class TaskException : Exception
    {
        public TaskException(IScope scope, string message, Exception innerException = null)
            : base(message, innerException)
        {
            Scope = scope;
        }

        /// <summary>The scope of the failed task (its state and status).</summary>
        public IScope Scope { get; }
    }
}
