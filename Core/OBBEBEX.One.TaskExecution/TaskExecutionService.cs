/*
 * Carries out queueing and control of task execution jobs by passing them to JobQueueHandler and
 * moving each job's own state with its Goto methods. A job is queued after its priority is checked
 * and its owner and callback are set. Processors take jobs with TakeJobFromQueue and report back
 * through Checkin. Suspend, Resume and Abort act on the queue when a job waits there and on the
 * job's scope when it runs. Terminate stops the task processors and then sets a static completion
 * event.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Linq;

namespace OBBEBEX.One.TaskExecution
{
    /// <summary>
    /// Implements the task excecution service.
    /// </summary>
    public class TaskExecutionService : ITaskExecutionDuplexService, ITaskExecutionService
    {
        #region Static

        public const string TaskExecutionTraceCategory = "OBBEBEX.One.TaskExecution";
        /// <summary>
        /// Static, so one signal is shared by every service instance; being a manual-reset event,
        /// it stays set once Terminate has run.
        /// </summary>
        static ManualResetEvent _completionEvent;
        
        static TaskExecutionService()
        {
            Trace.WriteLine("Initializing TaskExecutionService...", TaskExecutionTraceCategory);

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
            : this(false)
        {
        }

        public TaskExecutionService(bool runWithCallback)
        {
            _withCallback = runWithCallback;
        }

        #endregion // Constructor(s)

        /// <summary>
        /// Set only by the constructor; when false, queued jobs get a null callback instead of
        /// TaskExecutionEventCallback.
        /// </summary>
        private bool _withCallback;
        public ITaskExecutionEvent TaskExecutionEventCallback { get; set; }

        #region ITaskExecutionDuplexService

        public Guid QueueJob(TaskExecutionJob job, int priority, bool logEvents)
        {
            // Example: a priority one below TaskExecutionJob.LowPriority throws here, before the
            // job is changed or scheduled.
            if (!JobProcessingProfile.IsSupported(priority))
                throw new ArgumentOutOfRangeException(nameof(priority));
            job.Priority = priority;
            job.LogEvents = logEvents;
            // The current OS user name is filled in only when the caller gave no user.
            job.UserId ??= _GetRequester();
            job.AddCallback(_GetCallback());
            JobQueueHandler.ScheduleJob(job);
            if (logEvents)
                Trace.WriteLine("Queued job " + job.JobId + ".", TaskExecutionTraceCategory);
            return job.JobId;
        }

        public void UnqueueTask(Guid jobId)
        {
            JobQueueHandler.RemoveJob(jobId);
        }

        public TaskExecutionJob TakeJobFromQueue()
        {
            return JobQueueHandler.ExecuteJob();
        }

        /// <summary>
        /// A processor hands a job back in the state it reached.
        /// </summary>
        public void Checkin(TaskExecutionJob inputJob, TaskExecutionJobState nextState,
            string message)
        {
            // Each end state updates the job object first and then the queue's record of it.
            switch (nextState)
            {
                case TaskExecutionJobState.Completed:
                    inputJob.GotoCompleted();
                    JobQueueHandler.CompleteJob(inputJob.JobId);
                    break;
                case TaskExecutionJobState.Failed:
                    inputJob.GotoFaulted(message);
                    JobQueueHandler.FaultJob(inputJob.JobId);
                    break;
                case TaskExecutionJobState.Aborted:
                    inputJob.GotoAborted();
                    JobQueueHandler.AbortJob(inputJob.JobId);
                    break;
                case TaskExecutionJobState.Suspended:
                    inputJob.GotoSuspended();
                    JobQueueHandler.SuspendJob(inputJob.JobId);
                    break;
                // Any other state only marks the job as executing and leaves the queue as it is.
                default:
                    inputJob.GotoExecuting();
                    break;
            }
        }

        public void PostMessage(TaskExecutionEvent e)
        {
            // Events for an unknown job id are dropped.
            GetJob(e.JobId)?.PostEvent(e);
        }

        /// <summary>
        /// A queued job leaves the queue until resumed; a running one waits at its next check.
        /// </summary>
        public void Suspend(Guid jobId)
        {
            var job = GetJob(jobId);
            if (job == null)
                return;
            // A pending job is moved out of the queue by the handler; anything else is asked to
            // pause through its scope, if it has one.
            if (JobQueueHandler.JobIsPending(jobId))
                JobQueueHandler.SuspendJob(jobId);
            else
                job.JobScope?.Suspend();
            // The job is marked suspended in both branches.
            job.GotoSuspended();
        }

        public void Resume(Guid jobId)
        {
            var job = GetJob(jobId);
            // Unknown or not suspended jobs are ignored.
            if (job == null || !job.IsSuspended)
                return;
            if (JobQueueHandler.SuspendedJobs.Contains(job))
            {
                JobQueueHandler.ResumeJob(jobId);
                // The event reports NotStarted because the job goes back to the queue and waits
                // there for a processor.
                job.PostEvent(TaskExecutionEvent.New(jobId, TaskExecutionEventType.TaskResumed, TaskExecutionJobState.NotStarted, string.Empty));
            }
            else
            {
                job.JobScope?.Resume();
                // A job not held as suspended in the queue is taken as running and marked
                // executing again.
                job.GotoExecuting();
            }
        }

        /// <summary>
        /// A queued job is aborted at once; a running one is asked to stop and is aborted when its
        /// task sees the request.
        /// </summary>
        public void Abort(Guid jobId)
        {
            var job = GetJob(jobId);
            // Repeated aborts of the same job do nothing.
            if (job == null || job.IsAborted)
                return;
            if (JobQueueHandler.JobIsExecuting(jobId))
            {
                // A running job only moves to aborting here; its task ends it when it sees the
                // request.
                job.GotoAborting();
                job.JobScope?.Abort();
            }
            else
            {
                JobQueueHandler.AbortJob(jobId);
                job.GotoAborted();
            }
        }

        public void Complete(Guid jobId)
        {
            JobQueueHandler.CompleteJob(jobId);
        }

        public TaskExecutionJob[] GetPendingJobs()
        {
            return JobQueueHandler.PendingJobs;
        }

        public TaskExecutionJob[] GetExecutingJobs()
        {
            return JobQueueHandler.ExecutingJobs;
        }

        public TaskExecutionJob[] GetSuspendedJobs()
        {
            // Built from all jobs by their IsSuspended flag; Distinct drops repeated entries by
            // the job's equality.
            return JobQueueHandler.AllJobs.Where(j => j.IsSuspended).Distinct().ToArray();
        }

        public TaskExecutionJob[] GetAbortedJobs()
        {
            return JobQueueHandler.AbortedJobs;
        }

        public TaskExecutionJob[] GetCompletedJobs()
        {
            return JobQueueHandler.CompletedJobs;
        }

        public TaskExecutionJob[] GetFaultedJobs()
        {
            return JobQueueHandler.FaultedJobs;
        }

        public TaskExecutionJob[] GetAllJobs()
        {
            return JobQueueHandler.AllJobs;
        }

        public TaskExecutionJob GetJob(Guid jobId)
        {
            // Falls back to a search of all jobs when the handler's lookup returns null.
            return JobQueueHandler.GetJob(jobId) ?? JobQueueHandler.AllJobs.FirstOrDefault(j => j.JobId == jobId);
        }

        public TaskExecutionJobState GetJobState(Guid jobId)
        {
            // An unknown id is reported as NotStarted, the same as a job that has not begun.
            return GetJob(jobId)?.State ?? TaskExecutionJobState.NotStarted;
        }

        /// <summary>
        /// Stops the task processors once the queue is empty and signals CompletionEvent.
        /// </summary>
        public void Terminate()
        {
            // ContinueWith runs whether or not termination faulted, so the completion event is set
            // either way.
            TaskProcessor.TerminateAsync(true).ContinueWith(t => _completionEvent.Set());
        }

        public void Flush()
        {
            JobQueueHandler.Flush();
        }

        #endregion // ITaskExecutionDuplexService

        ITaskExecutionEvent _GetCallback()
        {
            return _withCallback ? TaskExecutionEventCallback : null;
        }
        
        string _GetRequester()
        {
            return Environment.UserName;
        }

        #region Public classes

        public class FaultException : System.Exception
        {
        }

        #endregion // Public classes
    }
}
