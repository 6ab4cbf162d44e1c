using System;
using System.Collections.Generic;
using System.Threading;

namespace OBBEBEX.One.TaskExecution
{
    /// <summary>
    /// Client application side represenatation of a task execution service.
    /// </summary>
    public class TaskExecutionClient
        : ITaskExecution, ITaskExecutionMonitorAndControl, ITaskExecutionClient
    {
        /// <summary>
        /// Marks whether the client talks to an in-process service rather than a remote endpoint.
        /// </summary>
        private bool _inproc;

        // For strongly typed calls
        private ITaskExecutionService _service;

        // Handy auxilliary variables
        private ITaskExecutionEvent _callback;
        private string _endPointAddress;
        /// <summary>
        /// Both maps are keyed by job id, one holding the last event per job and the other the
        /// handle a waiter blocks on.
        /// </summary>
        private Dictionary<Guid, TaskExecutionEvent> _jobEvents;
        private Dictionary<Guid, EventWaitHandle> _events;

        public TaskExecutionClient()
        {
        }

        public TaskExecutionClient(ITaskExecutionEvent callback)
        {
        }

        public TaskExecutionClient(Action<TaskExecutionEvent> callback)
        {
        }

        /// <summary>
        /// Unlike the service's QueueJob, this overload takes no priority argument.
        /// </summary>
        public Guid QueueJob(TaskExecutionJob job, bool logEvents)
        {
            return default(Guid);
        }

        /// <summary>
        /// ITask and IExecutionContext come from Allegro.TaskExecution. The priority here is passed
        /// per task.
        /// </summary>
        public Guid QueueTask(Allegro.TaskExecution.ITask task,
            Allegro.TaskExecution.IExecutionContext context, int priority, bool logEvents)
        {
            return default(Guid);
        }

        public void PostMessage(TaskExecutionEvent e)
        {
        }

        public void UnqueueTask(Guid jobId)
        {
        }

        public TaskExecutionJob TakeJobFromQueue()
        {
            return null;
        }

        public void Checkin(TaskExecutionJob job, TaskExecutionJobState nextState,
            string message)
        {
        }

        public void Complete(Guid jobId)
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

        /// <summary>
        /// This is an explicit interface implementation, so this NewConnection is reachable only
        /// through ITaskExecutionMonitorAndControl. The public NewConnection below returns
        /// ITaskExecution.
        /// </summary>
        ITaskExecutionMonitorAndControl ITaskExecutionMonitorAndControl.NewConnection()
        {
            return null;
        }

        public void Terminate()
        {
        }

        public void Flush()
        {
        }

        public ITaskExecutionService Service => _service;

        public void CloseConnection()
        {
        }

        public ITaskExecution NewConnection()
        {
            return null;
        }

        /// <summary>
        /// All wait overloads take throwIfError, which defaults to true, so callers that want the
        /// error as an event must pass false.
        /// </summary>
        public TaskExecutionEvent Wait(TaskExecutionJob job, bool throwIfError = true)
        {
            return default(TaskExecutionEvent);
        }

        /// <summary>
        /// The selection predicate picks which event for the job ends the wait.
        /// </summary>
        public TaskExecutionEvent WaitForEvent(TaskExecutionJob job,
            Func<TaskExecutionEvent, bool> selection, bool throwIfError = true)
        {
            return default(TaskExecutionEvent);
        }

        public TaskExecutionEvent WaitForEvent(Guid jobId,
            Func<TaskExecutionEvent, bool> selection, bool throwIfError = true)
        {
            return default(TaskExecutionEvent);
        }

        public TaskExecutionEvent WaitForEvent(TaskExecutionJob job,
            bool throwIfError = true)
        {
            return default(TaskExecutionEvent);
        }

        public TaskExecutionEvent WaitForEvent(Guid jobId, bool throwIfError = true)
        {
            return default(TaskExecutionEvent);
        }

        private void _OnTaskExecutionEvent(TaskExecutionEvent e)
        {
        }
    }
}
