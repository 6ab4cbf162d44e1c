using System;
using System.Threading.Tasks;

namespace GALDALOR.Sesam.Commons.ApplicationCore
{
    using OBBEBEX.One.TaskExecution;
    using OBBEBEX.One.TaskExecution.ExecutionModel;

    using GALDALOR.Commons.ModelCore;

    using System.ComponentModel;

    /// <summary>
    /// Container of activities.
    /// </summary>
    public class Activity : ObservableObject, IActivity, ILocalizable
    {
        /// <summary>
        /// Localizable keys for the <see cref="Activity"/> type.
        /// </summary>
        public enum LocalizationKeys
        {
            /// <summary>
            /// Key for the 'Aborted' message.
            /// </summary>
            Aborted
        }

        /// <summary>
        /// Occurs when the activity has been aborted.
        /// </summary>
        public event EventHandler Aborted;

        /// <summary>
        /// Occurs when the activity has been completed.
        /// </summary>
        public event EventHandler Completed;

        /// <summary>
        /// Occurs when the activity faulted.
        /// </summary>
        public event EventHandler<FaultedEventArgs> Faulted;

        /// <summary>
        /// The event aggregator.
        /// </summary>
        private readonly IEventAggregator eventAggregator;

        /// <summary>
        /// Backing property variable for <see cref="CurrentState"/>.
        /// </summary>
        private object currentState;

        /// <summary>
        /// Backing property variable for <see cref="Message"/>.
        /// </summary>
        private string message;

        /// <summary>
        /// Backing property variable for <see cref="Progress"/>.
        /// </summary>
        private double progress;

        /// <summary>
        /// Whether the activity has been aborted.
        /// </summary>
        private bool aborted;

        /// <summary>
        /// Whether the post execution action has completed.
        /// </summary>
        private bool postExecutionActionCompleted;

        /// <summary>
        /// Token for identification of <see cref="PropertyChangedMessage"/> subscription.
        /// </summary>
        /// <value>
        /// The owner property changed token.
        /// </value>
        private SubscriptionToken OwnerPropertyChangedToken { get; set; }

        /// <summary>
        /// Gets or sets the context.
        /// </summary>
        /// <value>
        /// The context.
        /// </value>
        public object Context { get; private set; }

        /// <summary>
        /// State for the activity. Use this property generally, but refer to <see cref="Status"/> when the state is read.
        /// </summary>
        /// <value>
        /// The state.
        /// </value>
        public object CurrentState
        {
            get
            {
                return this.currentState;
            }

            set
            {
                this.SetValue(ref this.currentState, value, nameof(CurrentState));
            }
        }

        /// <summary>
        /// Gets or sets the localization service.
        /// </summary>
        /// <value>
        /// The localization service.
        /// </value>
        public ILocalizationService LocalizationService { get; private set; }

        /// <summary>
        /// A message that is intended be displayed with progress. Should consider cancellation and completion.
        /// </summary>
        /// <value>
        /// The progress <see cref="T:System.String" /> message.
        /// </value>
        public string Message
        {
            get
            {
                return this.message;
            }

            set
            {
                this.SetValue(ref this.message, value, nameof(Message));
            }
        }

        /// <summary>
        /// An owner of the activity.
        /// </summary>
        /// <value>
        /// The owner.
        /// </value>
        public object Owner { get; private set; }

        /// <summary>
        /// Combined progress ranging [0..100].
        /// </summary>
        /// <value>
        /// The progress <see cref="T:System.Double" /> value.
        /// </value>
        public double Progress
        {
            get
            {
                return this.progress;
            }

            set
            {
                this.SetValue(ref this.progress, value, nameof(Progress));
            }
        }

        /// <summary>
        /// Gets or sets the status.
        /// </summary>
        /// <value>
        /// The status.
        /// </value>
        /// <exception cref="InvalidOperationException">
        /// Throws when the job is in an unknown state.
        /// </exception>
        public ActivityStatus Status
        {
            get
            {
                switch (this.Job.State)
                {
                    case TaskExecutionJobState.Aborted:
                    case TaskExecutionJobState.Faulting:
                        return ActivityStatus.Aborted;
                    case TaskExecutionJobState.Completed:
                        return ActivityStatus.Completed;
                    case TaskExecutionJobState.Running:
                        return ActivityStatus.Executing;
                    case TaskExecutionJobState.Faulted:
                    case TaskExecutionJobState.PostExecutionActionFaulted:
                        return ActivityStatus.Faulted;
                    case TaskExecutionJobState.Suspended:
                        return ActivityStatus.Suspended;
                    case TaskExecutionJobState.Queued:
                    case TaskExecutionJobState.ResourceAssigned:
                        {
                            if (this.aborted)
                            {
                                return ActivityStatus.Aborted;
                            }
                            else
                            {
                                return ActivityStatus.NotStarted;
                            }
                        }
                    default:
                        throw new InvalidOperationException();
                }
            }
        }

