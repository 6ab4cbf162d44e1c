using System;
using System.Diagnostics;
using System.Threading;

namespace OBBEBEX.One.TaskExecution
{
    /// <summary>
    /// Implements the task excecution service.
    /// </summary>
    public class TaskExecutionService : ITaskExecutionDuplexService, ITaskExecutionService
    {
        #region Static

        /// <summary>
        /// Category name passed to every Trace.WriteLine of this service, so listeners can filter
        /// on it.
        /// </summary>
        public const string TaskExecutionTraceCategory = "OBBEBEX.One.TaskExecution";
        static ManualResetEvent _completionEvent;
        
        /// <summary>
        /// The static constructor runs once per application domain before the first use of the
        /// type. The completion event is therefore shared by every service instance.
        /// </summary>
        static TaskExecutionService()
        {
            Trace.WriteLine("Initializing TaskExecutionService...", TaskExecutionTraceCategory);

            // Created unsignalled (false), so waiters on CompletionEvent block until something
            // sets it.
            _completionEvent = new ManualResetEvent(false);

            Trace.WriteLine("TaskExecutionService initialized...", TaskExecutionTraceCategory);
        }
        
        /// <summary>
        /// This signal can be used to detect if the service have been terminated.
        /// </summary>
        public static EventWaitHandle CompletionEvent => _completionEvent;

        #endregion // Static

        #region Constructor(s)

        public TaskExecutionService()
        {
        }

        /// <summary>
        /// runWithCallback selects the duplex mode in which events are pushed through
        /// TaskExecutionEventCallback.
        /// </summary>
        public TaskExecutionService(bool runWithCallback)
        {
        }

        #endregion // Constructor(s)

        private bool _withCallback;
        /// <summary>
        /// Publicly settable, so callers can replace the event sink after construction.
        /// </summary>
        public ITaskExecutionEvent TaskExecutionEventCallback { get; set; }

        #region ITaskExecutionDuplexService

        /// <summary>
        /// Higher-level clients omit priority; here it is explicit per job.
        /// </summary>
        public Guid QueueJob(TaskExecutionJob job, int priority, bool logEvents)
        {
            return default(Guid);
        }

        public void UnqueueTask(Guid jobId)
        {
        }

        public TaskExecutionJob TakeJobFromQueue()
        {
            return null;
        }

        public void Checkin(TaskExecutionJob inputJob, TaskExecutionJobState nextState,
            string message)
        {
        }

        public void PostMessage(TaskExecutionEvent e)
        {
        }

        public void Suspend(Guid jobId)
        {
        }

        public void Resume(Guid jobId)
        {
        }

        public void Abort(Guid jobId)
        {
        }

        public void Complete(Guid jobId)
        {
        }

        public TaskExecutionJob[] GetPendingJobs()
        {
            return null;
        }

        public TaskExecutionJob[] GetExecutingJobs()
        {
            return null;
        }

        public TaskExecutionJob[] GetSuspendedJobs()
        {
            return null;
        }

        public TaskExecutionJob[] GetAbortedJobs()
        {
            return null;
        }

        public TaskExecutionJob[] GetCompletedJobs()
        {
            return null;
        }

        public TaskExecutionJob[] GetFaultedJobs()
        {
            return null;
        }

        public TaskExecutionJob[] GetAllJobs()
        {
            return null;
        }

        public TaskExecutionJob GetJob(Guid jobId)
        {
            return null;
        }

        public TaskExecutionJobState GetJobState(Guid jobId)
        {
            return default(TaskExecutionJobState);
        }

        public void Terminate()
        {
        }

        public void Flush()
        {
        }

        #endregion // ITaskExecutionDuplexService

        ITaskExecutionEvent _GetCallback()
        {
            return null;
        }
        
        string _GetRequester()
        {
            return null;
        }

        #region Public classes

        /// <summary>
        /// This is a nested type and is referred to as TaskExecutionService.FaultException,
        /// distinct from other types of the same name.
        /// </summary>
        public class FaultException : System.Exception
        {
        }

        #endregion // Public classes
    }
}
