using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Threading;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Views
{
    /// <summary>
    ///     Defines an observable collection that notifies property changes, and
    ///     invokes change notifications on the dispatcher thread.
    /// </summary>
    public class ObservableCollectionEx<T> : ObservableCollection<T>
    {
        /// <summary>
        ///     Occurs when the collection changes.
        /// </summary>
        public override event NotifyCollectionChangedEventHandler CollectionChanged;

        /// <summary>
        ///     Called when [collection changed].
        /// </summary>
        /// <param name="e">The <see cref="NotifyCollectionChangedEventArgs" /> instance containing the event data.</param>
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // Reentrancy is blocked so handlers cannot modify the collection while it is raising
            // the event.
            using (BlockReentrancy())
            {
                NotifyCollectionChangedEventHandler eventHandler = CollectionChanged;
                if (eventHandler == null)
                {
                    return;
                }

                // Each handler is called on its own thread: handlers owned by a dispatcher object
                // on another thread are invoked synchronously through that dispatcher, and all
                // others run on the calling thread.
                foreach (NotifyCollectionChangedEventHandler invocation in eventHandler.GetInvocationList())
                {
                    var dispatcherObject = invocation.Target as DispatcherObject;
                    if (dispatcherObject != null && !dispatcherObject.CheckAccess())
                    {
                        dispatcherObject.Dispatcher.Invoke(DispatcherPriority.DataBind, invocation, this, e);
                    }
                    else
                    {
                        invocation(this, e);
                    }
                }
            }
        }
    }
}
