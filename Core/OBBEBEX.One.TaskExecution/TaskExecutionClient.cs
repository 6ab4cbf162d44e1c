/*
 * Gives an application a connection to task execution by creating a TaskExecutionService
 * in-process and forwarding queueing, control and query calls to it. It also lets callers block on
 * a job: task events reach NotifyTaskEvent, which records the job's latest event and signals that
 * job's wait handle. WaitForEvent scans the job's event list on each wake-up or every 100 ms. The
 * two dictionaries are shared between these paths and are guarded by locking _events.
 */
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
        private bool _inproc;

        // For strongly typed calls
        private ITaskExecutionService _service;

        // Handy auxilliary variables
        private ITaskExecutionEvent _callback;
        private string _endPointAddress;
        /// <summary>
        /// Latest event received per job through NotifyTaskEvent, used by WaitForEvent once the job
        /// can no longer be looked up.
        /// </summary>
        private Dictionary<Guid, TaskExecutionEvent> _jobEvents;
        /// <summary>
        /// One AutoResetEvent per job id, created by BindJobEvents or on first wait and never
        /// removed.
        /// </summary>
        private Dictionary<Guid, EventWaitHandle> _events;

        public TaskExecutionClient()
            : this((ITaskExecutionEvent)null)
        {
        }

        /// <summary>
        /// An in-process client: its jobs go to the task processors of this process.
        /// </summary>
        public TaskExecutionClient(ITaskExecutionEvent callback)
        {
            _inproc = true;
            _callback = callback;
            _service = new TaskExecutionService();
            _jobEvents = new Dictionary<Guid, TaskExecutionEvent>();
            _events = new Dictionary<Guid, EventWaitHandle>();
        }

        public TaskExecutionClient(Action<TaskExecutionEvent> callback)
            : this(new ActionEventHandler(callback))
        {
        }

        /// <summary>
        /// The job is tied to this client before queueing, so its task events can reach this client
        /// and its callback. The job's own Priority is what the service checks, so a priority below
        /// TaskExecutionJob.LowPriority makes the service throw ArgumentOutOfRangeException.
        /// </summary>
        public Guid QueueJob(TaskExecutionJob job, bool logEvents)
        {
            job.Connection = this;
            job.BindTaskEvents();
            job.AddCallback(_callback);
            return _service.QueueJob(job, job.Priority, logEvents);
        }

        public Guid QueueTask(Allegro.TaskExecution.ITask task,
            Allegro.TaskExecution.IExecutionContext context, int priority, bool logEvents)
        {
            // The new job gets the same priority and log flag that are then passed to QueueJob.
            return QueueJob(new TaskExecutionJob(null, task, context, priority, logEvents), logEvents);
        }

        public void PostMessage(TaskExecutionEvent e)
        {
            _service.PostMessage(e);
        }

        public void UnqueueTask(Guid jobId)
        {
            _service.UnqueueTask(jobId);
        }

        public TaskExecutionJob TakeJobFromQueue()
        {
            return _service.TakeJobFromQueue();
        }

        public void Checkin(TaskExecutionJob job, TaskExecutionJobState nextState,
            string message)
        {
            _service.Checkin(job, nextState, message);
        }

        public void Complete(Guid jobId)
        {
            _service.Complete(jobId);
        }

        public void Suspend(Guid jobId)
        {
            _service.Suspend(jobId);
        }

        public void Resume(Guid jobId)
        {
            _service.Resume(jobId);
        }

        public void Abort(Guid jobId)
        {
            _service.Abort(jobId);
        }

        public TaskExecutionJob[] GetPendingJobs()
        {
            return _service.GetPendingJobs();
        }

        public TaskExecutionJob[] GetExecutingJobs()
        {
            return _service.GetExecutingJobs();
        }

        public TaskExecutionJob[] GetSuspendedJobs()
        {
            return _service.GetSuspendedJobs();
        }

        public TaskExecutionJob[] GetAbortedJobs()
        {
            return _service.GetAbortedJobs();
        }

        public TaskExecutionJob[] GetCompletedJobs()
        {
            return _service.GetCompletedJobs();
        }

        public TaskExecutionJob[] GetFaultedJobs()
        {
            return _service.GetFaultedJobs();
        }

        public TaskExecutionJob[] GetAllJobs()
        {
            return _service.GetAllJobs();
        }

        public TaskExecutionJob GetJob(Guid jobId)
        {
            return _service.GetJob(jobId);
        }

        public TaskExecutionJobState GetJobState(Guid jobId)
        {
            return _service.GetJobState(jobId);
        }

        ITaskExecutionMonitorAndControl ITaskExecutionMonitorAndControl.NewConnection()
        {
            // The new client shares the callback but has its own service instance and its own wait
            // handles and event records.
            return new TaskExecutionClient(_callback);
        }

        public void Terminate()
        {
            _service.Terminate();
        }

        public void Flush()
        {
            _service.Flush();
        }

        public ITaskExecutionService Service => _service;

        /// <summary>
        /// Releases the waiters of this client's jobs.
        /// </summary>
        public void CloseConnection()
        {
            // Each Set wakes a pending WaitForEvent for another scan of the job's events.
            lock (_events)
            {
                foreach (var handle in _events.Values)
                    handle.Set();
            }
        }

        public ITaskExecution NewConnection()
        {
            return new TaskExecutionClient(_callback);
        }

        public void BindJobEvents(TaskExecutionJob job)
        {
            lock (_events)
            {
                // An existing handle is kept, so a waiter that already holds it keeps being
                // signalled.
                if (!_events.ContainsKey(job.JobId))
                    _events[job.JobId] = new AutoResetEvent(false);
            }
        }

        public void NotifyTaskEvent(JobEventArgs args)
        {
            _OnTaskExecutionEvent(args.Event);
        }

        public TaskExecutionEvent Wait(TaskExecutionJob job, bool throwIfError = true)
        {
            // Returns the first completed or failed event; with throwIfError a failure throws
            // instead of being returned.
            return WaitForEvent(job.JobId, e => e.JobHasCompleted || e.JobHasFailed, throwIfError);
        }

        public TaskExecutionEvent WaitForEvent(TaskExecutionJob job,
            Func<TaskExecutionEvent, bool> selection, bool throwIfError = true)
        {
            return WaitForEvent(job.JobId, selection, throwIfError);
        }

        /// <summary>
        /// Waits until the job records an event the selection accepts (or a failure, which throws
        /// when throwIfError is set).
        /// </summary>
        public TaskExecutionEvent WaitForEvent(Guid jobId,
            Func<TaskExecutionEvent, bool> selection, bool throwIfError = true)
        {
            EventWaitHandle handle;
            lock (_events)
            {
                // A waiter can start before BindJobEvents; the handle is made here so a later
                // event still finds it.
                if (!_events.TryGetValue(jobId, out handle))
                    _events[jobId] = handle = new AutoResetEvent(false);
            }

            // Index of the next unchecked event, so each event is examined once across wake-ups.
            int seen = 0;
            while (true)
            {
                var job = GetJob(jobId);
                var events = job?.Events ?? new TaskExecutionEvent[0];
                for (; seen < events.Length; seen++)
                {
                    var e = events[seen];
                    // A failed event throws before the selection sees it, even when the selection
                    // would accept it.
                    if (e.JobHasFailed && throwIfError)
                        throw new TaskExecutionException { ExecutionEvent = e };
                    if (selection(e))
                        return e;
                }
                // Used only when the job is no longer found, in which case the latest event
                // received through NotifyTaskEvent is tested.
                if (job == null && _jobEvents.TryGetValue(jobId, out var last) && selection(last))
                    return last;
                // Wakes on a signal or after 100 ms, so events that arrive without a signal are
                // still found by polling.
                handle.WaitOne(100);
            }
        }

        public TaskExecutionEvent WaitForEvent(TaskExecutionJob job,
            bool throwIfError = true)
        {
            return WaitForEvent(job.JobId, e => true, throwIfError);
        }

        public TaskExecutionEvent WaitForEvent(Guid jobId, bool throwIfError = true)
        {
            return WaitForEvent(jobId, e => true, throwIfError);
        }

        private void _OnTaskExecutionEvent(TaskExecutionEvent e)
        {
            lock (_events)
            {
                // Overwrites the job's previous record, so only its latest event is kept.
                _jobEvents[e.JobId] = e;
                if (_events.TryGetValue(e.JobId, out var handle))
                    handle.Set();
            }
        }
    }
}
