/*
 * Four attached properties for a ComboBox. A change to any of them reruns OnChanged, which reads
 * all four and sets bindings whose Source is the DataContextSource object. The properties can
 * therefore be set in any order; the bindings appear once a source and the matching path are both
 * present.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace GALDALOR.Sesam.Commons.PresentationCore.Actipro
{
    /// <summary>
    /// Binds a ribbon combo box to its view model's data context: the items from ItemsSourcePath, the selected
    /// item (two way) from SelectedItemPath, each through ItemConverter when one is given.
    /// </summary>
    public static class ComboBoxBehavior
    {
        /// <summary>
        /// The object the paths are resolved against, used in place of the combo box's own
        /// DataContext.
        /// </summary>
        public static readonly DependencyProperty DataContextSourceProperty =
            DependencyProperty.RegisterAttached("DataContextSource", typeof(object), typeof(ComboBoxBehavior), new PropertyMetadata(null, OnChanged));

        /// <summary>
        /// Used only by the selected-item binding; the items binding is set without a converter.
        /// </summary>
        public static readonly DependencyProperty ItemConverterProperty =
            DependencyProperty.RegisterAttached("ItemConverter", typeof(IValueConverter), typeof(ComboBoxBehavior), new PropertyMetadata(null, OnChanged));

        public static readonly DependencyProperty ItemsSourcePathProperty =
            DependencyProperty.RegisterAttached("ItemsSourcePath", typeof(string), typeof(ComboBoxBehavior), new PropertyMetadata(null, OnChanged));

        public static readonly DependencyProperty SelectedItemPathProperty =
            DependencyProperty.RegisterAttached("SelectedItemPath", typeof(string), typeof(ComboBoxBehavior), new PropertyMetadata(null, OnChanged));

        public static object GetDataContextSource(DependencyObject obj) => obj.GetValue(DataContextSourceProperty);
        public static void SetDataContextSource(DependencyObject obj, object value) => obj.SetValue(DataContextSourceProperty, value);
        public static IValueConverter GetItemConverter(DependencyObject obj) => (IValueConverter)obj.GetValue(ItemConverterProperty);
        public static void SetItemConverter(DependencyObject obj, IValueConverter value) => obj.SetValue(ItemConverterProperty, value);
        public static string GetItemsSourcePath(DependencyObject obj) => (string)obj.GetValue(ItemsSourcePathProperty);
        public static void SetItemsSourcePath(DependencyObject obj, string value) => obj.SetValue(ItemsSourcePathProperty, value);
        public static string GetSelectedItemPath(DependencyObject obj) => (string)obj.GetValue(SelectedItemPathProperty);
        public static void SetSelectedItemPath(DependencyObject obj, string value) => obj.SetValue(SelectedItemPathProperty, value);

        private static void OnChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // On any element other than a ComboBox the values are stored but have no effect.
            if (d is not ComboBox comboBox)
            {
                return;
            }

            var source = GetDataContextSource(comboBox);
            var converter = GetItemConverter(comboBox);
            var itemsPath = GetItemsSourcePath(comboBox);
            var selectedPath = GetSelectedItemPath(comboBox);
            // A binding is set only when both the source and its path are present. Each later
            // change replaces it with a new binding, while clearing the source or the path leaves
            // the last binding in place.
            if (source != null && !string.IsNullOrEmpty(itemsPath))
            {
                comboBox.SetBinding(ItemsControl.ItemsSourceProperty, new Binding(itemsPath) { Source = source });
            }

            if (source != null && !string.IsNullOrEmpty(selectedPath))
            {
                // Two way, so a selection made by the user is written back through the converter
                // to the path on the source.
                comboBox.SetBinding(System.Windows.Controls.Primitives.Selector.SelectedItemProperty,
                    new Binding(selectedPath) { Source = source, Mode = BindingMode.TwoWay, Converter = converter });
            }
        }
    }
}
