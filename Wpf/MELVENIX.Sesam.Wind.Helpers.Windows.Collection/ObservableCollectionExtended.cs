/*
 * Collection that adds many items at once, raising one Reset notification instead of an Add event
 * per item.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace MELVENIX.Sesam.Wind.Helpers.Windows.Collection
{
    public class ObservableCollectionExtended<T> : System.Collections.ObjectModel.ObservableCollection<T>
    {
        public void AddRange(IEnumerable<T> items)
        {
            // Throws when called from inside a CollectionChanged handler while more than one
            // handler is attached.
            CheckReentrancy();                

            foreach (var item in items)
            {
                Items.Add(item);
            }

            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
