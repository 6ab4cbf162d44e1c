/*
 * Schedules work as activities from a delegate, an executable task or an executable command, each
 * run for an owner with optional callbacks for completion, faults, abort and progress, plus a
 * priority defaulting to 1. ExecuteAction returns the concrete Activity while the other two return
 * IActivity. Processor count and endpoint are settable, and GetActivities enumerates the
 * activities.
 */
using System;
using System.Collections.Generic;
using MELVENIX.One.Workflow.CommandModel.ExecutableCommands;
using OBBEBEX.One.TaskExecution.ExecutionModel;
using OBBEBEX.One.TaskExecution;

namespace GALDALOR.Sesam.Commons.ApplicationCore {
    public interface ITaskExecutionService {
        int NumberOfProcessors { get; set; }

        string EndPoint { get; set; }

        void Terminate ();

        /// <summary>
        /// The class constraint on T lets the context argument default to null.
        /// </summary>
        Activity ExecuteAction<T> (object owner, Action<IScope, T> action, T context = null, Action<T> completedAction = null, Action<FaultedEventArgs> faultedAction = null, Action abortedAction = null, Action<Activity> progressNotification = null, int priority = 1) where T : class;

        IActivity ExecuteTask (object owner, IExecutableTask workTask, object context, Action<object> completedAction = null, Action<FaultedEventArgs> faultedAction = null, Action abortedAction = null, Action<Activity> progressNotification = null, int priority = 1);

        IActivity ExecuteCommand (
            object owner,
            IExecutableCommand command,
            object commandInput = null,
            Action<object> completedAction = null,
            Action<FaultedEventArgs> faultedAction = null,
            Action abortedAction = null,
            Action<Activity> progressNotification = null,
            int priority = 1);

        IEnumerable<IActivity> GetActivities ();
    }
}
