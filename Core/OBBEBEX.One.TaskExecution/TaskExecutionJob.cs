/*
 * Represents one job that runs a task with an execution context and keeps an ordered history of
 * TaskExecutionEvent objects. Every state change goes through _PostEvent. It binds the job to its
 * connection once, stamps the event's name and time, and appends it via AddEvent, which updates
 * State, the description and FinalizedTime. Unless suppressed, it then notifies the connection and
 * any callbacks registered through AddCallback. The task and context travel inside TaskMessage and
 * ContextMessage wrappers. OnDeserialized rebuilds the scope from them, and Start creates the
 * processing profile and the scope.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.CompilerServices;
using Allegro.TaskExecution;
using ExecutionModel = OBBEBEX.One.TaskExecution.ExecutionModel;
namespace OBBEBEX.One.TaskExecution
{
    [DataContract]
    public class TaskExecutionJob
    {
        /// <summary>
        /// Priority values. DefaultPriority is used unless an executable task or a priority
        /// argument overrides it; JobProcessingProfile.IsSupported decides which values the
        /// priority constructors accept.
        /// </summary>
        public const int DefaultPriority = 1;
        public const int LowPriority = 0;
        public const int HighPriority = 2;
        // DataMember objects
        [DataMember] public bool PublishTaskStatus = false;
        /// <summary>
        /// When null, _NotifyEvent passes every event to the callbacks. The connection is notified
        /// whether or not this filter is set.
        /// </summary>
        [DataMember] public TaskEventFilterCriteria EventFilterCriteria = null;
        [DataMember] public string Description;
        [DataMember] public int Priority = DefaultPriority;
        [DataMember] public bool LogEvents = false;
        [DataMember] public Guid JobId;
        [DataMember] public string JobName;
        [DataMember] public DateTime CreatedTime;
        [DataMember] public DateTime FinalizedTime;
        [DataMember] public TaskExecutionJobState State;

        /// <summary>
        /// Rewritten by AddEvent for every event: the task name for Executing events, otherwise the
        /// event message.
        /// </summary>
        private string _description;
        private string _name;
        private List<TaskExecutionEvent> _events;
        private List<TaskExecutionBreakpoint> _breakpoints;
        /// <summary>
        /// Created by the task constructors or lazily by AddCallback. RemoveCallback may set it
        /// back to null, and then _NotifyEvent does nothing.
        /// </summary>
        private JobEventDispatcher EventCallback;
        private ExecutionModel.Scope _scope;
        /// <summary>
        /// JobTask, ExecutableTask and TaskId all read through this wrapper, so they need it to be
        /// set. The parameterless constructor leaves it null.
        /// </summary>
        [DataMember]
        private TaskMessage TaskMessageWrapper;
        [DataMember]
        private ContextMessage ExecutionContextWrapper;
        private JobProcessingProfile _processingProfile;
        [DataMember] public double Progress;
        [DataMember] public string Processor;
        private ITaskExecutionMonitorAndControl _connection;
        /// <summary>
        /// Set by BindTaskEvents even when Connection is null. After that, _PostEvent no longer
        /// tries to bind, so a connection assigned later is bound only by an explicit
        /// BindTaskEvents call.
        /// </summary>
        private bool _eventsBound;
        private ErrorInformation _errorInfo;
        /// <summary>
        /// While true, _PostEvent records events and state but notifies neither the connection nor
        /// the callbacks.
        /// </summary>
        private bool suppressEvents;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public TaskExecutionJob()
        {
            // The job name defaults to the id's text, so a new job is identifiable before a name
            // is given.
            Guid id = Guid.NewGuid();
            JobId = id;
            JobName = id.ToString();
            State = TaskExecutionJobState.NotStarted;
            _events = new List<TaskExecutionEvent>();
            _breakpoints = new List<TaskExecutionBreakpoint>();
        }

        /// <summary>
        /// Main task constructor. The task must be non-null, because its ExecutionTarget is read
        /// while building the wrapper. The order matters: wrappers first, then priority, then
        /// binding, then the first event. The JobStarted post lands in AddEvent with an empty
        /// history, which inserts an Executing event ahead of it. The history becomes [Executing,
        /// JobStarted], and State ends as NotStarted.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public TaskExecutionJob(ITaskExecutionEvent callback, ITask task, IExecutionContext context)
            : this()
        {
            EventCallback = new JobEventDispatcher();
            EventCallback.AddCallback( callback );
            TaskMessageWrapper = new TaskMessage();
            TaskMessageWrapper.Task = task;
            TaskMessageWrapper.ExecutableTask = task as ExecutionModel.IExecutableTask;
            TaskMessageWrapper.SingleThreaded = task.ExecutionTarget == ExecutionTarget.Single;
            ExecutionContextWrapper = new ContextMessage(context);
            // An executable task supplies its own priority. Any other task subscribes this job, so
            // a failed task deserialization in TaskMessage calls GotoFaulted on it.
            if (task is ExecutionModel.IExecutableTask)
                Priority = ((ExecutionModel.IExecutableTask)task).Priority;
            else
                _SubscribeTaskForProgressNotification();
            BindTaskEvents();
            _PostEvent(TaskExecutionEvent.New(JobId, TaskExecutionEventType.JobStarted, TaskExecutionJobState.NotStarted, "Job started"));
        }

        /// <summary>
        /// Builds the job with a null context, which posts JobStarted, and only then replaces the
        /// context wrapper with the given object.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public TaskExecutionJob(ITaskExecutionEvent callback, ExecutionModel.IExecutableTask task, object context )
            : this(callback, (ITask)task, (IExecutionContext)null)
        {
            ExecutionContext = context;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public TaskExecutionJob( ExecutionModel.IExecutableTask task, object context)
            : this(null, task, context)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public TaskExecutionJob(ITaskExecutionEvent callback, ExecutionModel.IExecutableTask task, object context, int priority, bool logEvents)
            : this(callback, task, context)
        {
            // The check runs after the chained constructor has already posted JobStarted. An
            // unsupported priority throws after callbacks have seen that event.
            if (JobProcessingProfile.IsSupported(priority))
                Priority = priority;
            else
                throw new ArgumentOutOfRangeException(nameof(priority));

            LogEvents = logEvents;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public TaskExecutionJob(ExecutionModel.IExecutableTask task, object context, int priority, bool logEvents)
            : this(null, task, context, priority, logEvents)
        {
        }

        /// <summary>
        /// Same priority check and logging flag as the executable-task overload, applied after
        /// JobStarted has been posted.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public TaskExecutionJob(ITaskExecutionEvent callback, ITask task, IExecutionContext context, int priority, bool logEvents)
            : this(callback, task, context)
        {
            if (JobProcessingProfile.IsSupported(priority))
                Priority = priority;
            else
                throw new ArgumentOutOfRangeException(nameof(priority));

            LogEvents = logEvents;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void _SubscribeTaskForProgressNotification()
        {
            TaskMessageWrapper.SubscribeForProgressNotification(this);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void BindTaskEvents()
        {
            Connection?.BindJobEvents(this);
            _eventsBound = true;
        }

        internal ErrorInformation CurrentErrorInfo { [MethodImpl(MethodImplOptions.NoInlining)] get { return _errorInfo; } [MethodImpl(MethodImplOptions.NoInlining)] set { _errorInfo = value; } }

        /// <summary>
        /// A null exception still produces an ErrorInformation, with all fields null. GotoFaulted
        /// attaches whatever is current, so call this first.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void SetErrorInfo(Exception x)
        {
            CurrentErrorInfo = new ErrorInformation { Message = x?.Message, Source = x?.Source, StackTrace = x?.StackTrace, Exception = x };
        }

        internal bool SuppressEvents { [MethodImpl(MethodImplOptions.NoInlining)] get { return suppressEvents; } [MethodImpl(MethodImplOptions.NoInlining)] set => suppressEvents = value; }

        public bool IsAborted { [MethodImpl(MethodImplOptions.NoInlining)] get { return State == TaskExecutionJobState.Aborted; } }

        public bool IsSuspended { [MethodImpl(MethodImplOptions.NoInlining)] get { return State == TaskExecutionJobState.Suspended; } }

        [DataMember]
        public string UserId { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        [DataMember]
        public string JobScheduler { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// Replaces the whole wrapper, so SingleThreaded resets to false. ExecutableTask is set
        /// only when the value implements IExecutableTask.
        /// </summary>
        public ITask JobTask { [MethodImpl(MethodImplOptions.NoInlining)] get { return TaskMessageWrapper.Task; } [MethodImpl(MethodImplOptions.NoInlining)] set { TaskMessageWrapper = new TaskMessage(value, false) { ExecutableTask = value as ExecutionModel.IExecutableTask }; } }

        /// <summary>
        /// Replaces the wrapper with Task and ExecutableTask both set to the value, and resets
        /// SingleThreaded to false.
        /// </summary>
        public ExecutionModel.IExecutableTask ExecutableTask { [MethodImpl(MethodImplOptions.NoInlining)] get { return TaskMessageWrapper.ExecutableTask; } [MethodImpl(MethodImplOptions.NoInlining)] set { TaskMessageWrapper = new TaskMessage(value, false) { ExecutableTask = value }; } }

        public ExecutionModel.IScope JobScope { [MethodImpl(MethodImplOptions.NoInlining)] get { return _scope; } }

        /// <summary>
        /// The setter ignores its value, so deserialization never sets the profile. Only Start and
        /// UpdateJob assign _processingProfile.
        /// </summary>
        [DataMember]
        public JobProcessingProfile ProcessingProfile { [MethodImpl(MethodImplOptions.NoInlining)] get { return _processingProfile; } [MethodImpl(MethodImplOptions.NoInlining)] private set { } }

        /// <summary>
        /// Assigning wraps the value in a new ContextMessage. Reading requires the wrapper to be
        /// set.
        /// </summary>
        public object ExecutionContext { [MethodImpl(MethodImplOptions.NoInlining)] get { return ExecutionContextWrapper.Content; } [MethodImpl(MethodImplOptions.NoInlining)] set { ExecutionContextWrapper = new ContextMessage(value); } }

        /// <summary>
        /// Returns null when the context object does not implement IExecutionContext.
        /// </summary>
        public IExecutionContext JobContext { [MethodImpl(MethodImplOptions.NoInlining)] get { return ExecutionContext as IExecutionContext; } [MethodImpl(MethodImplOptions.NoInlining)] set { ExecutionContextWrapper = new ContextMessage(value); } }

        /// <summary>
        /// Setting is silently skipped when there is no IExecutionContext.
        /// </summary>
        public object JobData { [MethodImpl(MethodImplOptions.NoInlining)] get { return JobContext?.Data; } [MethodImpl(MethodImplOptions.NoInlining)] set { if (JobContext != null) JobContext.Data = value; } }

        /// <summary>
        /// The getter returns a copy, so changing the array does not alter the history. The setter
        /// replaces the history wholesale.
        /// </summary>
        [DataMember]
        public TaskExecutionEvent[] Events { [MethodImpl(MethodImplOptions.NoInlining)] get { return _events.ToArray(); } [MethodImpl(MethodImplOptions.NoInlining)] set { _events = new List<TaskExecutionEvent>(value); } }

        [DataMember]
        public TaskExecutionBreakpoint[] Breakpoints { [MethodImpl(MethodImplOptions.NoInlining)] get { return _breakpoints.ToArray(); } [MethodImpl(MethodImplOptions.NoInlining)] set { _breakpoints = new List<TaskExecutionBreakpoint>( value ); } }

        /// <summary>
        /// The most recent event added by AddEvent, or null before any event.
        /// </summary>
        public TaskExecutionEvent CurrentEvent
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if( _events.Count == 0 )
                    return null;
                return _events[_events.Count - 1];
            }
        }

        public ITaskExecutionMonitorAndControl Connection { [MethodImpl(MethodImplOptions.NoInlining)] get { return _connection; } [MethodImpl(MethodImplOptions.NoInlining)] internal set { _connection = value; } }

        /// <summary>
        /// Duplicates by Equals are ignored, so each breakpoint appears at most once.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetBreakpoint(TaskExecutionBreakpoint breakpoint)
        {
            if (!_breakpoints.Contains(breakpoint))
                _breakpoints.Add(breakpoint);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemoveBreakpoint(TaskExecutionBreakpoint breakpoint)
        {
            // Matches with the == operator and removes that first match. An absent breakpoint is a
            // no-op.
            TaskExecutionBreakpoint b = _breakpoints.Find(x => x == breakpoint);
            if (b != null)
                _breakpoints.Remove(b);
        }

        /// <summary>
        /// Returns the same object, so the caller can later pass it to RemoveCallback.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ITaskExecutionEvent AddCallback(ITaskExecutionEvent callback)
        {
            if (EventCallback == null)
                EventCallback = new JobEventDispatcher();
            EventCallback.AddCallback(callback);
            return callback;
        }

        /// <summary>
        /// Wraps the action in an EventDispatcher and returns that wrapper. The wrapper, not the
        /// action, is the handle for RemoveCallback.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ITaskExecutionEvent AddCallback(Action<TaskExecutionEvent> callbackAction)
        {
            EventDispatcher lc = new EventDispatcher(callbackAction);
            if (EventCallback == null)
                EventCallback = new JobEventDispatcher();
            EventCallback.AddCallback(lc);
            return lc;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemoveCallback(ITaskExecutionEvent callback)
        {
            EventCallback = EventCallback?.Remove(callback);
        }

        /// <summary>
        /// Casts ProgressEventType to TaskProgressEventType by underlying value, so the two enums
        /// must share their numbering.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ProgressUpdate(ITask task, IExecutionContext context, ProgressEventType eventType, double progress, string message)
        {
            TaskProgressUpdate(task, context, (ExecutionModel.TaskProgressEventType)eventType, progress, message, null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void TaskProgressUpdate(object task, object context, ExecutionModel.TaskProgressEventType eventType, double progress, string message, object attachment)
        {
            // JobState.Translate maps the current state and the progress event type to the next
            // state. The event type is then cast by value to TaskExecutionEventType for the posted
            // event.
            JobState jobState = (JobState)State;
            JobState newJobState = jobState.Translate(eventType);
            State = (TaskExecutionJobState)newJobState;
            Progress = progress;
            _PostEvent(TaskExecutionEvent.New(JobId, (TaskExecutionEventType) eventType, State, message));
        }

        /// <summary>
        /// Requires an executable task; a plain ITask leaves ExecutableTask null.
        /// </summary>
        public Guid TaskId { [MethodImpl(MethodImplOptions.NoInlining)] get { return ExecutableTask.TaskId; } }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Start()
        {
            // The profile is recreated on every call. The scope is created only once, and stays
            // null while there is no executable task.
            _processingProfile = JobProcessingProfile.CreateForNow(this);
            _scope ??= ExecutableTask == null ? null : new ExecutionModel.Scope(ExecutionContext, ExecutableTask, JobId);
        }

        /// <summary>
        /// Each Goto method posts only when State differs, so calling GotoCompleted twice records a
        /// single Completed event.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GotoExecuting()
        {
            if (State != TaskExecutionJobState.Executing)
                _PostEvent( TaskExecutionEvent.New(JobId, TaskExecutionEventType.Executing, TaskExecutionJobState.Executing, string.Empty) );
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GotoSuspended()
        {
            if (State != TaskExecutionJobState.Suspended)
                _PostEvent( TaskExecutionEvent.New(JobId, TaskExecutionEventType.Suspended, TaskExecutionJobState.Suspended, string.Empty) );
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GotoCompleted()
        {
            if (State != TaskExecutionJobState.Completed)
                _PostEvent( TaskExecutionEvent.New(JobId, TaskExecutionEventType.Completed, TaskExecutionJobState.Completed, string.Empty) );
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GotoFaulted(string message)
        {
            if (State != TaskExecutionJobState.Failed)
            {
                // Built with the constructor rather than New, so CurrentErrorInfo can be attached.
                _PostEvent(new TaskExecutionEvent(JobId, TaskExecutionEventType.Failed, message) { JobState = TaskExecutionJobState.Failed, ErrorInfo = CurrentErrorInfo });
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GotoAborting()
        {
            if (State != TaskExecutionJobState.Aborting)
                _PostEvent( TaskExecutionEvent.New(JobId, TaskExecutionEventType.Aborting, TaskExecutionJobState.Aborting, string.Empty) );
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GotoAborted()
        {
            if (State != TaskExecutionJobState.Aborted)
                _PostEvent( TaskExecutionEvent.New(JobId, TaskExecutionEventType.Aborted, TaskExecutionJobState.Aborted, string.Empty) );
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void AddEvent( TaskExecutionEvent e )
        {
            // The first event in an empty history that is neither Executing nor Completed/Aborted
            // gets an Executing event inserted ahead of it. For example, an early Failed event
            // yields [Executing, Failed]. The inserted event bypasses _PostEvent, so it has no
            // Time or JobName and triggers no notification.
            if (!e.JobHasCompleted && e.JobState != TaskExecutionJobState.Executing && _events.Count == 0 && _events.Count(x => x.JobState == TaskExecutionJobState.Executing) == 0)
                AddEvent(TaskExecutionEvent.New(JobId, TaskExecutionEventType.Executing, TaskExecutionJobState.Executing, "Started Processing"));

            // Events without a processor take the job's current Processor.
            if (e.Processor == null)
                e.Processor = Processor;

            _events.Add(e);
            switch( e.JobState )
            {
                case TaskExecutionJobState.Executing:
                    // Reading the task name requires a task to be set.
                    _description = JobTask.Name;
                    break;
                // Only Completed and Failed stamp FinalizedTime; Aborted does not.
                case TaskExecutionJobState.Completed:
                case TaskExecutionJobState.Failed:
                    FinalizedTime = e.Time;
                    _description = e.Message;
                    break;
                default:
                    _description = e.Message;
                    break;
            }

            // State always ends equal to the state of the last added event.
            State = e.JobState;
        }

        /// <summary>
        /// Records an event from outside without notifying the connection or callbacks. The finally
        /// block clears the flag even if adding the event throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PostEvent(TaskExecutionEvent e)
        {
            try
            {
                SuppressEvents = true;
                _PostEvent(e);
            }
            finally
            {
                SuppressEvents = false;
            }
        }

        [OnDeserialized]
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnDeserialized( StreamingContext streamingContext )
        {
            // The scope is rebuilt only when both an IExecutionContext and an executable task came
            // through deserialization.
            IExecutionContext ctx = ExecutionContextWrapper == null ? null : ExecutionContextWrapper.Content as IExecutionContext;
            if (ctx != null && JobTask is ExecutionModel.IExecutableTask)
            {
                ExecutionModel.IExecutableTask t = (ExecutionModel.IExecutableTask) JobTask;
                _scope = new ExecutionModel.Scope(ctx, t, JobId);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void _NotifyEvent(TaskExecutionEvent e)
        {
            if (EventCallback == null)
                return;
            if (EventFilterCriteria == null || EventFilterCriteria.Accepts(e))
                EventCallback.NotifyEvent(e);
        }

        /// <summary>
        /// Central path for every job event. The connection receives every event, while callbacks
        /// receive only those passing EventFilterCriteria. Time uses local DateTime.Now.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void _PostEvent(TaskExecutionEvent e)
        {
            if (!_eventsBound)
                BindTaskEvents();

            if (string.IsNullOrEmpty(e.JobName))
                e.JobName = JobName;
            e.Time = DateTime.Now;
            AddEvent(e);

            // If not bound or suppressed skip notification
            if (_eventsBound && !SuppressEvents)
            {
                JobEventArgs args = new JobEventArgs(this, e);
                Connection?.NotifyTaskEvent(args);
                _NotifyEvent(e);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void UpdateJob(TaskExecutionJob inputJob)
        {
            // Without an incoming profile, the task executes synchronously here with this job's
            // context before the profile is created.
            if (inputJob.ProcessingProfile == null)
                JobTask.Execute(this.ExecutionContext as IExecutionContext);
            this._processingProfile = JobProcessingProfile.Create(inputJob.ProcessingProfile, inputJob);
        }
    }
}
