using System;
using Allegro.TaskExecution;

namespace OBBEBEX.One.TaskExecution
{
    /// <summary>
    /// Receives the events of the jobs it is registered with.
    /// </summary>
    public interface ITaskExecutionEvent
    {
        void NotifyEvent(TaskExecutionEvent e);
    }

    public delegate void TaskExecutionEventCallback(TaskExecutionEvent e);

    /// <summary>
    /// Queueing and control of jobs, as a client connection offers them to the jobs it queues.
    /// </summary>
    public interface ITaskExecutionMonitorAndControl
    {
        Guid QueueJob(TaskExecutionJob job, bool logEvents);
        void UnqueueTask(Guid jobId);
        void Suspend(Guid jobId);
        void Resume(Guid jobId);
        void Abort(Guid jobId);
        void Complete(Guid jobId);
        TaskExecutionJob[] GetPendingJobs();
        TaskExecutionJob[] GetExecutingJobs();
        TaskExecutionJob[] GetSuspendedJobs();
        TaskExecutionJob[] GetAbortedJobs();
        TaskExecutionJob[] GetCompletedJobs();
        TaskExecutionJob[] GetFaultedJobs();
        TaskExecutionJob[] GetAllJobs();
        TaskExecutionJob GetJob(Guid jobId);
        TaskExecutionJobState GetJobState(Guid jobId);
        void Terminate();
        void Flush();
        void CloseConnection();
        ITaskExecutionMonitorAndControl NewConnection();

        /// <summary>
        /// Called by a job when it is bound to this connection.
        /// </summary>
        void BindJobEvents(TaskExecutionJob job);

        /// <summary>
        /// Called by a job for each of its events.
        /// </summary>
        void NotifyTaskEvent(JobEventArgs args);
    }

    /// <summary>
    /// Queueing of Allegro tasks.
    /// </summary>
    public interface ITaskExecution
    {
        Guid QueueTask(ITask task, IExecutionContext context, int priority, bool logEvents);
        ITaskExecution NewConnection();
    }

    /// <summary>
    /// Waiting on the events of queued jobs.
    /// </summary>
    public interface ITaskExecutionClient
    {
        ITaskExecutionService Service { get; }
        TaskExecutionEvent Wait(TaskExecutionJob job, bool throwIfError = true);
        TaskExecutionEvent WaitForEvent(Guid jobId, Func<TaskExecutionEvent, bool> selection, bool throwIfError = true);
    }

    /// <summary>
    /// The task execution service the clients and the task processors share.
    /// </summary>
    public interface ITaskExecutionService
    {
        Guid QueueJob(TaskExecutionJob job, int priority, bool logEvents);
        void UnqueueTask(Guid jobId);
        TaskExecutionJob TakeJobFromQueue();
        void Checkin(TaskExecutionJob inputJob, TaskExecutionJobState nextState, string message);
        void PostMessage(TaskExecutionEvent e);
        void Suspend(Guid jobId);
        void Resume(Guid jobId);
        void Abort(Guid jobId);
        void Complete(Guid jobId);
        TaskExecutionJob[] GetPendingJobs();
        TaskExecutionJob[] GetExecutingJobs();
        TaskExecutionJob[] GetSuspendedJobs();
        TaskExecutionJob[] GetAbortedJobs();
        TaskExecutionJob[] GetCompletedJobs();
        TaskExecutionJob[] GetFaultedJobs();
        TaskExecutionJob[] GetAllJobs();
        TaskExecutionJob GetJob(Guid jobId);
        TaskExecutionJobState GetJobState(Guid jobId);
        void Terminate();
        void Flush();
    }

    /// <summary>
    /// The service with its events pushed back to the caller (TaskExecutionEventCallback).
    /// </summary>
    public interface ITaskExecutionDuplexService : ITaskExecutionService
    {
    }

    /// <summary>
    /// An execution context bound to the job it runs for.
    /// </summary>
    public interface IJobExecutionContext : IExecutionContext
    {
        TaskExecutionJob Job { get; set; }
        ITaskExecutionMonitorAndControl Connection { get; }
    }

    /// <summary>
    /// A job event as a job hands it to its connection.
    /// </summary>
    public class JobEventArgs : EventArgs
    {
        public JobEventArgs(TaskExecutionJob job, TaskExecutionEvent e)
        {
            Job = job;
            Event = e;
        }

        public TaskExecutionJob Job { get; }
        public TaskExecutionEvent Event { get; }
    }

    /// <summary>
    /// Which events of a job reach its callbacks; no event types means all.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public class TaskEventFilterCriteria
    {
        [System.Runtime.Serialization.DataMember]
        public TaskExecutionEventType[] EventTypes;

        public bool Accepts(TaskExecutionEvent e)
        {
            return EventTypes == null || Array.IndexOf(EventTypes, e.EventType) >= 0;
        }
    }

    /// <summary>
    /// The ambient context of a deserialisation: the task a job asked for.
    /// </summary>
    public class ExecutionContext
    {
        [ThreadStatic]
        private static ExecutionContext current;

        public static ExecutionContext Current { get => current; set => current = value; }

        public ITask RequestedTask { get; set; }
    }

    /// <summary>
    /// A progress report of a running task.
    /// </summary>
    public class TaskProgressEvent : TaskExecutionEvent
    {
        public TaskProgressEvent(string type, string status, double progress)
            : base(type, status)
        {
            EventType = TaskExecutionEventType.TaskProgress;
            Progress = progress;
        }
    }

    /// <summary>
    /// Machine capacities an ExecuteProgram reports its process against.
    /// </summary>
    public static class ProcessorUsage
    {
        /// <summary>
        /// The memory in bytes this process may use.
        /// </summary>
        public static long GetTotalCapacity()
        {
            return GC.GetGCMemoryInfo().TotalAvailableMemoryBytes;
        }
    }
}
