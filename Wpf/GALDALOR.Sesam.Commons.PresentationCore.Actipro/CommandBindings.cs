/*
 * Mirrors an observable list of WPF command bindings onto a RibbonWindow's CommandBindings
 * collection, so callers edit Items and the window's bindings follow. Added bindings are copied in
 * one AddRange call, removed ones are found by IndexOf and removed one at a time, and a Reset
 * clears every binding on the window, including any not added through Items.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;
using ActiproSoftware.Windows.Controls.Ribbon;

namespace GALDALOR.Sesam.Commons.PresentationCore.Actipro
{
    public class CommandBindings
    {
        private readonly RibbonWindow ribbonWindow;

        public CommandBindings(RibbonWindow ribbonWindow)
        {
            this.ribbonWindow = ribbonWindow;
            Items = new ObservableCollection<CommandBinding>();
            // Subscribed in the constructor, so every change made after construction reaches the
            // window.
            Items.CollectionChanged += OnItemsCollectionChanged;
        }

        public ObservableCollection<CommandBinding> Items { get; private set; }

        private void OnItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Without a window, changes stay in Items only and are not replayed later.
            if (ribbonWindow == null)
            {
                return;
            }
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    var commandBindings = e.NewItems.Cast<CommandBinding>();
                    ribbonWindow.CommandBindings.AddRange(commandBindings.ToArray());
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (CommandBinding oldItem in e.OldItems.Cast<CommandBinding>())
                    {
                        int index = ribbonWindow.CommandBindings.IndexOf(oldItem);
                        ribbonWindow.CommandBindings.RemoveAt(index);
                    }
                    break;
                case NotifyCollectionChangedAction.Reset:
                    ribbonWindow.CommandBindings.Clear();
                    break;
            }
        }
    }
}
