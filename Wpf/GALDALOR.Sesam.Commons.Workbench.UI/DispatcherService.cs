using System;
using System.Windows.Threading;
using GALDALOR.Sesam.Commons.ApplicationCore;

namespace GALDALOR.Sesam.Commons.Workbench.UI
{
    /// <summary>
    /// Implements a cross-presentation dispatcher service using the <see cref="Dispatcher"/> class.
    /// </summary>
    public class DispatcherService : IDispatcherService
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DispatcherService"/> class.
        /// </summary>
        /// <param name="dispatcher">The dispatcher to use.</param>
        public DispatcherService(Dispatcher dispatcher = null)
        {
            // Without an argument the dispatcher of the constructing thread is captured, so the
            // service must be built on the UI thread to dispatch there.
            Dispatcher = dispatcher ?? Dispatcher.CurrentDispatcher;
        }

        /// <summary>
        /// Gets the dispatcher encapsulated by this service.
        /// </summary>
        public Dispatcher Dispatcher { get; private set; }

        /// <summary>
        /// Determines whether the calling thread has access to this <see cref="DispatcherObject" />.
        /// </summary>
        /// <returns>true if the calling thread has access this object; otherwise, false.</returns>
        public bool CheckAccess()
        {
            return Dispatcher.CheckAccess();
        }

        /// <summary>
        /// Executes the specified action asynchronously.
        /// </summary>
        /// <param name="action">An action to execute.</param>
        public void BeginInvoke(Action action)
        {
            // Queues the action and returns immediately, even when called on the dispatcher
            // thread.
            Dispatcher.BeginInvoke(action);
        }

        /// <summary>
        /// Executes the specified action using the method most appropriate to the current dispatcher state.
        /// </summary>
        /// <param name="action">An action to execute.</param>
        public void Invoke(Action action)
        {
            // Runs inline when already on the dispatcher thread, avoiding a marshalling round
            // trip; from other threads the call blocks until the action completes.
            if (Dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                Dispatcher.Invoke(action);
            }
        }
    }
}
