/*
 * Mirrors an ObservableCollection of InputBinding onto a RibbonWindow's own InputBindings.
 * Additions are appended as a range, and removals are looked up and removed one by one. A Reset
 * clears the window's entire InputBindings collection, including bindings that never came through
 * Items. Replace and Move changes are not forwarded.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using ActiproSoftware.Windows.Controls.Ribbon;

namespace GALDALOR.Sesam.Commons.PresentationCore.Actipro
{
    public class InputBindings
    {
        private readonly RibbonWindow ribbonWindow;

        public InputBindings(RibbonWindow ribbonWindow)
        {
            this.ribbonWindow = ribbonWindow;
            Items = new ObservableCollection<System.Windows.Input.InputBinding>();
            Items.CollectionChanged += OnItemsCollectionChanged;
        }

        public ObservableCollection<System.Windows.Input.InputBinding> Items { get; private set; }

        private void OnItemsCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            // The constructor accepts any window reference, so a null window turns every change
            // into a no-op.
            if (ribbonWindow is null)
            {
                return;
            }
            switch(e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // AddRange takes a collection, so the cast sequence is materialized into an
                    // array first.
                    var addRange = e.NewItems!.Cast<System.Windows.Input.InputBinding>().ToArray();
                    ribbonWindow.InputBindings.AddRange(addRange);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    var removeRange = e.OldItems!.Cast<System.Windows.Input.InputBinding>();
                    foreach (var binding in removeRange)
                    {
                        // InputBinding does not override equality, so IndexOf finds the exact
                        // instance that was removed from Items.
                        var idx = ribbonWindow.InputBindings.IndexOf(binding);
                        ribbonWindow.InputBindings.RemoveAt(idx);
                    }
                    break;
                case NotifyCollectionChangedAction.Reset:
                    // ObservableCollection.Clear raises Reset without old items, so the whole
                    // window collection is cleared rather than just this wrapper's bindings.
                    ribbonWindow.InputBindings.Clear();
                    break;
            }
        }
    }
}
