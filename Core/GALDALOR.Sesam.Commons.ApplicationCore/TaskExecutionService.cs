using Autofac;
using MELVENIX.One.Workflow.CommandModel.ExecutableCommands;
using OBBEBEX.One.TaskExecution;
using OBBEBEX.One.TaskExecution.ExecutionModel;
using OBBEBEX.Sigma.ApplicationCore;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GALDALOR.Sesam.Commons.ApplicationCore
{
    /// <summary>
    /// Service for submitting tasks to be executed by scheduler in background thread.
    /// This is different than standard .NET Thread Pool by having configurable number of 
    /// executing threads and supporting task eviction based on priorites.
    /// </summary>
    public class TaskExecutionService : ITaskExecutionService, ILocalizable, IDisposable
    {
        private readonly IEventAggregator eventAggregator;

        private readonly ITaskExecutionMonitorAndControl inprocClient;

        private readonly IExceptionService exceptionService;

        /// <summary>
        /// Keyed by job id. ExecuteCore adds entries and only Clear removes them. There is no
        /// locking, so all calls that touch this map must come from one thread.
        /// </summary>
        private readonly Dictionary<Guid, IActivity> activities = new Dictionary<Guid, IActivity>();

        /// <summary>
        /// Makes StartProcessors call TaskProcessor.Start at most once per service instance.
        /// </summary>
        private bool areProcessorsStarted;

        private string endPoint;

        private int numberOfProcessors;

        /// <summary>
        /// When non-null, GetClient queues new jobs here instead of on the in-process client.
        /// </summary>
        private ITaskExecutionMonitorAndControl outprocClient;

        /// <summary>
        /// Initializes a new instance of the <see cref="TaskExecutionService" /> class.
        /// </summary>
        /// <param name="localizationService">localizationService</param>
        public TaskExecutionService(
            ILocalizationService localizationService,
            IEventAggregator eventAggregator,
            IExceptionService exceptionService)
        {
            this.LocalizationService = localizationService;
            this.eventAggregator = eventAggregator;
            this.exceptionService = exceptionService;
            // Created per instance. Terminate and Clear abort and flush only jobs known to this
            // client.
            this.inprocClient = new TaskExecutionClient();
        }

        /// <summary>
        ///     Gets or sets the endpoint for the out-of-process task execution client.
        /// </summary>
        public string EndPoint
        {
            get { return this.endPoint; }

            set { this.endPoint = value; }
        }

        public ILocalizationService LocalizationService { get; private set; }

        public int NumberOfProcessors
        {
            get
            {
                return this.numberOfProcessors;
            }

            set
            {
                // Setting the same count again is a no-op and does not touch TaskProcessor.
                if (this.numberOfProcessors == value)
                {
                    return;
                }

                this.numberOfProcessors = value;
                // TaskProcessor.Count is static, so this changes the count for every user of
                // TaskProcessor, not just this service.
                TaskProcessor.Count = this.numberOfProcessors;
                // Processors start the first time a non-zero count is set. Later changes only
                // update Count, because StartProcessors returns once started.
                StartProcessors();
            }
        }

        public int CountJobs()
        {
            // Counts processors busy with a job; queued jobs that have not started are not
            // included.
            return TaskProcessor.Processors.Count(p => p.CurrentJob != null);
        }

        public Activity ExecuteAction<T>(
            object owner,
            Action<IScope, T> action,
            T context = null,
            Action<T> completedAction = null,
            Action<FaultedEventArgs> faultedAction = null,
            Action abortedAction = null,
            Action<Activity> progressNotification = null,
            int priority = 1) where T : class
        {
            // The context parameter defaults to null, but ExecuteCore throws ArgumentNullException
            // for null, so callers must pass a context.
            var executableTask = new ExecuteActionTask<T>(action);
            return this.ExecuteCore(owner, context, executableTask, completedAction, faultedAction, abortedAction, progressNotification, priority);
        }

        /// <summary>
        /// Executes a task that successfully implements the <see cref="IExecutableTask" /> interface.
        /// </summary>
        /// <param name="owner">Owner of this job (reference to object invoking this function).</param>
        /// <param name="workTask">A work task that successfully implements the interface of the ITask.</param>
        /// <param name="context">Context- or input object at execution start time. May be null.</param>
        /// <param name="completedAction">Function that should be called when job is done. May be null.</param>
        /// <param name="faultedAction">Function to be called when the work failed throwing an exception. May be null</param>
        /// <param name="abortedAction">Function to be called when the work was aborted. May be null.</param>
        /// <param name="progressNotification">Function that can be invoked to monitor progression of the task. May be null.</param>
        /// <param name="priority">Schedule priority. Lowest number is highest priority/importance.3 to 10 expected.</param>
        /// <returns>Activity object</returns>
        public IActivity ExecuteTask(
            object owner,
            IExecutableTask workTask,
            object context,
            Action<object> completedAction = null,
            Action<FaultedEventArgs> faultedAction = null,
            Action abortedAction = null,
            Action<Activity> progressNotification = null,
            int priority = 1)
        {
            // A null context throws ArgumentNullException in ExecuteCore.
            return this.ExecuteCore(owner, context, workTask, completedAction, faultedAction, abortedAction, progressNotification, priority);
        }

        public IActivity ExecuteCommand(
            object owner,
            IExecutableCommand command,
            object commandInput = null,
            Action<object> completedAction = null,
            Action<FaultedEventArgs> faultedAction = null,
            Action abortedAction = null,
            Action<Activity> progressNotification = null,
            int priority = 1)
        {
            // commandInput may be null, but the input the command derives from it must not be, or
            // ExecuteCore throws.
            var task = command.GetExecutableTask();
            var input = command.GetTaskInput(commandInput);
            return this.ExecuteTask(owner, task, input, completedAction, faultedAction, abortedAction, progressNotification, priority);
        }

        /// <summary>
        /// Terminates the service by aborting all jobs in execution.
        /// </summary>
        public void Terminate()
        {
            // Executing jobs are aborted first, then the suspended ones.
            foreach (var job in this.inprocClient.GetExecutingJobs())
            {
                this.inprocClient.Abort(job.JobId);
            }

            foreach (var job in this.inprocClient.GetSuspendedJobs())
            {
                // Each suspended job is resumed and then aborted. Clear uses the same order.
                this.inprocClient.Resume(job.JobId);
                this.inprocClient.Abort(job.JobId);
            }

            // Called without awaiting, so Terminate returns without waiting on its result.
            TaskProcessor.TerminateAsync(false);
        }

        public IEnumerable<IActivity> GetActivities()
        {
            // Returns the live Values view, not a copy. Enumerating it while ExecuteCore or Clear
            // changes the map throws InvalidOperationException.
            return this.activities.Values;
        }

        public void Clear()
        {
            // The cast holds because ExecuteCore only adds Activity instances. Activities are
            // cleaned up and forgotten before their jobs are aborted.
            this.GetActivities().Cast<Activity>().ForEach(x => x.CleanUp());
            this.activities.Clear();

            foreach (var job in this.inprocClient.GetExecutingJobs())
            {
                this.inprocClient.Abort(job.JobId);
            }

            foreach (var job in this.inprocClient.GetSuspendedJobs())
            {
                this.inprocClient.Resume(job.JobId);
                this.inprocClient.Abort(job.JobId);
            }

            // Flushes after the aborts so both clients are emptied last.
            this.Flush();
        }

        private void Flush()
        {
            // inprocClient is set in the constructor and never null here. Only outprocClient can
            // be null.
            if (this.inprocClient != null)
            {
                this.inprocClient.Flush();
            }

            if (this.outprocClient != null)
            {
                this.outprocClient.Flush();
            }
        }

        private void CloseOutprocClient()
        {
            if (this.outprocClient != null)
            {
                this.outprocClient.CloseConnection();
            }

            // Cleared even when already null, so GetClient falls back to the in-process client.
            this.outprocClient = null;
        }

        private Activity ExecuteCore<T>(
            object owner,
            T context,
            IExecutableTask workTask,
            Action<T> completedAction,
            Action<FaultedEventArgs> faultedAction,
            Action abortedAction,
            Action<Activity> progressNotification,
            int priority)
            where T : class
        {
            // Every public execute path ends here, so a null context is rejected for all of them
            // before any job or activity exists.
            if (context == null)
            {
                var errorMessage = "A context must be specified.";
                throw new ArgumentNullException("context", errorMessage);
            }

            // Create a job
            var job = new TaskExecutionJob(workTask, context, priority, false)
            {
                PublishTaskStatus = true
            };

            // Created before the callbacks are wired so the closures below capture this activity.
            var activity = new Activity(job, context, owner, this.LocalizationService, eventAggregator);

            // Wrap progression on job to an Activity instance.
            if (workTask is IExecutableTaskMonitorAndControl progressNotifiableTask)
            {
                // Progress, message and state are copied onto the activity before the optional
                // callback, so the activity tracks progress even without a callback.
                progressNotifiableTask.NotifyProgress((task, c, type, progress, message, state) =>
                {
                    activity.Progress = progress;
                    activity.Message = message;
                    activity.CurrentState = state;

                    if (progressNotification == null)
                    {
                        return;
                    }

                    try
                    {
                        progressNotification(activity);
                    }
                    catch (Exception ex)
                    {
                        // We dont want exception to interrupt the execution. Just trace into exception service.
                        this.exceptionService.Trace(ex);
                    }
                });
            }

            // Wrap faulted on job to notify interested parties.
            if (faultedAction != null)
            {
                // Attached only when faultedAction is given. Otherwise a faulted job completes the
                // activity only through the job callback below.
                activity.Faulted += (s, e) =>
                {
                    try
                    {
                        var args = new FaultedEventArgs
                        {
                            Exception = e.Exception,
                        };
                        faultedAction(args);

                        // The callback may set DisplayableMessage to replace the activity message.
                        // Null keeps the current message.
                        if (args.DisplayableMessage != null)
                        {
                            activity.Message = args.DisplayableMessage;
                        }
                    }
                    catch (Exception cberror)
                    {
                        // We dont want exception to interrupt the execution. Just trace into exception service.
                        this.exceptionService.Trace(cberror);
                    }
                    finally
                    {
                        // The job continues to execute when aborted, so we signal completion on the activity
                        // to get a cleaner state from the View
                        activity.Complete();
                    }
                };
            }

            // Wrap aborted on job to notify interested parties.
            if (abortedAction != null)
            {
                activity.Aborted += (s, e) =>
                {
                    try
                    {
                        abortedAction();
                    }
                    catch (Exception cberror)
                    {
                        // We dont want exception to interrupt the execution. Just trace into exception service.
                        this.exceptionService.Trace(cberror);
                    }
                    finally
                    {
                        // The job continues to execute when aborted, so we signal completion on the activity
                        // to get a cleaner state from the View
                        activity.Complete();
                    }
                };
            }

            // Wrap completed on job to notify interested parties.
            job.AddCallback(e =>
            {
                if (e.JobState == TaskExecutionJobState.Completed)
                {
                    if (completedAction != null)
                    {
                        try
                        {
                            // Receives the original context object, not a job result.
                            completedAction(context);
                        }
                        catch (Exception cberror)
                        {
                            // We dont want exception to interrupt the execution. Just trace into exception service.
                            this.exceptionService.Trace(cberror);
                        }
                        finally
                        {
                            activity.Complete();
                        }
                    }

                    activity.Complete();
                }
                else if (e.JobState == TaskExecutionJobState.Aborted || e.JobState == TaskExecutionJobState.Faulted)
                {
                    activity.Complete();
                }
            });

            // Add throws ArgumentException on a duplicate job id. The activity is stored and
            // announced before queueing, so listeners see it before the job can run or report.
            this.activities.Add(job.JobId, activity);

            this.eventAggregator.Publish(new ActivityAddedMessage { Activity = activity });
            this.GetClient().QueueJob(job, true);
            return activity;
        }

        private ITaskExecutionMonitorAndControl GetClient()
        {
            // The out-of-process client takes precedence whenever it is set.
            ITaskExecutionMonitorAndControl client = this.inprocClient;
            if (this.outprocClient != null)
            {
                client = this.outprocClient;
            }

            return client;
        }

        private void StartProcessors()
        {
            // With zero processors nothing starts; a later non-zero NumberOfProcessors starts
            // them.
            if (this.areProcessorsStarted || this.NumberOfProcessors == 0)
            {
                return;
            }
            TaskProcessor.Start();
            this.areProcessorsStarted = true;
        }

        /// <summary>
        /// Dispose this Task Execution Service
        /// </summary>
        public void Dispose()
        {
            // Only aborts jobs and terminates processors. Activities stay in the map and the
            // out-of-process client stays open.
            this.Terminate();
        }
    }
}