        /// <summary>
        /// Gets the job.
        /// </summary>
        /// <value>
        /// The job.
        /// </value>
        protected internal TaskExecutionJob Job { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="Activity"/> class.
        /// </summary>
        /// <param name="job">The job to observe.</param>
        /// <param name="context">The context.</param>
        /// <param name="owner">The owner of the activity.</param>
        /// <param name="localizationService">The localization service.</param>
        /// <param name="eventAggregator">The event aggregator.</param>
        public Activity(
            TaskExecutionJob job,
            object context,
            object owner,
            ILocalizationService localizationService,
            IEventAggregator eventAggregator)
        {
            this.Job = job;
            this.Context = context;
            this.Owner = owner;
            this.LocalizationService = localizationService;
            this.eventAggregator = eventAggregator;
            this.OwnerPropertyChangedToken =
                this.eventAggregator.Subscribe<PropertyChangedMessage>(this.HandleOwnerPropertyChanged);

            job.AddCallback(this.Notify);
        }

        /// <summary>
        /// Aborts the execution procees.
        /// </summary>
        public void Abort()
        {
            if (this.Status == ActivityStatus.Suspended)
            {
                this.Job.Connection.Resume(this.Job.JobId);
                this.Job.Connection.Abort(this.Job.JobId);
            }
            else if (this.Status == ActivityStatus.Executing)
            {
                this.Job.Connection.Abort(this.Job.JobId);
            }
            else if (this.Status == ActivityStatus.NotStarted)
            {
                this.Job.Connection.UnqueueTask(this.Job.JobId);
                this.Job.Connection.Abort(this.Job.JobId);
            }

            this.aborted = true;
        }

        public void Await()
        {
            while (!this.IsStopped() || !this.postExecutionActionCompleted)
            {
                System.Threading.Thread.Sleep(1000);
            }
        }

        /// <summary>
        /// Resumes the execution process.
        /// </summary>
        public void Resume()
        {
            if (this.Status == ActivityStatus.Suspended)
            {
                this.Job.Connection.Resume(this.Job.JobId);
            }
        }

        /// <summary>
        /// Suspends the execution process.
        /// </summary>
        public void Suspend()
        {
            if (this.Status == ActivityStatus.Executing)
            {
                this.Job.Connection.Suspend(this.Job.JobId);
            }
        }

        /// <summary>
        /// Unqueues the execution process.
        /// </summary>
        public void Unqueue()
        {
            if (this.Status == ActivityStatus.NotStarted)
            {
                this.Job.Connection.UnqueueTask(this.Job.JobId);
            }
        }

        /// <summary>
        /// Cleans the up unscribes from all events.
        /// </summary>
        public void CleanUp()
        {
            this.eventAggregator.Unsubscribe(this.OwnerPropertyChangedToken);
        }

        /// <summary>
        /// Notifies and updates the <see cref="ActivityStatus"/>.
        /// </summary>
        /// <param name="e">The <see cref="TaskExecutionEvent"/> instance containing the event data.</param>
        internal void Notify(TaskExecutionEvent e)
        {
            switch (e.EventType)
            {
                case TaskExecutionEventType.EventFromRunnerAborting:
                case TaskExecutionEventType.EventFromRunnerError:
                case TaskExecutionEventType.EventFromRunnerInternalOperation:
                    {
                        this.RaisePropertyChanged(nameof(Message));
                        break;
                    }

                case TaskExecutionEventType.EventFromRunnerProgress:
                    {
                        this.RaisePropertyChanged(nameof(Progress));
                        break;
                    }

                // The job's own state changes (106 TaskExecutionJob) end the activity like the runner's.
                case TaskExecutionEventType.Completed:
                case TaskExecutionEventType.Failed:
                case TaskExecutionEventType.Aborted:
                case TaskExecutionEventType.EventFromRunnerStateChanged:
                    {
                        switch (e.JobState)
                        {
                            case TaskExecutionJobState.Completed:
                                {
                                    this.OnCompleted();
                                    break;
                                }

                            case TaskExecutionJobState.Faulted:
                                {
                                    this.Message = e.ErrorInfo.Message;
                                    this.OnFaulted(e.ErrorInfo.Exception);
                                    break;
                                }

                            case TaskExecutionJobState.Aborted:
                                {
                                    this.Message = this.GetLocalizedString(LocalizationKeys.Aborted);
                                    this.OnAborted();
                                    break;
                                }
                        }

                        this.RaisePropertyChanged(nameof(Status));
                        break;
                    }
            }
        }

        /// <summary>
        /// Completes the activity.
        /// </summary>
        internal void Complete()
        {
            this.postExecutionActionCompleted = true;
        }


        /// <summary>
        /// Raises the <see cref="E:PropertyChanged" /> event.
        /// </summary>
        /// <param name="e">The <see cref="System.ComponentModel.PropertyChangedEventArgs" /> instance containing the event data.</param>
        protected override void RaisePropertyChanged(PropertyChangedEventArgs e)
        {
            base.RaisePropertyChanged(e);

            // push this event to core event aggregator
            this.eventAggregator.Publish(new PropertyChangedMessage(this, e.PropertyName));
        }


        /// <summary>
        /// Handles the property changed messages published for the owner.
        /// </summary>
        /// <param name="m">The message arguments.</param>
        private void HandleOwnerPropertyChanged(PropertyChangedMessage m)
        {
            if (m.Source == this.Owner)
            {
                this.RaisePropertyChanged(nameof(Owner));
            }
        }


        /// <summary>
        /// Called when <see cref="Activity"/> has been aborted.
        /// </summary>
        private void OnAborted()
        {
            var handler = this.Aborted;
            if (handler != null)
            {
                handler(this, new EventArgs());
            }
        }

        /// <summary>
        /// Called when <see cref="Activity"/> has been completed.
        /// </summary>
        private void OnCompleted()
        {
            var handler = this.Completed;
            if (handler != null)
            {
                handler(this, new EventArgs());
            }
        }

        /// <summary>
        /// Called when <see cref="Activity"/> faulted.
        /// </summary>
        /// <param name="exception">The exception.</param>
        private void OnFaulted(Exception exception)
        {
            var handler = this.Faulted;
            if (handler != null)
            {
                FaultedEventArgs args = new FaultedEventArgs { Exception = exception };
                handler(this, args);
            }
        }
    }

