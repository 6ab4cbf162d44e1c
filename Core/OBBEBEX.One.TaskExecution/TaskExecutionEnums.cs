/*
 * Defines the job, event, processor, connection and logging enums and a gated tracer. Some job
 * states have second names with the same values. JobState maps a task progress event to the job
 * state it leads to, and any event it does not map keeps the current state. Tracer writes a
 * message only when its level is at or below Tracing.TraceLevel.
 */
using System.Diagnostics;
using ExecutionModel = OBBEBEX.One.TaskExecution.ExecutionModel;

namespace OBBEBEX.One.TaskExecution
{
    /// <summary>
    /// States of a job. The second names of some states are those the application core reads.
    /// </summary>
    public enum TaskExecutionJobState
    {
        NotStarted,
        /// <summary>
        /// Queued has the same value as NotStarted, so the two compare equal and a switch can use
        /// only one of them as a case label.
        /// </summary>
        Queued = NotStarted,
        ResourceAssigned,
        Executing,
        /// <summary>
        /// Running is the same value as Executing.
        /// </summary>
        Running = Executing,
        Suspended,
        Completed,
        Failed,
        /// <summary>
        /// Faulted is the same value as Failed, so a check for either one catches both.
        /// </summary>
        Faulted = Failed,
        Faulting,
        Aborting,
        Aborted,
        PostExecutionActionFaulted
    }

    /// <summary>
    /// Types of job events; the first ten match TaskProgressEventType, which TaskProgressUpdate
    /// casts.
    /// </summary>
    public enum TaskExecutionEventType
    {
        /// <summary>
        /// Because TaskProgressUpdate casts by number, inserting or reordering members before Error
        /// would change what each cast value means.
        /// </summary>
        TaskStarted,
        TaskProgress,
        TaskCompleted,
        TaskAborted,
        TaskSuspended,
        TaskResumed,
        TaskBreaked,
        TaskFaulted,
        TaskCanceled,
        Error,
        /// <summary>
        /// From JobStarted on, the values have no TaskProgressEventType counterpart.
        /// </summary>
        JobStarted,
        Executing,
        Suspended,
        Completed,
        Failed,
        Aborting,
        Aborted,
        Message,
        EventFromRunnerAborting,
        EventFromRunnerError,
        EventFromRunnerInternalOperation,
        EventFromRunnerProgress,
        EventFromRunnerStateChanged
    }

    /// <summary>
    /// The job state a progress event leads to.
    /// </summary>
    internal readonly struct JobState
    {
        private readonly TaskExecutionJobState state;

        private JobState(TaskExecutionJobState state)
        {
            this.state = state;
        }

        /// <summary>
        /// The conversions are explicit both ways, so a plain job state is never taken as a
        /// JobState by accident.
        /// </summary>
        public static explicit operator JobState(TaskExecutionJobState state) => new JobState(state);

        public static explicit operator TaskExecutionJobState(JobState state) => state.state;

        /// <summary>
        /// For example, a job in Executing that gets TaskProgress stays Executing, while
        /// TaskCanceled moves it to Aborted and TaskResumed moves it back to Executing.
        /// </summary>
        public JobState Translate(ExecutionModel.TaskProgressEventType eventType)
        {
            switch (eventType)
            {
                case ExecutionModel.TaskProgressEventType.TaskStarted:
                case ExecutionModel.TaskProgressEventType.TaskResumed:
                    return new JobState(TaskExecutionJobState.Executing);
                case ExecutionModel.TaskProgressEventType.TaskCompleted:
                    return new JobState(TaskExecutionJobState.Completed);
                case ExecutionModel.TaskProgressEventType.TaskAborted:
                case ExecutionModel.TaskProgressEventType.TaskCanceled:
                    return new JobState(TaskExecutionJobState.Aborted);
                case ExecutionModel.TaskProgressEventType.TaskSuspended:
                    return new JobState(TaskExecutionJobState.Suspended);
                case ExecutionModel.TaskProgressEventType.TaskFaulted:
                case ExecutionModel.TaskProgressEventType.Error:
                    return new JobState(TaskExecutionJobState.Failed);
                default:
                    // TaskProgress, TaskBreaked and any unlisted value leave the state unchanged
                    // by returning this.
                    return this;
            }
        }
    }

    public enum ProcessorState
    {
        Idle,
        Executing,
        Stopping,
        Stopped
    }

    public enum TaskProcessorState
    {
        Idle,
        Executing,
        Stopped
    }

    public enum ConnectionType
    {
        InProcess,
        WebService
    }

    public enum ServiceBindingMethod
    {
        Any,
        Explicit
    }

    public enum LogSource
    {
        Local,
        Remote
    }

    /// <summary>
    /// How much of the task processing is traced.
    /// </summary>
    public static class Tracing
    {
        /// <summary>
        /// Off by default, so nothing is traced until a level is set.
        /// </summary>
        public static TraceLevel TraceLevel { get; set; } = TraceLevel.Off;
    }

    public static class Tracer
    {
        public static void TraceEvent(TraceLevel level, LogSource source, string format, params object[] args)
        {
            // Trace levels rise from Off to Verbose, so with Warning set, Error and Warning
            // messages are written and Info is dropped. Formatting happens only after the check,
            // and the category is the trace category followed by the source, such as Local.
            if (level <= Tracing.TraceLevel)
                Trace.WriteLine(string.Format(format, args), TaskExecutionService.TaskExecutionTraceCategory + " " + source);
        }
    }
}
