/*
 * Replaces an observable collection's whole content in one step, raising a single Reset instead of
 * one notification per item.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace GALDALOR.Commons.ModelCore
{
    /// <summary>
    /// An observable collection whose whole content can be replaced with one Reset notification.
    /// </summary>
    public class ObservableList<T> : ObservableCollection<T>
    {
        public void ReplaceRange(IEnumerable<T> items)
        {
            // Throws when a CollectionChanged handler tries to change the collection during
            // notification.
            CheckReentrancy();
            // Items is the inner list, so these changes raise nothing by themselves.
            Items.Clear();
            foreach (var item in items)
            {
                Items.Add(item);
            }
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
            // "Item[]" tells bindings that the indexer values changed.
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
