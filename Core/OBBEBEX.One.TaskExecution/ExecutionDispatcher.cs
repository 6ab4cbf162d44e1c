/*
 * Runs a job on the calling processor thread and settles its outcome. A job with an executable
 * task runs in its job scope, and the scope posts the started, completed, aborted or faulted
 * events. Otherwise the Allegro task runs with the job context, whose raised events are forwarded
 * to the job while it runs. An abort exception, an abort nested in an AggregateException, or a job
 * left in Aborting ends as aborted. Any other exception ends as faulted.
 */
using System;
using System.Linq;
using System.Threading;
using Allegro.TaskExecution;
using ExecutionModel = OBBEBEX.One.TaskExecution.ExecutionModel;

namespace OBBEBEX.One.TaskExecution
{
    /// <summary>
    /// Runs one job on the calling task processor: the executable task in the job scope, or the
    /// Allegro task with its execution context, and moves the job to completed, aborted or faulted
    /// (first in the queue lists, then in its own state, which its waiters see).
    /// </summary>
    internal static class ExecutionDispatcher
    {
        public static void Execute(TaskExecutionJob job, object context, ITaskExecutionEvent callback)
        {
            // The callback is registered before the job starts, so it is in place for every event
            // the job posts from here on.
            job.AddCallback(callback);
            job.Processor = Thread.CurrentThread.Name;
            ExecutionModel.IScope scope = null;
            try
            {
                job.Start();
                job.GotoExecuting();
                // The scope is assigned inside the try, so if Start or GotoExecuting throws it is
                // still null, which is why the catch blocks use scope?.
                scope = job.JobScope;
                if (job.ExecutableTask != null)
                {
                    scope.PostEvent(ExecutionModel.TaskProgressEventType.TaskStarted);
                    job.ExecutableTask.Execute(scope, context);
                    // Progress is set to 1 before the completed event, so callbacks receive the
                    // finished job at full progress.
                    scope.Progress = 1;
                    scope.PostEvent(ExecutionModel.TaskProgressEventType.TaskCompleted);
                }
                else
                {
                    var jobContext = job.JobContext;
                    // The delegate is kept in a variable because the same instance is needed to
                    // unsubscribe it in the finally block.
                    Action<TaskExecutionEvent> raised = e => OnTaskEvent(job, e);
                    if (jobContext is ExecutionContextBase c)
                        c.Job = job;
                    else if (jobContext is IJobExecutionContext jc)
                        jc.Job = job;
                    if (jobContext != null)
                        jobContext.Event.Raised += raised;
                    try
                    {
                        job.JobTask.Execute(jobContext);
                    }
                    finally
                    {
                        // This runs even when the task throws, so a context that is used again
                        // does not keep forwarding its events to this job.
                        if (jobContext != null)
                            jobContext.Event.Raised -= raised;
                    }
                }

                // An abort that was requested while the task ran, but that the task did not throw
                // for, still ends the job as aborted rather than completed.
                if (job.State == TaskExecutionJobState.Aborting)
                    throw new ExecutionModel.ExecutableTaskAbortException();
                JobQueueHandler.CompleteJob(job.JobId);
                job.GotoCompleted();
            }
            catch (Exception x) when (IsAbort(x))
            {
                scope?.PostEvent(ExecutionModel.TaskProgressEventType.TaskAborted);
                JobQueueHandler.AbortJob(job.JobId);
                job.GotoAborted();
            }
            catch (Exception x)
            {
                // The error info is stored before the faulted event is posted, so handlers of that
                // event can read it from the job.
                job.SetErrorInfo(x);
                scope?.PostEvent(ExecutionModel.TaskProgressEventType.TaskFaulted, x.Message);
                JobQueueHandler.FaultJob(job.JobId);
                job.GotoFaulted(x.Message);
            }
        }

        private static bool IsAbort(Exception x)
        {
            // Flatten unwraps nested AggregateExceptions, so an abort thrown inside parallel work
            // is still treated as an abort and not as a fault.
            return x is ExecutionModel.ExecutableTaskAbortException
                || x is AggregateException a && a.Flatten().InnerExceptions.Any(i => i is ExecutionModel.ExecutableTaskAbortException);
        }

        /// <summary>
        /// Progress the task raises becomes the job's progress; other events are recorded.
        /// </summary>
        private static void OnTaskEvent(TaskExecutionJob job, TaskExecutionEvent e)
        {
            // Stamps the job id on the event so receivers can tell which job raised it.
            e.JobId = job.JobId;
            if (e is TaskProgressEvent)
                job.TaskProgressUpdate(job.JobTask, job.JobContext, ExecutionModel.TaskProgressEventType.TaskProgress, e.Progress, e.Message, null);
            else
                job.PostEvent(e);
        }
    }
}
