/*
 * Wraps one activity for display, forwarding property messages from the event aggregator that
 * concern that activity, and times its execution. The constructor subscribes to every
 * PropertyChangedMessage, so the handler filters by source and then re-raises the changed name
 * together with the derived properties that depend on it. A stopwatch runs only while the status
 * is Executing and pauses on suspension or completion. It supplies Duration and, together with
 * Progress, the TimeLeft estimate. Cleanup has to be called to release the subscription.
 */
using System;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;
using GALDALOR.Commons.ModelCore;
using System.Diagnostics;
using Activity = GALDALOR.Sesam.Commons.ApplicationCore.Activity;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Views
{
    public class ActivityViewModel : ObservableObject
    {
        private readonly SubscriptionToken propertyChangedToken;
        private readonly IEventAggregator eventAggregator;
        private bool isSelected;
        /// <summary>
        /// Adds up executing time across suspend and resume cycles, because Start continues from
        /// the elapsed value instead of resetting it.
        /// </summary>
        private readonly Stopwatch stopwatch = new Stopwatch();
        /// <summary>
        /// A tick count of zero means the activity has not yet been seen executing.
        /// </summary>
        private DateTime timeStarted = new DateTime(0);

        public ActivityViewModel(IActivity activity, IEventAggregator eventAggregator)
        {
            this.Activity = activity;
            this.eventAggregator = eventAggregator;

            this.propertyChangedToken = this.eventAggregator.Subscribe<PropertyChangedMessage>(HandleActivityPropertyChanged);
        }

        public IActivity Activity { get; private set; }
        public object Context => this.Activity.Context;

        public TimeSpan Duration => this.stopwatch.Elapsed;
        
        /// <summary>
        /// Completed, faulted and aborted all count as finished; suspended and not-started do not.
        /// </summary>
        public bool IsCompleted
        {
            get
            {
                return this.Status == GALDALOR.Sesam.Commons.ApplicationCore.ActivityStatus.Completed ||
                       this.Status == GALDALOR.Sesam.Commons.ApplicationCore.ActivityStatus.Faulted ||
                       this.Status == GALDALOR.Sesam.Commons.ApplicationCore.ActivityStatus.Aborted;
            }
        }
        public bool IsSelected
        {
            get
            {
                return this.isSelected;
            }
            set
            {
                this.SetValue(ref this.isSelected, value, "IsSelected");
            }
        }
        public string Message => this.Activity.Message;
        public IConcept Owner => this.Activity.Owner as IConcept;
        public string OwnerName => this.Activity.Owner?.ToString();
        public double Progress => this.Activity.Progress;
        public ActivityStatus Status => this.Activity.Status;
        /// <summary>
        /// Extrapolates linearly from the elapsed time. With 30 seconds elapsed at progress 0.25,
        /// the remaining time is 30 × (1/0.25 − 1) = 90 seconds.
        /// </summary>
        public TimeSpan TimeLeft
        {
            get
            {
                // Compute only when progress is within sensible boundaries,
                // otherwise return zero:
                if (this.Progress > 0.0 && this.Progress < 1.0)
                {
                    return new TimeSpan((long) (this.Duration.Ticks * ((1.0 / this.Progress) - 1)));
                }
                else
                {
                    return new TimeSpan(0);
                }
            }
        }
        public DateTime TimeStarted
        {
            get
            {
                return this.timeStarted;
            }
            private set
            {
                this.timeStarted = value;
                this.RaisePropertyChanged("TimeStarted");
            }
        }
                
        public void Abort() => Activity.Abort();
        /// <summary>
        /// Abort is allowed while executing and while suspended, whereas suspend and resume each
        /// need one specific status.
        /// </summary>
        public bool CanAbort() => Status == ActivityStatus.Executing || Status == ActivityStatus.Suspended;
        public bool CanResume() => Status == ActivityStatus.Suspended;
        public bool CanSuspend() => Status == ActivityStatus.Executing;
        public void Resume() => Activity.Resume();
        public void Suspend() => Activity.Suspend();
        public void Unqueue() => Activity.Unqueue();

        /// <summary>
        /// Without this call, the subscription made in the constructor stays registered with the
        /// aggregator.
        /// </summary>
        public void Cleanup()
        {
            this.eventAggregator.Unsubscribe(this.propertyChangedToken);
        }

        private void HandleActivityPropertyChanged(PropertyChangedMessage m)
        {
            // Every wrapper receives the messages for all activities, so those about other
            // activities are ignored.
            if (m.Source != this.Activity)
            {
                return;
            }

            // The activity's property name is forwarded unchanged, which covers the pass-through
            // properties of the same name, such as Message, Progress and Status.
            this.RaisePropertyChanged(m.PropertyName);
            // Owner and OwnerName are both derived from the activity's Owner, so both are raised
            // as well.
            if (ExpressionUtilities.Equals<Activity, object>(m.PropertyName, a => a.Owner))
            {
                this.RaisePropertyChanged("Owner");
                this.RaisePropertyChanged("OwnerName");
            }
            // A progress step changes the TimeLeft estimate and also refreshes the running
            // Duration.
            if (ExpressionUtilities.Equals<Activity, double>(m.PropertyName, a => a.Progress))
            {
                this.RaisePropertyChanged("Duration");
                this.RaisePropertyChanged("TimeLeft");
            }
            if (ExpressionUtilities.Equals<Activity, ActivityStatus>(m.PropertyName, a => a.Status))
            {
                if (Status == ActivityStatus.Executing)
                {
                    // Only the first move to Executing sets the start time; a later resume keeps
                    // it.
                    if (this.timeStarted.Ticks == 0)
                    {
                        this.TimeStarted = DateTime.Now;
                    }

                    if (!this.stopwatch.IsRunning)
                    {
                        this.stopwatch.Start();
                    }
                }
                // Suspension or any finished status freezes the stopwatch, so Duration stops
                // growing.
                if (this.IsCompleted || this.Status == ActivityStatus.Suspended)
                {
                    if (this.stopwatch.IsRunning)
                    {
                        this.stopwatch.Stop();
                    }
                    this.RaisePropertyChanged("Duration");
                }
                this.RaisePropertyChanged("Duration");
                this.RaisePropertyChanged("TimeLeft");
            }
        }
    }
}
