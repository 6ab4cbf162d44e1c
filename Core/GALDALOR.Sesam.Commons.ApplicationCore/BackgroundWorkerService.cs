/*
 * Runs queued work items one at a time on a single long-running loop. Enqueue wraps a work
 * function in an unstarted task, attaches continuations for completion, cancellation and failure,
 * and adds the task to a blocking queue. Work polls that queue, starts each task and waits for it
 * before taking the next one. Each item gets its own cancellation source, which is returned to the
 * caller, while a service-wide source stops the loop in Terminate. Faults with no handler, and
 * unobserved task exceptions, are traced through the exception service.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using OBBEBEX.Sigma.ApplicationCore;

namespace GALDALOR.Sesam.Commons.ApplicationCore
{
    public class BackgroundWorkerService : IBackgroundWorkerService, ILocalizable
    {
        /// <summary>
        /// Holds the task that Work is running, so that Terminate can wait for it. Work runs tasks
        /// serially, so the list holds at most one entry.
        /// </summary>
        private readonly List<Task> executing = [];
        private readonly BlockingCollection<Task> queue = [];
        private readonly CancellationTokenSource serviceCancellationTokenSource;
        private readonly Task workTask;
        private readonly IExceptionService exceptionService;

        public BackgroundWorkerService(ILocalizationService localizationService, IExceptionService exceptionService)
        {
            LocalizationService = localizationService;
            this.exceptionService = exceptionService;
            // Subscribes to the process-wide unobserved-exception event, so faults from any task
            // in the process reach this handler.
            TaskScheduler.UnobservedTaskException += (_, e) => HandleUnobservedException(e);
            serviceCancellationTokenSource = new CancellationTokenSource();
            // LongRunning asks the default scheduler for a dedicated thread, because Work loops
            // until the service token is cancelled.
            workTask = Task.Factory.StartNew(Work, serviceCancellationTokenSource.Token, TaskCreationOptions.LongRunning, TaskScheduler.Default);
        }

        public ILocalizationService LocalizationService { get; private set; }

        public CancellationTokenSource Enqueue<T>(Func<CancellationToken, T> workAction, Action<T> completedAction, Action canceledAction, Action<Exception> faultedAction)
        {
            return Enqueue(workAction, completedAction, canceledAction, faultedAction, out _);
        }

        public CancellationTokenSource Enqueue<T>(Func<CancellationToken, T> workAction, Action<T> completedAction, Action canceledAction, Action<Exception> faultedAction, out Task task)
        {
            CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();

            task = CreateTask(workAction, completedAction, canceledAction, faultedAction, cancellationTokenSource);

            queue.Add(task);

            return cancellationTokenSource;
        }

        public void Terminate(bool waitForTasksToFinish = false)
        {
            if (waitForTasksToFinish)
            {
                // Polls every 100 ms until the queue is empty and no task is executing.
                while (queue.Count + executing.Count > 0)
                {
                    Thread.Sleep(100);
                }
            }

            serviceCancellationTokenSource.Cancel();
            // Waiting on a task that has already been cancelled or has faulted would throw. The
            // catch below covers a task that ends that way during the wait.
            if (!workTask.IsCanceled && !workTask.IsFaulted)
            {
                try
                {
                    workTask.Wait();
                }
                catch (AggregateException)
                {
                }
            }
        }

        private void Work()
        {
            while (!serviceCancellationTokenSource.Token.IsCancellationRequested)
            {
                if (queue.TryTake(out Task task))
                {
                    // A task created with a token becomes cancelled if that token fires before
                    // Start, and Start would then throw, so the task is dropped.
                    if (task.IsCanceled)
                    {
                        continue;
                    }

                    executing.Add(task);
                    task.Start();

                    try
                    {
                        // If the service token fires, Wait throws OperationCanceledException and
                        // the loop stops waiting, although the task itself may still be running.
                        task.Wait(serviceCancellationTokenSource.Token);
                    }
                    catch (Exception ex)
                    {
                        // A cancelled task makes Wait throw. That is expected, so only other
                        // exceptions are traced.
                        if (!task.IsCanceled)
                        {
                            exceptionService.Trace(ex);
                        }
                    }

                    executing.Remove(task);
                }

                // TryTake without a timeout does not block, so this sleep keeps the loop from
                // spinning while the queue is empty.
                Thread.Sleep(100);
            }
        }

        private Task CreateTask<T>(Func<CancellationToken, T> worker, Action<T> completed, Action canceled, Action<Exception> faulted, CancellationTokenSource tokenSource)
        {
            CancellationToken token = tokenSource.Token;

            // Created unstarted so that Work decides when it runs. The token lets a cancel that
            // arrives before Start mark the task as cancelled.
            Task<T> task = new Task<T>(() => worker(token), token);
            // The continuations share the per-item token, so cancelling it also cancels any
            // continuation that has not yet run.
            task.ContinueWith((t, _) => completed(t.Result), token, TaskContinuationOptions.OnlyOnRanToCompletion);
            
            if (canceled != null)
            {
                task.ContinueWith((_, _) => canceled(), token, TaskContinuationOptions.OnlyOnCanceled);
            }

            if (faulted != null)
            {
                task.ContinueWith((t, _) => faulted(t.Exception), token, TaskContinuationOptions.OnlyOnFaulted);
            }
            else
            {
                // With no faulted handler, the exceptions are traced here. Reading t.Exception
                // also marks them as observed.
                task.ContinueWith((t, _) => ReportExceptions(t), token, TaskContinuationOptions.OnlyOnFaulted);
            }

            return task;
        }

        /// <summary>
        /// Flatten expands nested AggregateExceptions, so each inner exception is traced
        /// separately. SetObserved then marks the whole set as handled.
        /// </summary>
        private void HandleUnobservedException(UnobservedTaskExceptionEventArgs args)
        {
            foreach (Exception ex in args.Exception.Flatten().InnerExceptions)
            {
                exceptionService.Trace(ex);
            }

            args.SetObserved();
        }

        private void ReportExceptions(Task t)
        {
            if (t.Exception == null)
            {
                return;
            }

            foreach (Exception exception in t.Exception.Flatten().InnerExceptions)
            {
                exceptionService.Trace(exception);
            }
        }
    }
}
