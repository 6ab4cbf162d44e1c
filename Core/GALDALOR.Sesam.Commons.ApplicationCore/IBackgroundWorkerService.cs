using System;
using System.Threading;

namespace GALDALOR.Sesam.Commons.ApplicationCore {
    public interface IBackgroundWorkerService {
        /// <summary>
        /// The returned source cancels the work. workAction receives its token and should observe
        /// it. Its result is passed to completedAction.
        /// </summary>
        CancellationTokenSource Enqueue<T> (
            Func<CancellationToken, T> workAction,
            Action<T> completedAction,
            Action canceledAction,
            Action<Exception> faultedAction);

        /// <summary>
        /// Terminates this instance.
        /// </summary>
        /// <param name="waitForTasksToFinish">Whether to wait for all queued tasks to finish or not</param>
        void Terminate (bool waitForTasksToFinish=false);
    }
}
