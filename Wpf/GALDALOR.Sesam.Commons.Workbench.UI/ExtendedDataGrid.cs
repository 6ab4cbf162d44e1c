/*
 * Extends the WPF DataGrid to edit a bound list of objects cell by cell. CreateInstance fills
 * Columns and columnDefinitions in step, so most handlers find a column's definition by its index
 * in Columns and then read or write item properties by reflection, using the definition's property
 * name and type. Keyboard and mouse handlers drive clipboard copy, cut and paste, clearing, mass
 * edit over a multi-cell selection, boolean toggling, row insert and delete, sorting, and row or
 * column header drag selection. Selection changes are debounced into a highlight message sent
 * through the event aggregator, and batch selection holds that message back until the batch ends.
 * Focus mode moves the grid into a host panel of the main window and back, restoring saved layout
 * values.
 */
using GALDALOR.Commons.ModelCore;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;
using GALDALOR.Sesam.Commons.Workbench.UI.Progress;
using Microsoft.Xaml.Behaviors;
using PropertyTools.Wpf;
using DataGrid = System.Windows.Controls.DataGrid;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace GALDALOR.Sesam.Commons.Workbench.UI
{
    /// <summary>
    /// Every constructor chain ends in the private core constructor, so cell-unit extended
    /// selection and all input handlers are set up for every instance, including test instances.
    /// </summary>
    public class ExtendedDataGrid: DataGrid
    {
        /// <summary>
        /// Registered without metadata, so the stored value stays null until something sets it; the
        /// getter turns that null into a tab.
        /// </summary>
        public static readonly DependencyProperty ClipboardSeparatorProperty =
            DependencyProperty.Register(nameof(ClipboardSeparator), typeof(string), typeof(ExtendedDataGrid));

        public string ClipboardSeparator
        {
            // Only null is replaced by a tab; an explicitly set empty string is kept, and copied
            // cells are then joined with nothing between them.
            get => (string)GetValue(ClipboardSeparatorProperty) ?? "\t";
            set => SetValue(ClipboardSeparatorProperty, value);
        }

        /// <summary>
        /// Paste works only when rows may be added and ItemsSource is an IList; otherwise, or when
        /// the clipboard yields no data, it does nothing. Clipboard rows first overwrite the items
        /// from the paste row downward, and the rows left over become new items. Example: a source
        /// of 5 items, a paste row of 3 and 4 clipboard rows give 2 available rows, so items 3 and
        /// 4 are overwritten and 2 new items are added from index 5.
        /// </summary>
        private void OnClipboardPaste()
        {
            if (!CanUserAddRows || ItemsSource is not IList itemsSource)
                return;

            object[,]? clipboardData = DataGridClipboardHelper.GetClipboardData();
            if (clipboardData == null)
                return;

            (int insertionIndex, int columnOffset) = GetPastePosition();
            // The paste row can be Items.Count, which counts the new-item placeholder, so it is
            // clamped to the source count before it is used as a source index.
            insertionIndex = Math.Min(insertionIndex, itemsSource.Count);

            ClipboardPasteContext context = new(itemsSource, insertionIndex, columnOffset);
            List<object[]> dataRows = DataGridClipboardHelper.GetOrganisedData(clipboardData);

            // Max with zero keeps the count from going negative if the insertion index were ever
            // past the end, so no row is overwritten then.
            int availableRows = Math.Max(0, context.ItemsSource.Count - context.InsertionIndex);
            int rowsToOverride = Math.Min(dataRows.Count, availableRows);

            for (int i = 0; i < rowsToOverride; i++)
            {
                int destinationIndex = context.InsertionIndex + i;
                object destinationItem = context.ItemsSource[destinationIndex];
                object[] row = dataRows[i];

                // A null item in the source still uses up its clipboard row; nothing is written
                // and no item is created for it.
                if (destinationItem != null)
                    OverrideExistingItemFromClipboard(destinationItem, row, context.ColumnOffset);
            }

            InsertNewRowsFromClipboard(dataRows, rowsToOverride, context);
        }

        /// <summary>
        /// Rows beyond the existing items become new objects of itemsType, built with its
        /// parameterless constructor and filled like existing items. itemsType is set only by
        /// CreateInstance, so a grid built another way drops these rows.
        /// </summary>
        private void InsertNewRowsFromClipboard(List<object[]> dataRows, int rowsToOverride, ClipboardPasteContext context)
        {
            int newRowsCount = dataRows.Count - rowsToOverride;
            if (newRowsCount <= 0)
                return;

            if (itemsType == null)
                return;

            List<object> newItems = new();

            for (int i = rowsToOverride; i < dataRows.Count; i++)
            {
                object? newItem = Activator.CreateInstance(itemsType);
                if (newItem == null)
                    continue;

                object[] row = dataRows[i];
                OverrideExistingItemFromClipboard(newItem, row, context.ColumnOffset);
                newItems.Add(newItem);
            }

            // A bulk collection receives every new item in one call at the first index after the
            // overwritten rows; any other list gets them one at a time at consecutive indices.
            if (context.ItemsSource is IBulkCollection bulkCollection)
            {
                bulkCollection.AddOrReplaceRange(newItems, context.InsertionIndex + rowsToOverride);
            }
            else
            {
                for (int i = 0; i < newItems.Count; i++)
                {
                    int insertAt = context.InsertionIndex + rowsToOverride + i;
                    // Once the target index reaches the end of the list, Add is used, because
                    // Insert at an index equal to Count is the same as appending and Add states
                    // that plainly.
                    if (insertAt >= context.ItemsSource.Count)
                        context.ItemsSource.Add(newItems[i]);
                    else
                        context.ItemsSource.Insert(insertAt, newItems[i]);
                }
            }
        }

        /// <summary>
        /// Picks the paste anchor in order of priority: the selected cells, then the current cell,
        /// then the end of the list at column 0.
        /// </summary>
        private (int rowIndex, int columnIndex) GetPastePosition()
        {
            if (SelectedCells.Count > 0)
            {
                return GetPastePositionFromSelectedCells();
            }

            if (CurrentCell.IsValid)
            {
                return GetPastePositionFromCurrentCell();
            }

            // Items.Count includes the new-item placeholder when one is shown; the caller clamps
            // it to the source length.
            return (Items.Count, 0);
        }

        private (int rowIndex, int columnIndex) GetPastePositionFromSelectedCells()
        {
            // Items that are not in the source list, such as the placeholder or removed items, are
            // ignored. If none remain, the paste point is the end of the list.
            int minRowIndex = SelectedCells
                .Select(cell => cell.Item)
                .Distinct()
                .Select(item => ItemsSource is IList source ? source.IndexOf(item) : Items.IndexOf(item))
                .Where(index => index >= 0)
                .DefaultIfEmpty(Items.Count)
                .Min();

            // The leftmost column is chosen by DisplayIndex but returned as its position in
            // Columns, because that position is what indexes columnDefinitions when the paste
            // writes properties.
            int minColumnIndex = 0;
            List<DataGridCellInfo> selectedCells = SelectedCells.ToList();
            if (selectedCells.Count > 0)
            {
                DataGridColumn leftmostColumn = selectedCells
                    .Select(cell => cell.Column)
                    .OrderBy(col => col.DisplayIndex)
                    .First();
                minColumnIndex = Columns.IndexOf(leftmostColumn);
            }

            return (minRowIndex, minColumnIndex);
        }

        /// <summary>
        /// Row and column both fall back to 0 when the current item or column cannot be found in
        /// the grid.
        /// </summary>
        private (int rowIndex, int columnIndex) GetPastePositionFromCurrentCell()
        {
            int rowIndex = 0;
            int columnIndex = 0;

            object item = CurrentCell.Item;
            if (item != null)
            {
                int idx = Items.IndexOf(item);
                if (idx >= 0)
                {
                    rowIndex = idx;
                }
            }

            if (CurrentCell.Column != null)
            {
                columnIndex = Columns.IndexOf(CurrentCell.Column);
            }

            return (rowIndex, columnIndex);
        }

        /// <summary>
        /// Clipboard cell i goes to columnDefinitions[i + columnOffset]. Cells past the last
        /// definition are dropped, and a property that is missing on the item or read-only is
        /// skipped. Example: with offset 2, three cells and four definitions, cells 0 and 1 fill
        /// definitions 2 and 3 and cell 2 is dropped.
        /// </summary>
        private void OverrideExistingItemFromClipboard(object existingItem, object[] clipboardRow, int columnOffset)
        {
            Type itemType = existingItem.GetType();

            for (int i = 0; i < clipboardRow.Length; i++)
            {
                int columnIndex = i + columnOffset;
                if (columnIndex >= columnDefinitions.Count)
                    break;

                LocalColumnDefinition columnDef = columnDefinitions[columnIndex];
                PropertyInfo? property = itemType.GetProperty(columnDef.PropertyName);

                if (property != null && property.CanWrite)
                {
                    SetPropertyFromClipboardValue(existingItem, property, clipboardRow[i], columnDef.PropertyType);
                }
            }
        }

        /// <summary>
        /// A non-blank value is converted to the column's declared type; if conversion fails, the
        /// property keeps its old value. A blank or whitespace cell resets the property by type:
        /// null for Nullable&lt;T&gt;, the default for other value types, an empty string for
        /// string and null for other reference types. Any exception from the setter is swallowed,
        /// so one bad cell never stops a paste.
        /// </summary>
        internal static void SetPropertyFromClipboardValue(object item, PropertyInfo property,
            object? clipboardValue, Type propertyType)
        {
            try
            {
                string? valueStr = clipboardValue?.ToString();

                if (!string.IsNullOrWhiteSpace(valueStr))
                {
                    // The original clipboard object is passed to the converter, not its string
                    // form; the string is used only for the blank test.
                    if (ConversionHelper.TryConvert(clipboardValue, propertyType, out object? convertedValue))
                        property.SetValue(item, convertedValue);
                    // Returning here even when conversion fails keeps an unparsable cell from
                    // being treated as blank and wiping the existing value.
                    return;
                }

                // Clipboard cell is empty / whitespace
                if (Nullable.GetUnderlyingType(propertyType) != null)
                {
                    // Nullable<T> → set to null
                    property.SetValue(item, null);
                }
                else if (propertyType.IsValueType)
                {
                    // Non-nullable value type → reset to default
                    property.SetValue(item, Activator.CreateInstance(propertyType));
                }
                else
                {
                    // Reference type (string, etc.)
                    property.SetValue(item, propertyType == typeof(string) ? string.Empty : null);
                }
            }
            catch (Exception)
            {
                // Skip properties that can't be set
            }
        }

        /// <summary>
        /// Nothing is copied without a selection. The rows are encoded cell by cell and joined with
        /// ClipboardSeparator, and the text is put on the clipboard through the helper as a
        /// DataObject.
        /// </summary>
        private void CopyDataGridToClipboard(bool includeHeaders = false)
        {
            if (SelectedCells.Count == 0)
                return;

            List<List<string>> selectedData = PrepareSelectedCellsData(includeHeaders);
            string clipboardText = ConvertToCsv(selectedData, ClipboardSeparator, encode: true);
            DataObject dataObject = new DataObject();
            dataObject.SetText(clipboardText);
            DataGridClipboardHelper.SetClipboardData(dataObject);
        }

        /// <summary>
        /// Selected cells are grouped by item, and groups are ordered by the item's position in
        /// Items. Each row lists only its own selected cells, ordered by DisplayIndex, so a ragged
        /// selection gives rows of different lengths. The optional header row lists every distinct
        /// column found anywhere in the selection, also in display order.
        /// </summary>
        private List<List<string>> PrepareSelectedCellsData(bool includeHeaders = false)
        {
            IOrderedEnumerable<IGrouping<object, DataGridCellInfo>> rowGroups = SelectedCells
                .GroupBy(cell => cell.Item)
                .OrderBy(group => Items.IndexOf(group.Key));

            List<List<string>> result = [];

            // Add header row if requested
            if (includeHeaders && SelectedCells.Count > 0)
            {
                List<string> headerRow = [];

                // Get all unique columns from selected cells, ordered by their display order
                var columns = SelectedCells
                    .Select(cell => cell.Column)
                    .Distinct()
                    .OrderBy(col => col.DisplayIndex);

                foreach (DataGridColumn column in columns)
                {
                    string headerText = column.Header?.ToString() ?? string.Empty;
                    headerRow.Add(headerText);
                }

                result.Add(headerRow);
            }

            // Groups use the item as their key, so two selected cells of the same row always end
            // up in one output line.
            foreach (IGrouping<object, DataGridCellInfo> rowGroup in rowGroups)
            {
                object rowItem = rowGroup.Key;
                List<string> rowValues = [];

                foreach (DataGridCellInfo cell in rowGroup.OrderBy(cell => cell.Column.DisplayIndex))
                {
                    DataGridColumn column = cell.Column;
                    GetConvertedPropertyValue(column, rowItem, rowValues);
                }

                result.Add(rowValues);
            }

            return result;
        }

        /// <summary>
        /// Adds exactly one string for each cell, even on failure, so the values of a row keep
        /// their relative order. A column with no definition, or an item without the named
        /// property, gives an empty string.
        /// </summary>
        private void GetConvertedPropertyValue(DataGridColumn column, object item, List<string> rowValues)
        {
            LocalColumnDefinition? columnDef = TryGetColumnDefinition(column);
            if (columnDef == null)
            {
                rowValues.Add(string.Empty);
                return;
            }

            // The property is looked up on the item's runtime type, so items of derived types
            // still resolve the same property name.
            PropertyInfo? property = item.GetType().GetProperty(columnDef.PropertyName);
            if (property == null)
            {
                rowValues.Add(string.Empty);
                return;
            }

            object? value = property.GetValue(item);

            // Skip nullable types with no value set
            if (value == null &&
                (columnDef.PropertyType == typeof(bool?) ||
                  Nullable.GetUnderlyingType(columnDef.PropertyType)?.IsEnum == true))
            {
                rowValues.Add(string.Empty);
                return;
            }

            // Null values of other types reach the converter here, which may render them as text.
            string convertedValue = ConvertValueToString(value, columnDef);
            rowValues.Add(convertedValue);
        }

        /// <summary>
        /// A column converter, if present, wins and is called with the grid's culture setting;
        /// DependencyProperty.UnsetValue from it becomes an empty string. Without a converter, null
        /// gives empty, a value that converts to the declared type is printed from the converted
        /// result, and anything else falls back to its own ToString.
        /// </summary>
        private string ConvertValueToString(object? value, LocalColumnDefinition columnDef)
        {
            IValueConverter? converter = columnDef.Converter;
            if (converter != null)
            {
                object? convertedValue = converter.Convert(value, typeof(string), null, cultureSettings);

                return convertedValue == DependencyProperty.UnsetValue
                    ? string.Empty
                    : convertedValue?.ToString() ?? string.Empty;
            }

            // Fallback to default formatting
            if (value == null)
                return string.Empty;

            if (ConversionHelper.TryConvert(value, columnDef.PropertyType, out object? invariantValue))
                return invariantValue?.ToString() ?? string.Empty;

            return value.ToString() ?? string.Empty;
        }

        /// <summary>
        /// Rows are separated by AppendLine and cells by the separator, with no trailing newline. A
        /// null cell writes nothing but its separator is still added, so columns keep their place.
        /// Example: rows ["a","b"] and ["c"] with a tab give "a\tb", a newline, then "c". Each
        /// non-null cell is escaped by the helper only when encode is set.
        /// </summary>
        internal string ConvertToCsv(List<List<string>> input, string separator, bool encode = false)
        {
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < input.Count; i++)
            {
                if (i > 0) builder.AppendLine();
                List<string> value = input[i];

                for (int j = 0; j < value.Count; j++)
                {
                    if (j > 0) builder.Append(separator);
                    string item = value[j];

                    if (encode && item != null)
                    {
                        item = ExtendedDataGridHelpers.CsvEncodeString(item);
                    }

                    if (item != null) builder.Append(item);
                }
            }

            return builder.ToString();
        }

        private void InitializeContextMenus()
        {
            // An existing ContextMenu, such as one set in XAML, is extended rather than replaced,
            // and entries it already has with the same header are not added again.
            ContextMenu contextMenu = ContextMenu ?? new ContextMenu();

            AddClipboardMenuItems(contextMenu);
            // Separators come only between non-empty groups, so a menu never starts with one and
            // never shows two in a row.
            AddSeparatorIfNeeded(contextMenu);

            // Add delete menu item (Delete)
            if (CanUserDeleteRows)
            {
                MenuItem deleteMenuItem = new MenuItem
                {
                    Header = "Delete",
                    InputGestureText = "Del"
                };
                deleteMenuItem.Click += OnDeleteMenuItemClick;

                AddMenuItemIfNotPresent(contextMenu, deleteMenuItem);
            }

            AddSeparatorIfNeeded(contextMenu);

            // Focus Mode
            focusModeMenuItem = new MenuItem
            {
                Header = "Enter Focus Mode",
            };
            focusModeMenuItem.Click += OnFocusModeMenuItemClick;

            // Only add if not already present
            if (!contextMenu.Items.OfType<MenuItem>().Any(item =>
                (item.Header as string)?.Contains("Focus Mode") == true))
            {
                contextMenu.Items.Add(focusModeMenuItem);
            }

            // Assigns the property only when the grid had no menu; an existing menu was changed in
            // place.
            ContextMenu ??= contextMenu;
        }

        /// <summary>
        /// Headers are compared with Equals, so string headers match by text and a menu item with
        /// the same caption is not added twice.
        /// </summary>
        private static void AddMenuItemIfNotPresent(ContextMenu menu, MenuItem item)
        {
            if (!menu.Items.OfType<MenuItem>().Any(existing =>
                (existing.Header)?.Equals(item.Header) == true))
            {
                menu.Items.Add(item);
            }
        }

        private static void AddSeparatorIfNeeded(ContextMenu menu)
        {
            // Index from end reads the last item; an empty menu gets no separator.
            if (menu.Items.Count > 0 && menu.Items[^1] is not Separator)
            {
                menu.Items.Add(new Separator());
            }
        }

        /// <summary>
        /// Adds Copy, Copy with Headers, Cut and, only when rows may be added, Paste; the same
        /// condition guards OnClipboardPaste. Cut copies first and then clears, and clearing has
        /// its own guards, so a cut can copy without clearing.
        /// </summary>
        private void AddClipboardMenuItems(ContextMenu menu)
        {
            // Copy
            MenuItem menuItemCopy = new MenuItem
            {
                Header = "Copy",
                InputGestureText = "Ctrl+C"
            };
            menuItemCopy.Click += (s, e) => CopyDataGridToClipboard();
            AddMenuItemIfNotPresent(menu, menuItemCopy);

            // Copy with Headers
            MenuItem menuItemCopyWithHeaders = new MenuItem
            {
                Header = "Copy with Headers",
                InputGestureText = "Ctrl+Alt+C"
            };
            menuItemCopyWithHeaders.Click += (s, e) => CopyDataGridToClipboard(includeHeaders: true);
            AddMenuItemIfNotPresent(menu, menuItemCopyWithHeaders);

            // Cut
            MenuItem menuItemCut = new MenuItem
            {
                Header = "Cut",
                InputGestureText = "Ctrl+X"
            };
            menuItemCut.Click += (s, e) =>
            {
                CopyDataGridToClipboard();
                OnClearCells();
            };
            AddMenuItemIfNotPresent(menu, menuItemCut);

            // Paste
            if (CanUserAddRows)
            {
                MenuItem menuItemPaste = new MenuItem
                {
                    Header = "Paste",
                    InputGestureText = "Ctrl+V"
                };
                menuItemPaste.Click += (s, e) => OnClipboardPaste();
                AddMenuItemIfNotPresent(menu, menuItemPaste);
            }
        }

        /// <summary>
        /// Set once in the core constructor, where null throws; it is also handed to the selection
        /// highlight handler and used for focus mode events.
        /// </summary>
        public IEventAggregator EventAggregator { get; }

        private readonly ExtendedDataGridColumnFactory columnFactory;
        private readonly CultureInfo cultureSettings;
        /// <summary>
        /// Set when a cell edit begins or when typed text finds a cell already editing, and cleared
        /// in OnCellEditEnding. While it is set, the key and text preview handlers leave input to
        /// the editing control.
        /// </summary>
        internal bool isUserEditingCell = false;
        /// <summary>
        /// Drag selection flag. Shift with an arrow key, a row header press or a column header
        /// press sets it, and mouse-up handlers clear it.
        /// </summary>
        private bool isSelectingCells = false;
        /// <summary>
        /// Element type of the bound list, taken from the generic argument of the bound property
        /// type; new rows are created from it.
        /// </summary>
        private Type itemsType = null;
        /// <summary>
        /// Anchor of a drag selection. A row header press sets it to the first column of the
        /// pressed row.
        /// </summary>
        private DataGridCellInfo selectionStartCell;
        /// <summary>
        /// Set when typing starts over several selected cells or after a whole column is selected;
        /// the next committed edit is then copied to the other selected cells of that column and
        /// the flag is reset.
        /// </summary>
        private bool isMassEditPending = false;
        private List<DataGridCellInfo> massEditSelectedCells = null;
        private readonly IExtendedDataGridSelectionHighlightHandler selectionHighlightHandler;
        /// <summary>
        /// Calls PublishHighlightMessage after a burst of triggers; it is cancelled on unload.
        /// </summary>
        private readonly Debouncer highlightDebouncer;
        /// <summary>
        /// While true, selection changes do not trigger the debouncer; EndBatchSelection clears it
        /// and triggers it once.
        /// </summary>
        private bool isBatchSelecting = false;
        internal readonly ExtendedDataGridCellValidator cellValidator;
        /// <summary>
        /// Kept parallel to Columns by index: CreateInstance adds one definition for each column it
        /// adds. It stays empty for grids built through the test constructor.
        /// </summary>
        internal readonly List<LocalColumnDefinition> columnDefinitions = [];

        // Focus Mode fields
        private Panel originalParent;
        private bool isInFocusMode = false;
        private HorizontalAlignment originalHorizontalAlignment;
        private VerticalAlignment originalVerticalAlignment;
        private Thickness originalMargin;
        private double originalWidth;
        private double originalHeight;
        private int originalParentChildIndex;
        private MenuItem? focusModeMenuItem;
        private object? originalDataContext;

        /// <summary>
        /// Overrides ItemsSource metadata for this type only, so each change of source moves the
        /// collection-change subscription and renumbers the row headers.
        /// </summary>
        static ExtendedDataGrid()
        {
            ItemsSourceProperty.OverrideMetadata(typeof(ExtendedDataGrid), new FrameworkPropertyMetadata(null, OnItemsSourceChanged));
        }

        /// <summary>
        /// Only the event aggregator is checked for null. The validator receives the grid itself,
        /// and handlers are registered last, after all fields they use are set.
        /// </summary>
        private ExtendedDataGrid(IEventAggregator eventAggregator, CultureInfo cultureSettings, ExtendedDataGridColumnFactory columnFactory)
        {
            EventAggregator = eventAggregator ?? throw new ArgumentNullException(nameof(eventAggregator));
            selectionHighlightHandler = new ExtendedDataGridSelectionHighlightHandler(eventAggregator);

            cellValidator = new ExtendedDataGridCellValidator(this);

            this.cultureSettings = cultureSettings;
            this.columnFactory = columnFactory;

            // The debouncer calls PublishHighlightMessage; the two numbers are passed through to
            // Debouncer unchanged.
            highlightDebouncer = new Debouncer(PublishHighlightMessage, 100, 300);

            RegisterEventHandlers();
        }

        private ExtendedDataGrid(IWorkspaceService workspaceService, IEventAggregator eventAggregator)
            : this(eventAggregator, ResolveCulture(workspaceService), CreateColumnFactory(workspaceService))
        {
            // Only this constructor adds the context menu, so grids built through the test
            // constructor have none.
            InitializeContextMenus();
        }

        /// <summary>
        /// Internal constructor for test use only.
        /// Accepts an IEventAggregator instead of an IWorkspaceService so tests can inject a TestEventAggregator.
        /// </summary>
        internal ExtendedDataGrid(IEventAggregator eventAggregator) : this(
            eventAggregator,
            CultureInfo.InvariantCulture,
            new ExtendedDataGridColumnFactory(
                prependLargeValuesWithZeroAboveThreshold: 1000000,
                appendSmallValuesWithZeroUnderThreshold: 0.1,
                numberOfDigits: 5))
        {
        }

        /// <summary>
        /// Builds a configured grid for a list-valued property item. Columns are generated
        /// automatically only when the item defines none; header-click sorting is off, and sorting
        /// is offered on the column header menu instead. Binding ItemsSource after the columns
        /// exist lets the ItemsSource callback renumber row headers for the final column setup.
        /// </summary>
        public static ExtendedDataGrid CreateInstance(PropertyItem property, IWorkspaceService workspaceService,
            IEventAggregator eventAggregator)
        {
            var grid = new ExtendedDataGrid(workspaceService, eventAggregator)
            {
                AutoGenerateColumns = property.Columns.Count == 0,
                EnableColumnVirtualization = true,
                EnableRowVirtualization = true,
                CanUserAddRows = property.ListCanAdd,
                CanUserDeleteRows = property.ListCanRemove,
                CanUserReorderColumns = true,
                CanUserSortColumns = false,
                CanUserResizeColumns = true,
                CanUserResizeRows = false,
            };

            // Get editing style once to reuse across all columns
            var editStyle = Application.Current.FindResource("EdgEditingTextBoxStyle") as Style;

            // Create column Definitions
            foreach (var columnDef in property.Columns.OfType<LocalColumnDefinition>())
            {
                var column = grid.columnFactory.CreateColumn(columnDef);
                column.CanUserResize = true;

                // Apply editing style for text columns
                if (column is DataGridTextColumn textColumn && editStyle != null)
                {
                    textColumn.EditingElementStyle = editStyle;
                }

                grid.Columns.Add(column);
                grid.columnDefinitions.Add(columnDef);
            }

            grid.SetBinding(ItemsSourceProperty, property.CreateBinding());
            // Takes the first generic argument, so a bound type of List<Foo> gives Foo; a
            // non-generic property type throws here.
            grid.itemsType = property.ActualPropertyType.GetGenericArguments()[0];
            return grid;
        }

        /// <summary>
        /// Row headers show 1-based positions and the new-item placeholder shows " + ". The index
        /// is looked up in Items first, then from the container generator, then from the row
        /// itself.
        /// </summary>
        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);

            if (element is not DataGridRow row)
                return;

            if (item == System.Windows.Data.CollectionView.NewItemPlaceholder)
            {
                // Set the new row placeholder (at the bottom)
                row.Header = " + ";
                return;
            }

            // Items.IndexOf reflects the view order, so numbers follow the displayed sort rather
            // than the source order.
            int rowIndex = Items.IndexOf(item);

            // Fallback: try to find row index via ItemContainerGenerator
            if (rowIndex < 0)
            {
                rowIndex = ItemContainerGenerator.IndexFromContainer(row);
            }

            if (rowIndex < 0)
            {
                rowIndex = row.GetIndex();
            }

            row.Header = (rowIndex + 1).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Unsubscribes from the old collection before subscribing to the new one, so a grid never
        /// listens to a replaced source, then renumbers the rows at once.
        /// </summary>
        private static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var grid = (ExtendedDataGrid)d;

            // Unsubscribe from old source
            if (e.OldValue is System.Collections.Specialized.INotifyCollectionChanged oldCollection)
            {
                oldCollection.CollectionChanged -= grid.OnItemsSourceCollectionChanged;
            }

            // Subscribe to new source
            if (e.NewValue is System.Collections.Specialized.INotifyCollectionChanged newCollection)
            {
                newCollection.CollectionChanged += grid.OnItemsSourceCollectionChanged;
            }

            // Trigger initial header refresh
            grid.RefreshAllRowHeaders();
        }

        /// <summary>
        /// Invariant culture is chosen only when the current workspace is a Workspace whose
        /// CsvCulture is Invariant; a null service or any other workspace gives the current
        /// culture.
        /// </summary>
        private static CultureInfo ResolveCulture(IWorkspaceService workspaceService) =>
            workspaceService?.GetCurrentWorkspace() is Workspace { CsvCulture: Culture.Invariant }
                ? CultureInfo.InvariantCulture
                : CultureInfo.CurrentCulture;

        /// <summary>
        /// Each formatting setting falls back separately to 1000000, 0.1 and 5 when there is no
        /// workspace.
        /// </summary>
        private static ExtendedDataGridColumnFactory CreateColumnFactory(IWorkspaceService workspaceService)
        {
            Workspace? workspace = workspaceService?.GetCurrentWorkspace() as Workspace;
            return new ExtendedDataGridColumnFactory(
                prependLargeValuesWithZeroAboveThreshold: workspace?.ShowScientificNotationGreaterThanOrEqualTo ?? 1000000,
                appendSmallValuesWithZeroUnderThreshold: workspace?.ShowScientificNotationLessThan ?? 0.1,
                numberOfDigits: workspace?.NumberOfDigits ?? 5);
        }

        /// <summary>
        /// Items implements IEditableCollectionView; this typed view exposes the pending add and
        /// edit state used by the edit guards.
        /// </summary>
        private IEditableCollectionView CollectionView => Items;

        // Ensure headers update when items are added/removed programmatically
        private void OnItemsSourceCollectionChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Defer until the ItemContainerGenerator has processed the change
            if (IsLoaded)
            {
                // Render priority runs the renumbering after the container generator has reacted
                // to the change, so ContainerFromIndex sees the new rows.
                Dispatcher.BeginInvoke(new Action(RefreshAllRowHeaders), System.Windows.Threading.DispatcherPriority.Render);
            }
        }

        /// <summary>
        /// Only realized rows get a header here; rows created later by virtualization are numbered
        /// in PrepareContainerForItemOverride.
        /// </summary>
        private void RefreshAllRowHeaders()
        {
            if (ItemsSource == null)
            {
                return;
            }

            for (int i = 0; i < Items.Count; i++)
            {
                if (Items[i] == System.Windows.Data.CollectionView.NewItemPlaceholder)
                    continue;

                var row = (DataGridRow)ItemContainerGenerator.ContainerFromIndex(i);
                if (row == null)
                    continue;

                row.Header = (i + 1).ToString(CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// The mouse handlers are added with handledEventsToo set to true, so they still run after
        /// the DataGrid's own handling marks the events handled. Row and column header handlers
        /// share the same events and each ignores presses that are not on its own header type.
        /// </summary>
        private void RegisterEventHandlers()
        {
            SelectionMode = DataGridSelectionMode.Extended;
            SelectionUnit = DataGridSelectionUnit.Cell;

            PreviewKeyDown += OnPreviewKeyDown;
            PreviewTextInput += OnPreviewTextInput;
            BeginningEdit += OnBeginningEdit;
            CellEditEnding += OnCellEditEnding;
            MouseMove += OnMouseMove;
            MouseLeftButtonUp += OnMouseLeftButtonUp;
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;

            AddHandler(MouseLeftButtonDownEvent, new MouseButtonEventHandler(OnColumnHeaderMouseLeftButtonDown), true);
            AddHandler(MouseRightButtonDownEvent, new MouseButtonEventHandler(OnColumnHeaderMouseRightButtonDown), true);
            AddHandler(MouseMoveEvent, new MouseEventHandler(OnColumnHeaderMouseMove), true);
            AddHandler(MouseLeftButtonUpEvent, new MouseButtonEventHandler(OnColumnHeaderMouseUp), true);

            AddHandler(MouseLeftButtonDownEvent, new MouseButtonEventHandler(OnRowHeaderMouseLeftButtonDown), true);
            AddHandler(PreviewMouseRightButtonDownEvent, new MouseButtonEventHandler(OnRowHeaderPreviewMouseRightButtonDown), true);
            AddHandler(MouseRightButtonDownEvent, new MouseButtonEventHandler(OnRowHeaderMouseRightButtonDown), true);
            AddHandler(MouseMoveEvent, new MouseEventHandler(OnRowHeaderMouseMove), true);
            AddHandler(MouseLeftButtonUpEvent, new MouseButtonEventHandler(OnRowHeaderMouseUp), true);
        }

        /// <summary>
        /// Steps run in order: the cell edit is cancelled first, then a pending row edit is
        /// cancelled or, when cancelling is not supported, committed, and finally a pending new
        /// item is discarded. Callers use it before changing selection or sort order so no
        /// half-edited item is moved.
        /// </summary>
        internal void CancelEditIfEditing()
        {
            if (isUserEditingCell)
            {
                CancelEdit(DataGridEditingUnit.Cell);
            }

            if (CollectionView.IsEditingItem)
            {
                if (CollectionView.CanCancelEdit)
                {
                    CollectionView.CancelEdit();
                }
                else
                {
                    CollectionView.CommitEdit();
                }
            }

            if (CollectionView.IsAddingNew)
            {
                CollectionView.CancelNew();
            }
        }

        // The collection is left on unload, so a source that outlives the grid does not keep it
        // alive, and joined again on load; removing first keeps the first load from joining twice.
        private void OnLoaded(object? sender, RoutedEventArgs e)
        {
            if (ItemsSource is System.Collections.Specialized.INotifyCollectionChanged collection)
            {
                collection.CollectionChanged -= OnItemsSourceCollectionChanged;
                collection.CollectionChanged += OnItemsSourceCollectionChanged;
            }
        }

        /// <summary>
        /// Cancelling the debouncer keeps a pending highlight message from being sent for a grid
        /// that has left the tree.
        /// </summary>
        private void OnUnloaded(object? sender, RoutedEventArgs e)
        {
            highlightDebouncer?.Cancel();
            if (ItemsSource is System.Collections.Specialized.INotifyCollectionChanged collection)
            {
                collection.CollectionChanged -= OnItemsSourceCollectionChanged;
            }
        }

        /// <summary>
        /// Editing the placeholder is refused, so new rows come only from the row header click, the
        /// Down arrow on the last row or a paste.
        /// </summary>
        private void OnBeginningEdit(object? sender, DataGridBeginningEditEventArgs e)
        {
            if (e.Row.Item == System.Windows.Data.CollectionView.NewItemPlaceholder)
            {
                e.Cancel = true;
                return;
            }

            isUserEditingCell = true;
        }

        /// <summary>
        /// The cell is validated before the mass edit copies the value to the other selected cells,
        /// and a new row is committed last, so the copy works on committed data.
        /// </summary>
        private void OnCellEditEnding(object? sender, DataGridCellEditEndingEventArgs e)
        {
            if (isUserEditingCell)
            {
                isUserEditingCell = false;

                if (e.EditAction == DataGridEditAction.Commit)
                {
                    CommitAndValidateCell(e);
                }

                if (isMassEditPending && e.EditAction == DataGridEditAction.Commit)
                {
                    ApplyMassEdit(e);
                    isMassEditPending = false;
                    massEditSelectedCells = null;
                }

                // Committing the row right away turns a newly added item into a normal row once
                // its first cell is committed.
                if (e.EditAction == DataGridEditAction.Commit && e.Row.IsNewItem)
                {
                    CommitEdit(DataGridEditingUnit.Row, true);
                }
            }
        }

        private void CommitAndValidateCell(DataGridCellEditEndingEventArgs e)
        {
            cellValidator.CommitAndValidateCell(e);
        }

        /// <summary>
        /// Safely tries to get the DataGridCell for a given DataGridCellInfo.
        /// Returns null if the cell cannot be found (virtualized, invalid row, etc.)
        /// </summary>
        private DataGridCell TryGetCell(DataGridCellInfo cellInfo)
        {
            if (!cellInfo.IsValid)
                return null;

            var row = (DataGridRow)ItemContainerGenerator.ContainerFromItem(cellInfo.Item);
            if (row == null)
                return null;

            int columnIndex = Columns.IndexOf(cellInfo.Column);
            if (columnIndex < 0)
                return null;

            var cellsPresenter = row.FindVisualChild<DataGridCellsPresenter>();
            return cellsPresenter?.ItemContainerGenerator.ContainerFromIndex(columnIndex) as DataGridCell;
        }

        /// <summary>
        /// Tries to get the LocalColumnDefinition for a given DataGridColumn.
        /// Returns null if the column is not found.
        /// </summary>
        private LocalColumnDefinition? TryGetColumnDefinition(DataGridColumn column)
        {
            int columnIndex = Columns.IndexOf(column);
            if (columnIndex < 0 || columnIndex >= columnDefinitions.Count)
                return null;

            return columnDefinitions[columnIndex];
        }

        #region Focus mode

        /// <summary>
        /// Toggles focus mode from the context menu; focusModeMenuItem shows the opposite action.
        /// </summary>
        private void ToggleFocusMode()
        {
            if (isInFocusMode)
            {
                ExitFocusMode();
            }
            else
            {
                EnterFocusMode();
            }
        }

        private void EnterFocusMode()
        {
            if (isInFocusMode)
                return;

            EventAggregator.Publish(new FocusModeChangedEvent(true));

            Window? mainWindow = Application.Current.MainWindow;
            if (mainWindow == null)
                return;

            // The host is found by name in the main window and must be a Panel; without one the
            // grid stays in place.
            Panel? focusModeHost = mainWindow.FindName("FocusModeHost") as Panel;
            if (focusModeHost == null)
                return;

            // Only a Panel parent lets the grid be removed and later put back at the same child
            // index.
            originalParent = Parent as Panel;
            if (originalParent == null)
                return;

            // The DataContext is saved before the move and set again after it, so the grid keeps
            // the context it had in its original place instead of inheriting the host's.
            originalDataContext = DataContext;

            originalHorizontalAlignment = HorizontalAlignment;
            originalVerticalAlignment = VerticalAlignment;
            originalMargin = Margin;
            // The set size is saved, which is NaN when unset. Width and Height are then set to NaN
            // so the grid stretches to fill the host.
            originalWidth = Width;
            originalHeight = Height;
            // The child index is saved so the grid returns to the same position among its
            // siblings.
            originalParentChildIndex = originalParent.Children.IndexOf(this);

            originalParent.Children.Remove(this);

            HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
            Margin = new Thickness(0);
            Width = double.NaN;
            Height = double.NaN;

            focusModeHost.Children.Add(this);
            focusModeHost.Visibility = Visibility.Visible;

            DataContext = originalDataContext;

            // Loaded priority delays layout and focus until the grid has joined the host's visual
            // tree.
            Dispatcher.BeginInvoke(() =>
            {
                UpdateLayout();
                Focus();
            }, System.Windows.Threading.DispatcherPriority.Loaded);

            isInFocusMode = true;

            // Update context menu
            if (focusModeMenuItem != null)
            {
                focusModeMenuItem.Header = "Exit Focus Mode";
            }
        }

        /// <summary>
        /// Undoes EnterFocusMode: takes the grid out of the host, collapses the host, restores
        /// DataContext and layout values, and puts the grid back into its original parent.
        /// </summary>
        private void ExitFocusMode()
        {
            if (!isInFocusMode)
                return;

            EventAggregator.Publish(new FocusModeChangedEvent(false));

            Window? mainWindow = Application.Current.MainWindow;
            if (mainWindow == null)
                return;

            Panel? focusModeHost = mainWindow.FindName("FocusModeHost") as Panel;
            if (focusModeHost == null)
                return;

            focusModeHost.Children.Remove(this);
            focusModeHost.Visibility = Visibility.Collapsed;

            DataContext = originalDataContext;

            HorizontalAlignment = originalHorizontalAlignment;
            VerticalAlignment = originalVerticalAlignment;
            Margin = originalMargin;
            // A saved NaN size is restored as NaN. Otherwise the grid gets the fixed size it had
            // when focus mode was entered.
            Width = (originalHorizontalAlignment == System.Windows.HorizontalAlignment.Stretch && 
                     double.IsNaN(originalWidth))  ? double.NaN : originalWidth;
            Height = (originalVerticalAlignment == System.Windows.VerticalAlignment.Stretch && 
                     double.IsNaN(originalHeight)) ? double.NaN : originalHeight;

            RestoreToOriginalParent();

            isInFocusMode = false;

            // Update context menu
            if (focusModeMenuItem != null)
            {
                focusModeMenuItem.Header = "Enter Focus Mode";
            }

            // The saved parent and context are cleared so they are not kept alive after the grid
            // returns.
            originalParent = null;
            originalDataContext = null;
        }

        /// <summary>
        /// An index equal to Count is valid for Insert and appends; any index outside 0..Count also
        /// appends.
        /// </summary>
        private void RestoreToOriginalParent()
        {
            if (originalParent == null)
                return;

            if (originalParentChildIndex >= 0 && originalParentChildIndex <= originalParent.Children.Count)
            {
                originalParent.Children.Insert(originalParentChildIndex, this);
            }
            else
            {
                originalParent.Children.Add(this);
            }
        }

        #endregion

        /// <summary>
        /// While a cell is being edited, keys go to the editor untouched. Down on the last real row
        /// adds a row; other shortcuts go to TryHandleKeyPress; Shift with an arrow key marks a
        /// drag selection.
        /// </summary>
        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (isUserEditingCell)
                return;

            // Check for down arrow on last row to add new row
            if (e.Key == Key.Down && CanUserAddRows && TryAddRowOnDownArrow())
            {
                e.Handled = true;
                return;
            }

            if (TryHandleKeyPress(e))
            {
                e.Handled = true;
            }
            else if (IsArrowKey(e.Key) && (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
            {
                isSelectingCells = true;
            }
        }

        /// <summary>
        /// Returns true when the key was consumed. Ctrl+Alt+C comes before Ctrl+C because the
        /// Ctrl+C test is also true while Alt is held. Space is consumed only when a boolean toggle
        /// applies.
        /// </summary>
        private bool TryHandleKeyPress(KeyEventArgs e)
        {
            switch (e.Key)
            {
                // Delete clears cell values rather than removing rows, and reports the key as
                // handled even when the guards in OnClearCells leave the cells unchanged.
                case Key.Delete:
                    OnClearCells();
                    return true;

                case Key.V when (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control:
                    OnClipboardPaste();
                    return true;

                case Key.X when (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control:
                    {
                        CopyDataGridToClipboard();
                        OnClearCells();
                        return true;
                    }
                case Key.C when (Keyboard.Modifiers & (ModifierKeys.Control | ModifierKeys.Alt))
                    == (ModifierKeys.Control | ModifierKeys.Alt):
                    {
                        CopyDataGridToClipboard(includeHeaders: true);
                        return true;
                    }

                case Key.C when (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control:
                    {
                        CopyDataGridToClipboard();
                        return true;
                    }

                case Key.Space:
                    {
                        if (HandleSpaceBooleanToggle())
                        {
                            return true;
                        }
                        break;
                    }
            }

            return false;
        }

        internal static bool IsArrowKey(Key key) => key is Key.Left or Key.Right or Key.Up or Key.Down;

        /// <summary>
        /// Handles down arrow when focused on the last row to add a new row.
        /// </summary>
        private bool TryAddRowOnDownArrow()
        {
            DataGridCellInfo currentCell = CurrentCell;
            if (!currentCell.IsValid)
                return false;

            object currentItem = currentCell.Item;
            int currentRowIndex = Items.IndexOf(currentItem);
            if (currentRowIndex < 0)
                return false;

            // Check if there's only one more row after the current one (the _NewItemPlaceholder)
            int nextIndex = currentRowIndex + 1;
            if (nextIndex >= Items.Count)
                return false;

            // Check if the next item is the placeholder (meaning we're on the last real row)
            if (Items[nextIndex] != System.Windows.Data.CollectionView.NewItemPlaceholder)
                return false;

            // We're on the last row, add a new row with default values
            DataGridColumn column = currentCell.Column;
            AddNewRowWithDefaults();

            // Move to the new row after UI has updated
            Dispatcher.BeginInvoke(() =>
            {
                if (nextIndex < Items.Count)
                {
                    object newItem = Items[nextIndex];
                    if (newItem != null && newItem != System.Windows.Data.CollectionView.NewItemPlaceholder)
                    {
                        CurrentCell = new DataGridCellInfo(newItem, column);
                        SelectedCells.Clear();
                        SelectedCells.Add(CurrentCell);
                        ScrollIntoView(newItem, column);
                    }
                }
            }, System.Windows.Threading.DispatcherPriority.Render);

            return true;
        }

        /// <summary>
        /// Typing a character over an idle cell starts an edit and puts that character into the
        /// editor. If the current cell is already editing, the flag is set and its text selected
        /// instead. With more than one selected cell the selection is saved and a mass edit is
        /// marked as pending before the edit begins.
        /// </summary>
        private void OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            void FocusAndInjectText(DataGridCellInfo cellInfo)
            {
                var cell = TryGetCell(cellInfo);
                if (cell != null)
                {
                    var textBox = cell.FindVisualChild<TextBox>();
                    if (textBox != null)
                    {
                        textBox.Focus();
                        textBox.SelectAll();
                        // Replacing the text with the typed character and marking the event
                        // handled keeps the character from being entered a second time by the
                        // default handling.
                        textBox.Text = e.Text;
                        textBox.CaretIndex = textBox.Text.Length;
                        e.Handled = true;
                    }
                }
            }

            if (isUserEditingCell)
                return;

            // Use CurrentCell as the authoritative target — avoids race on multi-select
            DataGridCellInfo currentCell = CurrentCell;
            if (!currentCell.IsValid)
                return;

            var targetCell = TryGetCell(currentCell);
            if (targetCell?.IsEditing == true)
            {
                isUserEditingCell = true;
                var editingTextBox = targetCell.FindVisualChild<TextBox>();
                if (editingTextBox != null)
                {
                    editingTextBox.Focus();
                    editingTextBox.SelectAll();
                }
                return;
            }

            if (SelectedCells.Count <= 1)
            {
                // Single cell — normal edit path
                BeginEdit();
                FocusAndInjectText(currentCell);
                return;
            }

            // Multi-cell — mark mass edit pending, begin edit, then inject text
            massEditSelectedCells = SelectedCells.ToList();
            isMassEditPending = true;
            BeginEdit();
            FocusAndInjectText(currentCell);
        }

        /// <summary>
        /// Takes the committed value from the editing element and writes it to every selected cell
        /// in the edited column, including the edited cell; selected cells in other columns are
        /// left alone. Example: with column B selected in rows 1 to 5 and typing "7", all five
        /// items get the converted 7.
        /// </summary>
        private void ApplyMassEdit(DataGridCellEditEndingEventArgs e)
        {
            if (massEditSelectedCells == null || massEditSelectedCells.Count == 0)
                return;

            // Extract the edited value - handle different control types
            object editValue = ExtractEditedValue(e);
            DataGridColumn editedColumn = e.Column;

            int columnIndex = Columns.IndexOf(editedColumn);
            if (columnIndex < 0 || columnIndex >= columnDefinitions.Count)
                return;

            LocalColumnDefinition propertyDef = columnDefinitions[columnIndex];

            // Apply to all selected cells in the same column
            foreach (DataGridCellInfo cellInfo in SelectedCells)
            {
                if (!Equals(cellInfo.Column, editedColumn))
                    continue;

                object item = cellInfo.Item;
                PropertyInfo? property = item.GetType().GetProperty(propertyDef.PropertyName);

                if (property != null && property.CanWrite)
                {
                    TryConvertAndSetValue(item, property, editValue, propertyDef.PropertyType);
                }
            }
        }

        /// <summary>
        /// Checks the editing element in order: TextBox text, ComboBox SelectedValue or else its
        /// Text, CheckBox state with indeterminate read as false, then bound and template columns.
        /// Null comes back when none of these match.
        /// </summary>
        private static object ExtractEditedValue(DataGridCellEditEndingEventArgs e)
        {
            // Handle different editing element types
            FrameworkElement editingElement = e.EditingElement;

            // TextBox editing element
            if (editingElement is TextBox textBox)
            {
                return textBox.Text;
            }

            // ComboBox editing element
            if (editingElement is ComboBox comboBox)
            {
                return comboBox.SelectedValue ?? comboBox.Text;
            }

            // CheckBox editing element
            if (editingElement is CheckBox checkBox)
            {
                return checkBox.IsChecked ?? false;
            }

            // Check if it's a DataGridBoundColumn with a Binding
            if (editingElement != null && e.Column is DataGridBoundColumn boundColumn)
            {
                return ExtractValueFromBoundColumn(editingElement, boundColumn);
            }

            // Fallback for DataGridTemplateColumn - try to find the control
            if (editingElement != null && e.Column is DataGridTemplateColumn)
            {
                return ExtractValueFromTemplateColumn(editingElement);
            }

            return null;
        }

        /// <summary>
        /// The binding path names the item's property, and that name is looked up on the editing
        /// element; null comes back when the element has no property of that name.
        /// </summary>
        private static object ExtractValueFromBoundColumn(FrameworkElement editingElement, DataGridBoundColumn boundColumn)
        {
            if (boundColumn.Binding is System.Windows.Data.Binding binding)
            {
                string? bindingPath = binding.Path?.Path;
                if (!string.IsNullOrEmpty(bindingPath))
                {
                    // Try to get value from the editing element's bound property
                    PropertyInfo? boundProp = editingElement.GetType().GetProperty(bindingPath);
                    return boundProp?.GetValue(editingElement);
                }
            }
            return null;
        }

        /// <summary>
        /// The first TextBox, ComboBox or CheckBox found inside the template decides the value, in
        /// that order; an indeterminate CheckBox gives null here.
        /// </summary>
        private static object ExtractValueFromTemplateColumn(FrameworkElement editingElement)
        {
            TextBox? textBox = editingElement.FindVisualChild<TextBox>();
            if (textBox != null)
                return textBox.Text;

            ComboBox? comboBox = editingElement.FindVisualChild<ComboBox>();
            if (comboBox != null)
                return comboBox.SelectedValue ?? comboBox.Text;

            CheckBox? checkBox = editingElement.FindVisualChild<CheckBox>();
            if (checkBox != null)
                return checkBox.IsChecked;

            return null;
        }

        /// <summary>
        /// Always ends with a SetValue. A value that converts to the declared type is used;
        /// otherwise an assignable raw value; otherwise the fallback, which is the default for a
        /// non-nullable value type given null, or else the raw value. Null is offered to the
        /// converter as an empty string. Example: an int property given null starts at 0 and keeps
        /// 0 if "" does not convert. Exceptions, such as from an unassignable value, are swallowed
        /// and leave the property unchanged.
        /// </summary>
        internal static void TryConvertAndSetValue(object item, PropertyInfo property, object newValue, Type propertyType)
        {
            try
            {
                // Determine if we should use default value instead of null
                bool isValueType = propertyType.IsValueType;
                bool isNullable = Nullable.GetUnderlyingType(propertyType) != null;
                bool shouldUseDefault = newValue == null && isValueType && !isNullable;

                // Convert value if needed
                object convertedValue = newValue ?? (shouldUseDefault ? Activator.CreateInstance(propertyType) : null);

                if (ConversionHelper.TryConvert(newValue ?? string.Empty, propertyType, out object convertedValue1))
                {
                    convertedValue = convertedValue1;
                }
                else if (newValue != null && propertyType.IsAssignableFrom(newValue.GetType()))
                {
                    convertedValue = newValue;
                }

                // Set property (even if conversion failed, to clear the property)
                property.SetValue(item, convertedValue);
            }
            catch (Exception)
            {
                // Skip items that can't be updated
            }
        }

        /// <summary>
        /// Space toggles booleans only when more than one cell is selected and the current cell is
        /// in a bool or bool? column; every selected cell in that column gets the negation of the
        /// current cell's value, so mixed values become uniform.
        /// </summary>
        private bool HandleSpaceBooleanToggle()
        {
            var columnContext = TryGetBooleanColumnContext();
            if (columnContext == null)
                return false;

            SetSelectedBooleanCellsNegated(columnContext.Value.Column, columnContext.Value.CurrentValue);
            return true;
        }

        private (DataGridColumn Column, object CurrentValue)? TryGetBooleanColumnContext()
        {
            if (SelectedCells.Count <= 1)
                return null;

            DataGridCellInfo currentCell = CurrentCell;
            if (!currentCell.IsValid)
                return null;

            int columnIndex = Columns.IndexOf(currentCell.Column);
            if (columnIndex < 0 || columnIndex >= columnDefinitions.Count)
                return null;

            LocalColumnDefinition propertyDef = columnDefinitions[columnIndex];
            if (propertyDef.PropertyType != typeof(bool) && propertyDef.PropertyType != typeof(bool?))
                return null;

            object item = currentCell.Item;
            PropertyInfo? property = item.GetType().GetProperty(propertyDef.PropertyName);
            if (property == null)
                return null;

            // A null bool? is read as false, so a null current cell sets every selected cell to
            // true.
            return (currentCell.Column, property.GetValue(item) ?? false);
        }

        /// <summary>
        /// A boxed bool? holds a plain bool, so negation happens in the bool branch. Example:
        /// current value true gives false for every selected cell in the column.
        /// </summary>
        private void SetSelectedBooleanCellsNegated(DataGridColumn column, object value)
        {
            LocalColumnDefinition? propertyDef = TryGetColumnDefinition(column);
            if (propertyDef == null)
                return;

            object newValue = value;
            if (value is bool b)
            {
                newValue = !b;
            }
            else if (value is bool?)
            {
                newValue = value == null ? true : !((bool?)value).GetValueOrDefault();
            }

            foreach (DataGridCellInfo cellInfo in SelectedCells)
            {
                if (Equals(cellInfo.Column, column))
                {
                    SetBooleanPropertyValue(cellInfo.Item, propertyDef.PropertyName, propertyDef.PropertyType, newValue);
                }
            }
        }

        /// <summary>
        /// Writes the same value to every selected cell of the column, boxed as the declared bool
        /// or bool? type.
        /// </summary>
        private void SetSelectedBooleanCellsValue(DataGridColumn column, bool value)
        {
            LocalColumnDefinition? propertyDef = TryGetColumnDefinition(column);
            if (propertyDef == null)
                return;

            if (propertyDef.PropertyType != typeof(bool) && propertyDef.PropertyType != typeof(bool?))
                return;

            object? boolValue = propertyDef.PropertyType == typeof(bool) ? value : (bool?)value;

            foreach (DataGridCellInfo cellInfo in SelectedCells)
            {
                if (Equals(cellInfo.Column, column))
                {
                    SetBooleanPropertyValue(cellInfo.Item, propertyDef.PropertyName, propertyDef.PropertyType, boolValue);
                }
            }
        }

        /// <summary>
        /// A missing or read-only property is skipped, and a non-nullable bool receives false in
        /// place of null.
        /// </summary>
        private static void SetBooleanPropertyValue(object item, string propertyName, Type propertyType, object value)
        {
            PropertyInfo? property = item.GetType().GetProperty(propertyName);
            if (property == null || !property.CanWrite)
                return;

            try
            {
                if (propertyType == typeof(bool))
                    property.SetValue(item, value ?? false);
                else
                    property.SetValue(item, value);
            }
            catch (Exception)
            {
                // Skip properties that can't be set
            }
        }

        private bool IsBooleanColumn(DataGridColumn column)
        {
            LocalColumnDefinition? propertyDef = TryGetColumnDefinition(column);
            return propertyDef != null &&
                   (propertyDef.PropertyType == typeof(bool) || propertyDef.PropertyType == typeof(bool?));
        }

        /// <summary>
        /// When the height offered is unbounded, as inside a vertical StackPanel or ScrollViewer,
        /// the grid measures with at most half the work area height. With a fixed RowHeight it asks
        /// for 40 plus one RowHeight per item: 10 items at 20 give 240, kept when half the work
        /// area is 500. Items.Count includes the placeholder row.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            if (double.IsInfinity(availableSize.Height))
            {
                const double DataGridBaseHeight = 40;
                double maxAllowedHeight = SystemParameters.WorkArea.Height / 2;
                double desiredContentHeight = double.IsNaN(RowHeight)
                    ? maxAllowedHeight
                    : DataGridBaseHeight + (Items.Count * RowHeight);

                availableSize = new Size(availableSize.Width, Math.Min(desiredContentHeight, maxAllowedHeight));
            }

            return base.MeasureOverride(availableSize);
        }

        /// <summary>
        /// Always appends at the end of the source, whatever is selected, and renumbers realized
        /// rows after rendering; without an IList source or a known item type it does nothing.
        /// </summary>
        private void AddNewRowWithDefaults()
        {
            if (ItemsSource is not IList itemsSource || itemsType == null)
                return;

            object newItem = Activator.CreateInstance(itemsType);
            itemsSource.Add(newItem);

            Dispatcher.BeginInvoke(new Action(() =>
            {
                for (int i = 0; i < Items.Count; i++)
                {
                    if (ItemContainerGenerator.ContainerFromIndex(i) is DataGridRow container
                        && container.Item != System.Windows.Data.CollectionView.NewItemPlaceholder)
                    {
                        container.Header = (container.GetIndex() + 1).ToString(CultureInfo.InvariantCulture);
                    }
                }
            }), System.Windows.Threading.DispatcherPriority.Render);
        }

        private void InsertRowBefore(DataGridRow row)
        {
            // Insertion needs an IList source; a read-only enumerable gets no new row.
            if (ItemsSource is not IEnumerable itemsSourceEnumerable || itemsSourceEnumerable is not IList itemsSource)
                return;

            // When itemsType is unknown, the clicked row's item type is used, which needs a
            // parameterless constructor.
            Type rowType = itemsType ?? row.Item.GetType();
            object newItem = Activator.CreateInstance(rowType);

            int rowIndex = Items.IndexOf(row.Item);
            // An index outside the source, such as -1 for an item not found, becomes Count - 1.
            if (rowIndex < 0 || rowIndex >= itemsSource.Count)
            {
                rowIndex = itemsSource.Count - 1;
            }

            // Dispatch at idle priority to ensure DataGrid has processed collection changes
            Dispatcher.BeginInvoke(() =>
            {
                InsertNewRowAndRefreshHeaders(itemsSource, newItem, rowIndex);
            }, System.Windows.Threading.DispatcherPriority.ApplicationIdle);
        }

        private void InsertNewRowAndRefreshHeaders(IList itemsSource, object newItem, int rowIndex)
        {
            // The index is clamped into 0..Count, and Count appends. After inserting, every
            // realized row is renumbered, with the placeholder keeping " + ".
            int insertAt = Math.Max(0, Math.Min(rowIndex, itemsSource.Count));

            if (insertAt >= itemsSource.Count)
                itemsSource.Add(newItem);
            else
                itemsSource.Insert(insertAt, newItem);

            for (int i = 0; i < Items.Count; i++)
            {
                if (ItemContainerGenerator.ContainerFromIndex(i) is DataGridRow container)
                {
                    container.Header = container.Item == System.Windows.Data.CollectionView.NewItemPlaceholder
                        ? " + "
                        : (container.GetIndex() + 1).ToString(CultureInfo.InvariantCulture);
                }
            }
        }

        #region Row operations

        /// <summary>
        /// The distinct items behind the selected cells are removed, in one call for a bulk
        /// collection or one by one for an IList; other sources are left unchanged.
        /// </summary>
        private void OnDeleteRows()
        {
            var rowsToDelete = SelectedCells
                .Select(cell => cell.Item)
                .Distinct()
                .ToList();

            if (rowsToDelete.Count == 0)
                return;

            if (ItemsSource is IBulkCollection bulkCollection)
            {
                bulkCollection.RemoveRange(rowsToDelete);
            }
            else if (ItemsSource is IList itemsList)
            {
                foreach (object item in rowsToDelete)
                    itemsList.Remove(item);
            }
        }

        #endregion

        /// <summary>
        /// Clearing requires CanUserDeleteRows and no pending add or edit, and works only in cell
        /// selection mode; each selected cell is reset to its default through the validator.
        /// </summary>
        private void OnClearCells()
        {
            if (!CanUserDeleteRows || CollectionView.IsAddingNew || CollectionView.IsEditingItem)
                return;

            if (SelectedCells.Count > 0 && SelectionUnit == DataGridSelectionUnit.Cell)
            {
                foreach (var cell in SelectedCells)
                {
                    ResetCellValueToDefault(cell);
                }
            }
        }

        private void ResetCellValueToDefault(DataGridCellInfo cell)
        {
            cellValidator.ResetCellValueToDefault(cell);
        }

        #region DataGrid math bounding box

        /// <summary>
        /// Every selection change triggers the debounced highlight unless a batch is in progress,
        /// in which case EndBatchSelection triggers it once.
        /// </summary>
        protected override void OnSelectedCellsChanged(SelectedCellsChangedEventArgs e)
        {
            base.OnSelectedCellsChanged(e);

            // Don't publish during batch selection operations
            if (!isBatchSelecting)
            {
                highlightDebouncer?.Trigger();
            }
        }

        #endregion

        /// <summary>
        /// Extends a drag selection while the grid holds the mouse capture: the rectangle between
        /// the anchor and the hovered cell becomes the selection and the hovered cell is scrolled
        /// into view.
        /// </summary>
        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            // Handle shift+drag selection
            if (!isSelectingCells || !IsMouseCaptured)
                return;

            if (!TryGetHoveredCellInfo(e, out DataGridCellInfo cellInfo))
                return;

            if (cellInfo.Equals(selectionStartCell))
                return;

            int startRowIndex = Items.IndexOf(selectionStartCell.Item);
            int endRowIndex = Items.IndexOf(cellInfo.Item);
            int startColumnIndex = Columns.IndexOf(selectionStartCell.Column);
            int endColumnIndex = Columns.IndexOf(cellInfo.Column);

            if (startRowIndex >= 0 && endRowIndex >= 0 && startColumnIndex >= 0 && endColumnIndex >= 0)
            {
                SelectCellRange(selectionStartCell, cellInfo);
                ScrollIntoView(cellInfo.Item, cellInfo.Column);
            }
        }

        /// <summary>
        /// Hit-tests at the mouse position and walks up to the DataGridCell that contains the hit
        /// element; false comes back when no valid cell is under the mouse.
        /// </summary>
        private bool TryGetHoveredCellInfo(MouseEventArgs e, out DataGridCellInfo cellInfo)
        {
            cellInfo = default;

            HitTestResult? hitTest = VisualTreeHelper.HitTest(this, e.GetPosition(this));
            if (hitTest == null)
                return false;

            DataGridCell? hoveredCell = hitTest.VisualHit.FindVisualParent<DataGridCell>();
            if (hoveredCell == null)
                return false;

            var result = new DataGridCellInfo(hoveredCell);
            if (!result.IsValid)
                return false;

            cellInfo = result;
            return true;
        }

        /// <summary>
        /// Ends a drag selection started on the grid, releases the capture and marks the release
        /// handled; releases outside a drag pass through.
        /// </summary>
        private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // End shift+drag selection
            if (!isSelectingCells)
                return;

            isSelectingCells = false;
            ReleaseMouseCapture();
            e.Handled = true;
        }

        /// <summary>
        /// Replaces the selection with every cell from FromRow to ToRow and FromColumn to ToColumn,
        /// using positions in Items and in Columns rather than display order; indices outside the
        /// grid are skipped.
        /// </summary>
        private void SelectCellRange(DataGridCellInfo startCell, DataGridCellInfo endCell)
        {
            int startRowIndex = Items.IndexOf(startCell.Item);
            int endRowIndex = Items.IndexOf(endCell.Item);
            int startColumnIndex = Columns.IndexOf(startCell.Column);
            int endColumnIndex = Columns.IndexOf(endCell.Column);

            SelectedCells.Clear();

            // Normalize and iterate over the bounding box
            var range = DataGridCellRange
                .FromIndices(startRowIndex, startColumnIndex, endRowIndex, endColumnIndex)
                .Normalize();

            for (int row = range.FromRow; row <= range.ToRow; row++)
            {
                if (row < 0 || row >= Items.Count) continue;
                object rowItem = Items[row];

                for (int col = range.FromColumn; col <= range.ToColumn; col++)
                {
                    if (col < 0 || col >= Columns.Count) continue;
                    DataGridColumn column = Columns[col];

                    var cellInfo = new DataGridCellInfo(rowItem, column);
                    if (cellInfo.IsValid)
                    {
                        SelectedCells.Add(cellInfo);
                    }
                }
            }
        }

        /// <summary>
        /// Row drag: while the row header holds the capture with the left button down and Shift
        /// held, whole rows from the anchor row to the hovered row are selected.
        /// </summary>
        private void OnRowHeaderMouseMove(object sender, MouseEventArgs e)
        {
            if (e.OriginalSource is not DataGridRowHeader header)
                return;

            if (!header.IsMouseCaptured)
                return;

            // Check if we're in row selection mode (Shift held)
            bool isShift = Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);
            bool isRowSelectionMode = isShift;

            if (e.LeftButton != MouseButtonState.Pressed || !isRowSelectionMode)
                return;

            HitTestResult? hitTest = VisualTreeHelper.HitTest(this, e.GetPosition(this));
            if (hitTest == null) return;

            DataGridRow? hoveredRow = hitTest.VisualHit.FindVisualParent<DataGridRow>();
            if (hoveredRow == null) return;

            int hoveredRowIndex = ItemContainerGenerator.IndexFromContainer(hoveredRow);
            if (hoveredRowIndex < 0 || hoveredRowIndex >= Items.Count)
                return;

            object hoveredRowItem = Items[hoveredRowIndex];

            // Select from start row to hovered row
            if (selectionStartCell.IsValid)
            {
                int startRowIndex = Items.IndexOf(selectionStartCell.Item);
                SelectCellRangeByRows(startRowIndex, hoveredRowIndex);
            }

            ScrollIntoView(hoveredRowItem);
        }

        /// <summary>
        /// The selection is built inside a batch, so only one highlight message is sent. Example:
        /// rows 7 and 3 select rows 3 through 7, five rows of every column. The finally block ends
        /// the batch even if adding a cell throws.
        /// </summary>
        private void SelectCellRangeByRows(int startRowIndex, int endRowIndex)
        {
            SelectedCells.Clear();

            int minRow = Math.Min(startRowIndex, endRowIndex);
            int maxRow = Math.Max(startRowIndex, endRowIndex);

            BeginBatchSelection();
            try
            {
                for (int rowIndex = minRow; rowIndex <= maxRow; rowIndex++)
                {
                    if (rowIndex >= 0 && rowIndex < Items.Count)
                    {
                        object rowItem = Items[rowIndex];
                        for (int colIndex = 0; colIndex < Columns.Count; colIndex++)
                        {
                            var cellInfo = new DataGridCellInfo(rowItem, Columns[colIndex]);
                            if (cellInfo.IsValid)
                            {
                                SelectedCells.Add(cellInfo);
                            }
                        }
                    }
                }
            }
            finally
            {
                EndBatchSelection();
            }
        }

        /// <summary>
        /// Selects all cells in a row, but only if they are not already present.
        /// This avoids re-highlighting already selected cells and preserves existing selections.
        /// </summary>
        private void SelectAllCellsInRow(object item)
        {
            foreach (DataGridColumn column in Columns)
            {
                var cellInfo = new DataGridCellInfo(item, column);
                if (cellInfo.IsValid && !SelectedCells.Contains(cellInfo))
                {
                    SelectedCells.Add(cellInfo);
                }
            }
        }

        /// <summary>
        /// The source may be any UIElement, so this runs for every left release in the grid: it
        /// releases a header's capture, ends drag selection and marks the release handled.
        /// </summary>
        private void OnRowHeaderMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.OriginalSource is not UIElement header)
                return;

            // Release mouse capture
            if (header.IsMouseCaptured)
            {
                header.ReleaseMouseCapture();
            }

            // Stop any ongoing selection
            isSelectingCells = false;

            e.Handled = true;
        }

        /// <summary>
        /// Clicking the placeholder's header adds a row. Otherwise the clicked row is selected in
        /// full, replacing the selection unless Ctrl or Shift is held, and the header captures the
        /// mouse so a Shift drag can extend from the anchor set here.
        /// </summary>
        private void OnRowHeaderMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.OriginalSource is not UIElement header) return;
            if (ExtendedDataGridHelpers.GetHeader<DataGridRowHeader>(e) is not DataGridRowHeader rowHeader) return;

            int rowIndex = DataGridRow.GetRowContainingElement(rowHeader).GetIndex();
            if (rowIndex < 0 || rowIndex >= Items.Count) return;

            object item = Items[rowIndex];

            // Check if this is the new item placeholder row
            if (item == System.Windows.Data.CollectionView.NewItemPlaceholder)
            {
                AddNewRowWithDefaults();
                e.Handled = true;
                return;
            }

            bool isCtrl = Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl);
            bool isShift = Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);

            if (!isShift && !isCtrl)
                SelectedCells.Clear();

            SelectAllCellsInRow(item);
            isSelectingCells = true;
            selectionStartCell = new DataGridCellInfo(item, Columns[0]);
            header.CaptureMouse();
            e.Handled = true;
        }

        /// <summary>
        /// A new menu is built on each right-click of a row header, with Insert and Delete only
        /// where allowed. It opens at the mouse and marks the preview handled, but the bubbling
        /// handler still runs because it is registered with handledEventsToo.
        /// </summary>
        private void OnRowHeaderPreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.OriginalSource is not UIElement header) return;

            if (ExtendedDataGridHelpers.GetHeader<DataGridRowHeader>(e) is not DataGridRowHeader rowHeader)
                return;

            ContextMenu contextMenu = new ContextMenu();

            // Insert
            if (CanUserAddRows)
            {
                MenuItem insertRowMenuItem = new MenuItem { Header = "Insert Row" };
                insertRowMenuItem.Click += (_, _) =>
                {
                    DataGridRow row = DataGridRow.GetRowContainingElement(rowHeader);
                    InsertRowBefore(row);
                };
                contextMenu.Items.Add(insertRowMenuItem);
            }

            // Delete
            if (CanUserDeleteRows)
            {
                MenuItem deleteRowsMenuItem = new MenuItem { Header = "Delete Row(s)" };
                deleteRowsMenuItem.Click += (_, _) => OnDeleteRows();
                contextMenu.Items.Add(deleteRowsMenuItem);
            }

            if (contextMenu.Items.Count > 0)
            {
                contextMenu.PlacementTarget = rowHeader;
                contextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.MousePoint;
                contextMenu.IsOpen = true;
                e.Handled = true;
            }
        }

        /// <summary>
        /// When the clicked row is already fully selected, the selection is kept, so Delete Row(s)
        /// acts on all selected rows; otherwise only this row is selected.
        /// </summary>
        private void OnRowHeaderMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Handle selection, NOT context menu
            if (e.OriginalSource is not UIElement header) return;

            if (ExtendedDataGridHelpers.GetHeader<DataGridRowHeader>(e) is not DataGridRowHeader rowHeader)
                return;

            int rowIndex = DataGridRow.GetRowContainingElement(rowHeader).GetIndex();
            if (rowIndex < 0 || rowIndex >= Items.Count)
                return;

            object item = Items[rowIndex];

            bool allSelected = Columns.All(col =>
            {
                var cellInfo = new DataGridCellInfo(item, col);
                return cellInfo.IsValid && SelectedCells.Contains(cellInfo);
            });

            if (!allSelected)
            {
                SelectedCells.Clear();
                SelectAllCellsInRow(item);
            }

            e.Handled = true;
        }

        /// <summary>
        /// Begin batch selection mode - defers highlight message until EndBatchSelection is called.
        /// </summary>
        internal void BeginBatchSelection()
        {
            isBatchSelecting = true;
        }

        /// <summary>
        /// End batch selection mode and publish the highlight message once.
        /// </summary>
        internal void EndBatchSelection()
        {
            isBatchSelecting = false;
            highlightDebouncer?.Trigger();
        }

        /// <summary>
        /// Adds every cell of the column to the current selection; callers clear it first when no
        /// modifier is held. A progress window appears from 100 rows and is disposed when the
        /// method returns. The current cell moves to the first row and a mass edit is marked, so
        /// typing next spreads the value down the column.
        /// </summary>
        internal void SelectAllCellsInColumn(DataGridColumn column)
        {
            int rowCount = Items.Count;
            if (rowCount == 0)
                return;

            // Show progress window if processing many items (threshold: 100 items)
            // For smaller datasets, skip progress to keep UI snappy
            using ProgressWindowManager? progress = rowCount >= 100
                ? ProgressWindowManager.Show()
                : null;

            // Example: 1000 rows give an interval of 50, so status updates run at 0, 50 and so on
            // up to 950, and once more at row 999, for 21 updates.
            int statusUpdateInterval = Math.Max(1, rowCount / 20); // Update status ~20 times max

            // Update status if showing progress
            progress?.UpdateStatus($"Selecting {rowCount} cells...");

            for (int i = 0; i < rowCount; i++)
            {
                object item = Items[i];
                var cellInfo = new DataGridCellInfo(item, column);
                if (cellInfo.IsValid)
                {
                    SelectedCells.Add(cellInfo);
                }

                // Update status message (less frequently to save UI overhead)
                if (i % statusUpdateInterval == 0 || i == rowCount - 1)
                {
                    double progressPercent = ((i + 1) * 100.0) / rowCount;
                    progress?.UpdateStatus($"Selecting {i + 1} of {rowCount} cells... ({progressPercent:0}%)");
                    // Update internal progress
                    progress?.UpdateProgress(progressPercent);
                }
            }

            // Set current cell to the first one in the column
            CurrentCell = new DataGridCellInfo(Items[0], column);

            // Mark for mass edit if user starts typing
            massEditSelectedCells = SelectedCells.ToList();
            isMassEditPending = true;

            // Focus on the first cell to allow immediate editing.
            var firstCell = TryGetCell(new DataGridCellInfo(Items[0], column));
            if (firstCell == null)
                return;

            firstCell.Focus();
        }

        /// <summary>
        /// Presses on the resize grip are left to column resizing. Any edit is ended before the
        /// selection changes, and the column is selected, replacing the selection unless Ctrl or
        /// Shift is held.
        /// </summary>
        private void OnColumnHeaderMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.OriginalSource is not UIElement) return;

            if (ExtendedDataGridHelpers.GetHeader<DataGridColumnHeader>(e) is not DataGridColumnHeader header) return;

            // Check if the click is on the resize grip - if so, don't select
            if (IsOverResizeGrip(e.GetPosition(header), header))
                return;

            DataGridColumn column = header.Column;
            if (Columns.IndexOf(column) < 0) return;

            CancelEditIfEditing();

            bool isCtrl = Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl);
            bool isShift = Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);

            if (!isShift && !isCtrl)
                SelectedCells.Clear();

            isSelectingCells = true;
            SelectAllCellsInColumn(column);
            EndInit();
        }

        /// <summary>
        /// Treats 6 pixels at each edge of a resizable column's header as the grip. Example: for a
        /// 100-pixel header, x at or above 94 or at or below 6 counts.
        /// </summary>
        private static bool IsOverResizeGrip(Point mousePos, DataGridColumnHeader columnHeader)
        {
            // Check if column can be resized
            if (columnHeader.Column == null || !columnHeader.Column.CanUserResize)
                return false;

            // Resize grip is typically 6 pixels wide in DataGrid (right edge for normal, left edge for RTL)
            bool isNearEdge = mousePos.X >= columnHeader.ActualWidth - 6 || mousePos.X <= 6;

            return isNearEdge;
        }

        /// <summary>
        /// Builds a menu for the clicked column: sort entries for IComparable property types and
        /// select or deselect entries for boolean columns. bool implements IComparable, so boolean
        /// columns show sort entries followed by a separator. No menu opens when it would be empty.
        /// </summary>
        private void OnColumnHeaderMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.OriginalSource is not UIElement)
                return;

            if (ExtendedDataGridHelpers.GetHeader<DataGridColumnHeader>(e) is not DataGridColumnHeader columnHeader)
                return;

            DataGridColumn column = columnHeader.Column;

            var contextMenu = new ContextMenu();

            // Add sort options
            LocalColumnDefinition? columnDef = TryGetColumnDefinition(column);
            if (columnDef != null && IsSortableType(columnDef.PropertyType))
            {
                MenuItem sortAscending = new MenuItem { Header = "Sort Ascending" };
                sortAscending.Click += (_, _) => SortDataGrid(column, ascending: true);
                contextMenu.Items.Add(sortAscending);

                MenuItem sortDescending = new MenuItem { Header = "Sort Descending" };
                sortDescending.Click += (_, _) => SortDataGrid(column, ascending: false);
                contextMenu.Items.Add(sortDescending);

                MenuItem resetSort = new MenuItem { Header = "Reset Sort" };
                resetSort.Click += (_, _) => ResetSort();
                contextMenu.Items.Add(resetSort);
            }

            // Add boolean column options
            if (IsBooleanColumn(column))
            {
                contextMenu.Items.Add(new Separator());

                MenuItem selectAll = new MenuItem
                {
                    Header = "Select All"
                };
                selectAll.Click += (_, _) => SelectColumnAndSetBooleanValue(column, value: true);
                contextMenu.Items.Add(selectAll);

                MenuItem deselectAll = new MenuItem
                {
                    Header = "Deselect All"
                };
                deselectAll.Click += (_, _) => SelectColumnAndSetBooleanValue(column, value: false);
                contextMenu.Items.Add(deselectAll);
            }

            // Only show context menu if there are items to display
            if (contextMenu.Items.Count == 0)
                return;

            contextMenu.IsOpen = true;
            e.Handled = true;
        }

        /// <summary>
        /// A selection made only of cells in this column is kept, so only those cells are set;
        /// otherwise the whole column is selected first. Every selected cell of the column then
        /// gets the value.
        /// </summary>
        private void SelectColumnAndSetBooleanValue(DataGridColumn column, bool value)
        {
            CancelEditIfEditing();

            // Only select cells if they're not already selected in this column
            bool alreadySelected = SelectedCells.Count > 0 &&
                                   SelectedCells.All(cell => Equals(cell.Column, column));

            if (!alreadySelected)
            {
                SelectedCells.Clear();
                foreach (object item in Items)
                {
                    var cellInfo = new DataGridCellInfo(item, column);
                    if (cellInfo.IsValid)
                    {
                        SelectedCells.Add(cellInfo);
                    }
                }
            }

            SetSelectedBooleanCellsValue(column, value);
        }


        /// <summary>
        /// Column drag: while a column header holds the capture, every row of each column from the
        /// anchor column to the hovered one is selected. Scrolling to the first row in the hovered
        /// column keeps that column visible horizontally.
        /// </summary>
        private void OnColumnHeaderMouseMove(object sender, MouseEventArgs e)
        {
            if (e.OriginalSource is not DataGridColumnHeader header) return;
            if (!isSelectingCells || !header.IsMouseCaptured) return;

            HitTestResult? hitTest = VisualTreeHelper.HitTest(this, e.GetPosition(this));
            if (hitTest == null) return;

            DataGridColumnHeader hoveredColumnHeader = hitTest.VisualHit.FindVisualParent<DataGridColumnHeader>();

            if (hoveredColumnHeader?.Column == null) return;

            DataGridColumn hoveredColumn = hoveredColumnHeader.Column;
            int hoveredColumnIndex = Columns.IndexOf(hoveredColumn);
            if (hoveredColumnIndex < 0) return;

            if (selectionStartCell.IsValid)
            {
                int startColumnIndex = Columns.IndexOf(selectionStartCell.Column);

                // Select cells in the column range using column indices
                SelectCellRangeByColumns(startColumnIndex, hoveredColumnIndex);
            }

            if (Items.Count > 0)
                ScrollIntoView(Items[0], hoveredColumn);
        }

        /// <summary>
        /// Example: anchor column 3 and hovered column 1 select columns 1 through 3 for every item;
        /// out-of-range column indices are skipped.
        /// </summary>
        private void SelectCellRangeByColumns(int startColumnIndex, int endColumnIndex)
        {
            SelectedCells.Clear();

            int minColumn = Math.Min(startColumnIndex, endColumnIndex);
            int maxColumn = Math.Max(startColumnIndex, endColumnIndex);

            // Select all rows in the column range
            foreach (object item in Items)
            {
                for (int colIndex = minColumn; colIndex <= maxColumn; colIndex++)
                {
                    if (colIndex >= 0 && colIndex < Columns.Count)
                    {
                        DataGridColumn column = Columns[colIndex];
                        var cellInfo = new DataGridCellInfo(item, column);
                        if (cellInfo.IsValid)
                        {
                            SelectedCells.Add(cellInfo);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles releases only when the column header itself is the original source, then ends
        /// the column drag.
        /// </summary>
        private void OnColumnHeaderMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.OriginalSource is not DataGridColumnHeader header) return;

            // Release mouse capture
            if (header.IsMouseCaptured)
            {
                header.ReleaseMouseCapture();
            }

            // Stop any ongoing selection
            isSelectingCells = false;

            e.Handled = true;
        }

        /// <summary>
        /// Carries the source list, the clamped insertion index and the column offset from the
        /// paste entry point to the insertion step.
        /// </summary>
        private readonly record struct ClipboardPasteContext(IList ItemsSource, int InsertionIndex, int ColumnOffset);

        /// <summary>
        /// Debouncer callback; sends the selection as it stands when the debounce fires, not as it
        /// was when triggered.
        /// </summary>
        private void PublishHighlightMessage()
        {
            selectionHighlightHandler.PublishHighlightMessage(this, SelectedCells);
        }

        /// <summary>
        /// Removes both a custom comparer and sort descriptions from the default view, refreshes
        /// it, and clears every column's sort arrow, so rows return to source order.
        /// </summary>
        internal void ResetSort()
        {
            CancelEditIfEditing();

            ICollectionView defaultView = CollectionViewSource.GetDefaultView(ItemsSource);

            if (defaultView is ListCollectionView listCollectionView)
            {
                listCollectionView.CustomSort = null;
            }

            defaultView.SortDescriptions.Clear();
            defaultView.Refresh();

            foreach (DataGridColumn col in Columns)
            {
                col.SortDirection = null;
            }
        }

        /// <summary>
        /// Sorts only columns whose definition type is comparable, after ending any edit. The view
        /// is sorted, not the source list, and only the chosen column shows a sort arrow
        /// afterwards.
        /// </summary>
        internal void SortDataGrid(DataGridColumn column, bool ascending)
        {
            if (column == null || ItemsSource == null) return;

            int columnIndex = Columns.IndexOf(column);
            if (columnIndex < 0 || columnIndex >= columnDefinitions.Count) return;

            LocalColumnDefinition columnDef = columnDefinitions[columnIndex];
            if (!IsSortableType(columnDef.PropertyType)) return;

            CancelEditIfEditing();

            ICollectionView defaultView = CollectionViewSource.GetDefaultView(ItemsSource);

            // Check if this is a ListCollectionView that supports custom sorting
            if (defaultView is ListCollectionView listCollectionView)
            {
                // Use custom sort implementation that doesn't trigger RefreshOverride
                listCollectionView.CustomSort = new PropertyComparer(columnDef.PropertyName, ascending);
            }
            else
            {
                // Fallback to standard sort descriptions
                defaultView.SortDescriptions.Clear();
                defaultView.SortDescriptions.Add(new SortDescription(columnDef.PropertyName,
                    ascending ? ListSortDirection.Ascending : ListSortDirection.Descending));
                defaultView.Refresh();
            }

            // Update sort direction indicator on columns
            foreach (DataGridColumn col in Columns)
            {
                col.SortDirection = null;
            }

            column.SortDirection = ascending ? ListSortDirection.Ascending : ListSortDirection.Descending;
        }

        /// <summary>
        /// Compares items by one property read through reflection. The property is looked up on x's
        /// runtime type and also read from y. Nulls come first in ascending order, and descending
        /// order is produced by negating the result.
        /// </summary>
        internal sealed class PropertyComparer : IComparer
        {
            private readonly string propertyName;
            private readonly bool ascending;

            public PropertyComparer(string propertyName, bool ascending)
            {
                this.propertyName = propertyName;
                this.ascending = ascending;
            }

            public int Compare(object x, object y)
            {
                // Reference equality short-circuits identical items, including two nulls.
                if (x == y) return 0;
                if (x == null) return ascending ? -1 : 1;
                if (y == null) return ascending ? 1 : -1;

                PropertyInfo? prop = x.GetType().GetProperty(propertyName);
                object xValue = prop?.GetValue(x);
                object yValue = prop?.GetValue(y);

                int result = CompareValues(xValue, yValue);
                return ascending ? result : -result;
            }

            /// <summary>
            /// Null values sort before any value. IComparable is tried first; when it throws
            /// ArgumentException for mixed types, the values are compared as strings under the
            /// current culture. Example: int 3 against string "10" compares "3" with "10".
            /// </summary>
            private static int CompareValues(object x, object y)
            {
                if (x == null && y == null) return 0;
                if (x == null) return -1;
                if (y == null) return 1;

                // For IComparable types (most common case)
                if (x is IComparable comparable)
                {
                    try
                    {
                        return comparable.CompareTo(y);
                    }
                    catch (ArgumentException) { /* Different types, fall through */ }
                }

                // For different types, compare by string representation
                return string.Compare(x.ToString(), y.ToString(), StringComparison.CurrentCulture);
            }
        }

        /// <summary>
        /// Cell of a column can be sorted if it implements IComparable.
        /// </summary>
        internal static bool IsSortableType(Type type)
        {
            Type underlyingType = Nullable.GetUnderlyingType(type) ?? type;
            return typeof(IComparable).IsAssignableFrom(underlyingType);
        }

        /// <summary>
        /// The context menu Delete item clears selected cell values; removing rows is done through
        /// the row header menu.
        /// </summary>
        private void OnDeleteMenuItemClick(object s, RoutedEventArgs e)
        {
            OnClearCells();
        }

        private void OnFocusModeMenuItemClick(object s, RoutedEventArgs e)
        {
            ToggleFocusMode();
        }
    }
}
