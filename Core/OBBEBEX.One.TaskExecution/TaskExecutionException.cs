using System;

namespace OBBEBEX.One.TaskExecution
{
    /// <summary>
    /// Represents and error that ocurred during task exeuction.
    ///
    /// <para>
    /// Every execution error that ocurres in the system's code should throw this class, so the executing service
    /// can determine if a job have been aborted due to an ocurred error.
    /// </para>
    /// </summary>
    public class TaskExecutionException : ApplicationException
    {
        /// <summary>
        /// The event describing the failure travels with the exception, so catchers can inspect job
        /// state without a further query.
        /// </summary>
        private TaskExecutionEvent _executionEvent;

        public TaskExecutionEvent ExecutionEvent
        {
            get => _executionEvent;
            set => _executionEvent = value;
        }
    }

    /// <summary>
    /// Derives from TaskExecutionException, so a catch of the base type also catches fatal errors.
    /// Catch this type first to treat it separately.
    /// </summary>
    public class FatalTaskExecutionException : TaskExecutionException
    {
    }
}
