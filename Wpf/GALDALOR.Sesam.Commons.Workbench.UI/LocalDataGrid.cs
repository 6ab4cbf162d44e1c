/*
 * Specializes the custom grid with bindable dialog, message box, localization and undo services, a
 * guarded paste, and two commands that open MultipleEditViewModel in a dialog. Multiple Edit acts
 * on rows whose IsSelected property is true. Edit by Group takes the single row selected in the
 * grid, reads its Group property and edits every row sharing that value. Both commands offer only
 * writable, multi-editable columns other than IsSelected, and do nothing without a DialogService.
 * Paste asks for confirmation above 100 items and, when an undo service is set, runs inside one
 * undo transaction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using GALDALOR.Commons.ModelCore;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;
using GALDALOR.Sesam.Commons.PresentationCore;
using PropertyTools.Wpf;

namespace GALDALOR.Sesam.Commons.Workbench.UI;

public partial class LocalDataGrid : CustomDataGrid, ILocalizable
{
    /// <summary>
    /// Each service defaults to null; the dialogs, the paste prompt and the undo transaction are
    /// skipped while their service is unset.
    /// </summary>
    public static readonly DependencyProperty DialogServiceProperty = DependencyProperty.Register(
        nameof(DialogService), typeof(IDialogService), typeof(LocalDataGrid), new PropertyMetadata(default(IDialogService)));
    public static readonly DependencyProperty MessageBoxServiceProperty = DependencyProperty.Register(
        nameof(MessageBoxService), typeof(IMessageBoxService), typeof(LocalDataGrid), new PropertyMetadata(default(IMessageBoxService)));
    public static readonly DependencyProperty LocalizationServiceProperty = DependencyProperty.Register(
        nameof(LocalizationService), typeof(ILocalizationService), typeof(LocalDataGrid), new PropertyMetadata(default(ILocalizationService)));

    public static readonly DependencyProperty UndoRedoServiceProperty =
                DependencyProperty.Register(nameof(UndoRedoService), typeof(IUndoRedoService), typeof(LocalDataGrid),
                new PropertyMetadata(default(IUndoRedoService)));

    public static readonly ICommand MultipleEditCommand = new RoutedCommand("MultipleEdit", typeof(LocalDataGrid));
    public static readonly ICommand EditByGroupCommand = new RoutedCommand("EditByGroup", typeof(LocalDataGrid));

    private const string IsSelectedPropertyName = "IsSelected";
    private const string GroupPropertyName = "Group";

    /// <summary>
    /// Keys passed to GetLocalizedString for the paste warning text and title and for the Copy with
    /// Headers caption.
    /// </summary>
    private enum LocalizationKeys
    {
        MaximumPastedData,
        MaximumPastedDataTitle,
        CopyWithHeaders
    }

    public LocalDataGrid()
    {
        CommandBindings.Add(
            new CommandBinding(
                MultipleEditCommand,
                (_, _) => MultipleEdit(),
                (_, e) => e.CanExecute = CanMultipleEdit()));
        CommandBindings.Add(
            new CommandBinding(
                EditByGroupCommand,
                (_, _) => EditByGroup(),
                (_, e) => e.CanExecute = CanEditByGroup()));
        MultiChangeInChangedColumnOnly = true;
        // Enter does not move the current cell, so the inherited MoveNext does nothing unless this
        // is enabled again.
        IsMoveAfterEnterEnabled = false;
        CustomSort = new NaturalSortDescriptionComparer();
    }

    public IDialogService DialogService
    {
        get => (IDialogService)GetValue(DialogServiceProperty);
        set => SetValue(DialogServiceProperty, value);
    }

    public IMessageBoxService MessageBoxService
    {
        get => (IMessageBoxService)GetValue(MessageBoxServiceProperty);
        set => SetValue(MessageBoxServiceProperty, value);
    }

    public ILocalizationService LocalizationService
    {
        get => (ILocalizationService)GetValue(LocalizationServiceProperty);
        set => SetValue(LocalizationServiceProperty, value);
    }

    public IUndoRedoService UndoRedoService
    {
        get => (IUndoRedoService)GetValue(UndoRedoServiceProperty);
        set => SetValue(UndoRedoServiceProperty, value);
    }

    protected override string CopyWithHeadersMenuText => this.GetLocalizedString(LocalizationKeys.CopyWithHeaders);

    /// <summary>
    /// Column insertion and deletion also require the general insert and delete permissions.
    /// </summary>
    protected override bool CanInsertColumns => CanInsert && base.CanInsertColumns;

    protected override bool CanDeleteColumns => CanDelete && base.CanDeleteColumns;

    protected override void PasteOverride()
    {
        const int maxRecommended = 100;

        var pasteData = GetClipboardData();
        // Missing clipboard data counts as zero items; for example 150 items exceeds the limit of
        // 100 and prompts, while exactly 100 does not.
        int numPasteDataItems = (pasteData?.Length) ?? 0;

        // Without a MessageBoxService the paste goes ahead with no prompt, however large it is.
        if (numPasteDataItems > maxRecommended && MessageBoxService != null)
        {
            var askResult = MessageBoxService.Show(
                this.GetLocalizedString(LocalizationKeys.MaximumPastedData),
                this.GetLocalizedString(LocalizationKeys.MaximumPastedDataTitle),
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Warning);

            if (askResult == DialogResult.No) return;
        }

        // Wrap with undo transaction if undo redo service is defined
        if (UndoRedoService != null)
        {
            using (var transaction = new UndoTransactionScope(UndoRedoService))
            {
                using (new WaitCursorScope())
                {
                    base.PasteOverride();
                }

                // Reached only when the paste returns without throwing, after the wait cursor
                // scope has already been disposed.
                transaction.Complete();
            }
        }
        else
        {
            using (new WaitCursorScope())
            {
                base.PasteOverride();
            }
        }
    }

    private bool CanMultipleEdit()
    {
        // Enabled when at least one item has IsSelected true, independent of the grid's own cell
        // selection.
        return GetSelectedItems().Any();
    }


    private void MultipleEdit()
    {
        if (DialogService == null) return;

        // Cast requires every column definition to be a LocalColumnDefinition and throws
        // otherwise.
        var columnDefinitions =
            ColumnDefinitions.Cast<LocalColumnDefinition>()
            .Where(x => !x.IsReadOnly)
            .Where(x => x.PropertyName != IsSelectedPropertyName) // Disabled due to strange behavior
            .Where(x => x.IsMultiEditable)
            .ToList();

        if (columnDefinitions.Count == 0)
        {
            return;
        }

        // The item type must have a public parameterless constructor, since Activator creates the
        // dummy instance from it.
        Type itemType = TypeHelper.GetItemType(ItemsSource);
        DialogService.ShowDialog<MultipleEditViewModel>(vm =>
        {
            vm.ItemType = itemType;
            vm.InstancesToEdit = new CollectionList<object>(GetSelectedItems().ToList());
            vm.DummyInstance = Activator.CreateInstance(itemType);
            vm.Columns = new ObservableCollection<LocalColumnDefinition>(columnDefinitions);
            vm.SelectedColumn = vm.Columns.First();
            vm.MultipleEditType = MultipleEditType.EditBySelected;
        }, true);
    }

    private bool CanEditByGroup()
    {
        // Unlike Multiple Edit, this uses the grid's SelectedItems and requires exactly one
        // selected row.
        return SelectedItems.OfType<object>().ToList().Count == 1;
    }

    /// <summary>
    /// Opens the MultipleEdit dialog with the selected group.
    /// </summary>
    private void EditByGroup()
    {
        if (DialogService == null) return;
        var columnDefinitions =
            ColumnDefinitions.Cast<LocalColumnDefinition>()
            .Where(x => !x.IsReadOnly)
            .Where(x => x.PropertyName != IsSelectedPropertyName) //Disabled due to strange behavior
            .Where(x => x.IsMultiEditable)
            .ToList();

        if (columnDefinitions.Count == 0)
        {
            return;
        }
        var rows = SelectedItems.OfType<object>().ToList();
        // Reads Group from the selected row by reflection; a missing property or a null value ends
        // the command without a dialog.
        var pi = rows.First().GetType().GetProperty(GroupPropertyName);
        var groupValue = pi?.GetValue(rows.First(), null);
        if (groupValue == null) return;
        Type itemType = TypeHelper.GetItemType(ItemsSource);
        DialogService.ShowDialog<MultipleEditViewModel>(vm =>
        {
            vm.ItemType = itemType;
            vm.InstancesToEdit = new CollectionList<object>(GetGroupedItems().ToList());
            vm.DummyInstance = Activator.CreateInstance(itemType);
            vm.Columns = new ObservableCollection<LocalColumnDefinition>(columnDefinitions);
            vm.SelectedColumn = vm.Columns.First();
            vm.MultipleEditType = MultipleEditType.EditByGroup;
            vm.Initialize(MultipleEditType.EditByGroup, groupValue.ToString() ?? string.Empty);
        }, true);
    }

    protected override IDataGridOperator CreateOperator()
    {
        // A null ItemsSource yields no operator; a list whose items are themselves lists gets
        // LocalListListOperator, and anything else gets the base operator.
        IList itemsSource = this.ItemsSource;
        if (itemsSource == null)
        {
            return null;
        }
        if (!TypeHelper.IsIListIList(itemsSource))
        {
            return base.CreateOperator();
        }
        return new LocalListListOperator(this);
    }

    private IEnumerable<object> GetSelectedItems()
    {
        var itemsSource = (ItemsSource ?? Array.Empty<object>()).OfType<object>().ToList();
        if (!itemsSource.Any()) return Array.Empty<object>(); //No items in the list..
        try
        {
            // The IsSelected property is looked up on the first item's type and reused for every
            // item; an item type without it yields an empty result.
            var pi = itemsSource.First().GetType().GetProperty(IsSelectedPropertyName);
            if (pi == null)//There is no check field!
            {
                return Array.Empty<object>();
            }
            // The filter is lazy and runs again each time the result is enumerated, for example by
            // Any in CanMultipleEdit.
            return itemsSource.Where(x =>
            {
                object isSelected = pi.GetValue(x, null);
                // A row counts as selected when the value is a boxed true or its text parses as
                // Boolean true, for example the string "True"; null or "yes" do not count.
                return isSelected is true || bool.TryParse(isSelected?.ToString(), out bool is_sel) && is_sel;
            });
        }
        catch (Exception)
        {
            return Array.Empty<object>(); //The item is not a RowModell...
        }
    }

    private IEnumerable<object> GetGroupedItems()
    {
        // Requires at least one selected row; EditByGroup calls this only after its own checks
        // have passed.
        var rows = SelectedItems.OfType<object>().ToList();
        var pi = rows.First().GetType().GetProperty(GroupPropertyName);
        object? groupValue = pi?.GetValue(rows.First(), null);

        var Allrows = ItemsSource.OfType<object>().ToList();
        // Keeps every ItemsSource row whose Group equals the selected row's value, including
        // unselected rows; rows with a null Group are excluded. For example, selecting one row in
        // group "A" edits all rows of group "A".
        return Allrows.Where(item => pi?.GetValue(item, null)?.Equals(groupValue) ?? false);
    }
}
