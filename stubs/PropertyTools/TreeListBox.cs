// Stand-in for PropertyTools.Wpf's TreeListBox (see PropertyTools.csproj), written from its callers: a list box
// showing a hierarchy flat, each item indented by its level; an item's children follow it while it is expanded.
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace PropertyTools.Wpf
{
    public class TreeListBoxItem : ListBoxItem
    {
        public int Level { get; set; }
    }

    public class TreeListBox : ListBox
    {
        public static readonly DependencyProperty HierarchySourceProperty =
            DependencyProperty.Register(nameof(HierarchySource), typeof(IEnumerable), typeof(TreeListBox), new PropertyMetadata(null, (d, e) => ((TreeListBox)d).Refresh()));

        public TreeListBox() => SelectionMode = SelectionMode.Extended;

        public IEnumerable HierarchySource { get => (IEnumerable)GetValue(HierarchySourceProperty); set => SetValue(HierarchySourceProperty, value); }
        public string ChildrenPath { get; set; } = "Children";
        public string IsExpandedPath { get; set; } = "IsExpanded";
        public double Indentation { get; set; } = 16;

        private readonly Dictionary<object, int> levels = new();

        /// <summary>Rebuilds the flat list from the hierarchy.</summary>
        public void Refresh()
        {
            levels.Clear();
            var items = new List<object>();
            Add(HierarchySource, 0, items);
            ItemsSource = items;
        }

        private void Add(IEnumerable nodes, int level, List<object> items)
        {
            if (nodes == null) return;
            if (nodes is INotifyCollectionChanged n)
            {
                n.CollectionChanged -= OnChildrenChanged;
                n.CollectionChanged += OnChildrenChanged;
            }
            foreach (var node in nodes)
            {
                items.Add(node);
                levels[node] = level;
                if (node is INotifyPropertyChanged p)
                {
                    p.PropertyChanged -= OnNodeChanged;
                    p.PropertyChanged += OnNodeChanged;
                }
                if (Get(node, IsExpandedPath) is true) Add(Get(node, ChildrenPath) as IEnumerable, level + 1, items);
            }
        }

        private void OnChildrenChanged(object sender, NotifyCollectionChangedEventArgs e) => Dispatcher.BeginInvoke(Refresh);

        private void OnNodeChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == IsExpandedPath) Dispatcher.BeginInvoke(Refresh);
        }

        private static object Get(object node, string path) => TypeDescriptor.GetProperties(node)[path]?.GetValue(node);

        protected override DependencyObject GetContainerForItemOverride() => new TreeListBoxItem();

        protected override bool IsItemItsOwnContainerOverride(object item) => item is TreeListBoxItem;

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            if (element is TreeListBoxItem container)
            {
                container.Level = levels.TryGetValue(item, out var level) ? level : 0;
                container.Padding = new Thickness(container.Level * Indentation, 0, 0, 0);
                container.SetBinding(IsSelectedProperty, new Binding("IsSelected") { Mode = BindingMode.TwoWay, FallbackValue = false });
            }
        }
    }
}