    /// <summary>
    /// Extension methods for the <see cref="Activity"/>.
    /// </summary>
    public static class ActivityExtensions
    {
        /// <summary>
        /// Gets whether the <see cref="IActivity" /> has stopped.
        /// </summary>
        /// <param name="activity">The activity.</param>
        /// <returns>
        /// A <see cref="bool" /> value equal to <c>true</c> if the activity has stopped for any reason; otherwise
        /// <c>false</c>.
        /// </returns>
        public static bool IsStopped(this IActivity activity)
        {
            return (activity.Status == ActivityStatus.Completed)
                   || (activity.Status == ActivityStatus.Faulted) || (activity.Status == ActivityStatus.Aborted);
        }

        public static Task AbortAsync(this IActivity activity)
        {
            return Task.Run(() => activity.Abort());
        }
    }

    /// <summary>
    /// Event argument for the <see cref="Activity.Faulted" /> event.
    /// </summary>
    public class FaultedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the exception.
        /// </summary>
        /// <value>
        /// The exception.
        /// </value>
        public Exception Exception { get; set; }

        /// <summary>
        /// Gets or sets the displayable message.
        /// </summary>
        /// <value>
        /// The displayable message.
        /// </value>
        public string DisplayableMessage { get; set; }
    }

    /// <summary>
    /// Extension methods for the <see cref="FaultedEventArgs" />.
    /// </summary>
    public static class FaultedEventArgsExtensions
    {
        /// <summary>
        /// Updates the displayable message on the specified <see cref="FaultedEventArgs" />.
        /// </summary>
        /// <param name="args">The <see cref="FaultedEventArgs" /> instance containing the event data.</param>
        public static void UpdateDisplayableMessage(this FaultedEventArgs args)
        {
            TaskException innerMost = null;

            for (var e = args.Exception; e != null; e = e.InnerException)
            {
                var taskException = e as TaskException;
                if (taskException != null)
                {
                    innerMost = taskException;
                }
            }

            if (innerMost != null)
            {
                var status = string.IsNullOrWhiteSpace(innerMost.Scope.Status) ? string.Empty : " - " + innerMost.Scope.Status;
                args.DisplayableMessage = innerMost.Scope.State.ToString().Replace("Task", string.Empty) + status;
            }
            else
            {
                args.DisplayableMessage = args.Exception.GetBaseException().Message;
            }
        }
    }
}
