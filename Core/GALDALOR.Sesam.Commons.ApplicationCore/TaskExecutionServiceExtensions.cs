/*
 * Helpers over ITaskExecutionService: a typed ExecuteTask wrapper and two ways to stop work, an
 * asynchronous abort of every running activity and a blocking wait until all activities have
 * stopped.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using OBBEBEX.One.TaskExecution.ExecutionModel;

namespace GALDALOR.Sesam.Commons.ApplicationCore
{
    public static class TaskExecutionServiceExtensions
    {
        public static IActivity ExecuteTask<T>(
            this ITaskExecutionService taskExecutionService,
            object owner,
            IExecutableTask workTask,
            T context,
            Action<T> completedAction = null,
            Action<FaultedEventArgs> faultedAction = null,
            Action abortedAction = null,
            Action<Activity> progressNotification = null,
            int priority = 1)
            where T : class
        {
            // Always passes a callback, even when completedAction is null; the wrapper casts the
            // object it receives back to T, and in TaskExecutionService that object is the same
            // context given here.
            return taskExecutionService.ExecuteTask(
                owner,
                workTask,
                context,
                c =>
                {
                    if (completedAction != null)
                    {
                        completedAction((T)c);
                    }
                },
                faultedAction,
                abortedAction,
                progressNotification,
                priority);
        }
        
        /// <summary>
        /// Aborts Running Activities.
        /// </summary>
        /// <param name="taskExecutionService">Reference to the task execution service.</param>
        public static async Task AbortRunningActivitiesAsync(this ITaskExecutionService taskExecutionService)
        {
            // Aborts start together for every activity that has not stopped, and WhenAll then
            // awaits them; an awaited failure is rethrown only after all of them finish.
            var tasksToAbort = taskExecutionService.GetActivities().Where(a => !a.IsStopped()).Select(async activity => await activity.AbortAsync());
            await Task.WhenAll(tasksToAbort);
        }

        /// <summary>
        /// Blocking. Wait until all activities are stopped.
        /// </summary>
        /// <param name="taskExecutionService">The task execution service.</param>
        public static void WaitForAllActivitiesToStop(this ITaskExecutionService taskExecutionService)
        {
            // Polls every 100 ms with no timeout, blocking the calling thread; it returns at once
            // when no activity is running.
            while (taskExecutionService.GetActivities().Any(a => !a.IsStopped()))
            {
                Thread.Sleep(100);
            }
        }
    }
}
