/*
 * Drop-down that lets the user tick several items and keeps a caller-supplied SelectedItems list
 * in step with the ticks. Each ItemsSource item is wrapped in a checkable entry whose text comes
 * from DisplayMemberPath; the wrappers feed the inner combo box. Selection flows both ways.
 * Changes to SelectedItems, or collection events raised by it, re-tick the wrappers, and clicks
 * write the ticks back into that list. Every path ends by rebuilding SelectedItemsText.
 */
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace GALDALOR.Sesam.Commons.Presentation.Controls
{
	/// <summary>
	/// MultiSelectComboBox.xaml 的交互逻辑
	/// </summary>
	public partial class MultiSelectComboBox : UserControl
	{		
		public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
			"ItemsSource",
			typeof(IEnumerable), typeof(MultiSelectComboBox),
			new FrameworkPropertyMetadata(default(IEnumerable), OnItemsSourceChanged));

		public static readonly DependencyProperty SelectedItemsTextProperty =
			DependencyProperty.Register("SelectedItemsText", typeof(string), typeof(MultiSelectComboBox));

		public static readonly DependencyProperty SelectedItemsProperty = DependencyProperty.Register(
			"SelectedItems", typeof(IList), typeof(MultiSelectComboBox),
			new UIPropertyMetadata(default(IList), OnSelectedItemsChanged));

		public static readonly DependencyProperty DefaultTextProperty = DependencyProperty.Register(
			"DefaultText",
			typeof(string), typeof(MultiSelectComboBox), new UIPropertyMetadata(null));

		public static readonly DependencyProperty DisplayMemberPathProperty = DependencyProperty.Register(
			"DisplayMemberPath",
			typeof(string), typeof(MultiSelectComboBox), new UIPropertyMetadata(null));

		/// <summary>
		/// Rebuilt in place rather than replaced, so the inner combo box keeps observing the same
		/// collection.
		/// </summary>
		private readonly ObservableCollection<ComboBoxCheckableItem> comboBoxCheckableItems;

		public MultiSelectComboBox()
		{
			this.InitializeComponent();
			comboBoxCheckableItems = new ObservableCollection<ComboBoxCheckableItem>();
		}

		/// <summary>
		/// Each access creates a new delegate, but removal still works because delegates with the
		/// same target and method compare equal.
		/// </summary>
		public NotifyCollectionChangedEventHandler SelectionChangedEventHandler =>
			new NotifyCollectionChangedEventHandler(SelectedItemsOnCollectionChanged);

		public IEnumerable ItemsSource
		{
			get => (IEnumerable) GetValue(ItemsSourceProperty);
			set => SetValue(ItemsSourceProperty, value);
		}

		public IList SelectedItems
		{
			get => (IList) GetValue(SelectedItemsProperty);
			set => SetValue(SelectedItemsProperty, value);
		}

		public string SelectedItemsText
		{
			get => (string) GetValue(SelectedItemsTextProperty);
			set => SetValue(SelectedItemsTextProperty, value);
		}

		public string DefaultText
		{
			get => (string) GetValue(DefaultTextProperty);
			set => SetValue(DefaultTextProperty, value);
		}

		public string DisplayMemberPath
		{
			get => (string) GetValue(DisplayMemberPathProperty);
			set => SetValue(DisplayMemberPathProperty, value);
		}

		private static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var multiSelectComboBox = (MultiSelectComboBox) d;
			multiSelectComboBox.UpdateItemSource();
		}

		private static void OnSelectedItemsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var multiSelectComboBox = (MultiSelectComboBox) d;
			if (e.OldValue is INotifyCollectionChanged oldValue)
				oldValue.CollectionChanged -= multiSelectComboBox.SelectionChangedEventHandler;

			if (e.NewValue is INotifyCollectionChanged newValue)
			{
				// Removing before adding stops the handler from being attached twice when the same
				// collection is assigned again.
				newValue.CollectionChanged -= multiSelectComboBox.SelectionChangedEventHandler;
				newValue.CollectionChanged += multiSelectComboBox.SelectionChangedEventHandler;
			}

			multiSelectComboBox.SelectItems();
			multiSelectComboBox.SetSelectedItemText();
		}

		private void SelectedItemsOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
		{
			SelectItems();
			SetSelectedItemText();
		}
		
		/// <summary>
		/// With no selection every tick is cleared; otherwise each wrapper is ticked when Equals
		/// matches any selected item, and duplicates in the list are harmless.
		/// </summary>
		private void SelectItems()
		{
			if (SelectedItems == null || SelectedItems.Count == 0)
			{
				foreach (var checkableItem in comboBoxCheckableItems.Where(c => c.IsSelected))
					checkableItem.IsSelected = false;
				return;
			}

			foreach (var checkableItem in comboBoxCheckableItems)
			{
				checkableItem.IsSelected = false;
				foreach (var selectedItem in SelectedItems)
				{
					if (!Equals(checkableItem.Item, selectedItem)) continue;
					checkableItem.IsSelected = true;
				}
			}
		}

		private void UpdateItemSource()
		{
			comboBoxCheckableItems.Clear();
			if (ItemsSource == null) return;

			foreach (var item in ItemsSource)
			{
				// Without DisplayMemberPath the item itself becomes the text; otherwise the named
				// property is read by reflection from each item's runtime type.
				var content = string.IsNullOrWhiteSpace(DisplayMemberPath)
					? item
					: item.GetType().GetProperty(DisplayMemberPath).GetValue(item);
				comboBoxCheckableItems.Add(new ComboBoxCheckableItem(item, content?.ToString()));
			}

			CbxMultipleSelection.ItemsSource = comboBoxCheckableItems;
			// Existing selections are reapplied to the new wrappers, since the rebuild creates
			// them unticked.
			SelectItems();
			SetSelectedItemText();
		}

		/// <summary>
		/// Does nothing when SelectedItems is null, so ticks then stay local. Wrappers to add are
		/// those ticked but not yet in the list. Adding and removing may raise CollectionChanged,
		/// which calls SelectItems and rebuilds the text again.
		/// </summary>
		private void SetSelectedItem()
		{
			var selectedItems = SelectedItems;
			if (selectedItems == null)
				return;
			// Unticked wrappers are captured before the list is modified, so every unticked item
			// is removed from the list.
			var noSelectedComboBoxItems = comboBoxCheckableItems.Where(item => !item.IsSelected).ToArray();
			var checkedItems = comboBoxCheckableItems
				.Where(item => item.IsSelected && !selectedItems.Contains(item.Item))
				.ToArray();
			foreach (var checkItem in checkedItems)
				selectedItems.Add(checkItem.Item);

			foreach (var noCheckedItems in noSelectedComboBoxItems)
				selectedItems.Remove(noCheckedItems.Item);
		}

		private void SetSelectedItemText()
		{
			var itemContentBuilder = new StringBuilder();
			foreach (var item in comboBoxCheckableItems)
			{
				if (!item.IsSelected) continue;
				itemContentBuilder.Append(item.Content).Append(',');
			}

			// Ticked A and C give "A,C". An empty result falls back to DefaultText when that has
			// content.
			SelectedItemsText = itemContentBuilder.ToString().TrimEnd(',');
			if (string.IsNullOrWhiteSpace(SelectedItemsText) && !string.IsNullOrWhiteSpace(DefaultText))
			{
				SelectedItemsText = DefaultText;
			}
		}

		/// <summary>
		/// Syncs the list after a box is clicked; the text is rebuilt even when SelectedItems is
		/// null.
		/// </summary>
		private void IsSelected_OnClick(object sender, RoutedEventArgs e)
		{
			SetSelectedItem();
			SetSelectedItemText();
		}
	}
}
