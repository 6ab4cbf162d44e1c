// Stand-in for PropertyTools.Wpf's DataGrid control (see PropertyTools.csproj), written from its callers:
// headers and cells laid out in a WPF Grid; a cell's edit control replaces its display control on a double click.
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using PropertyTools.DataAnnotations;
using WpfGrid = System.Windows.Controls.Grid;

namespace PropertyTools.Wpf
{
    public class DataGrid : Control
    {
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register(nameof(ItemsSource), typeof(IList), typeof(DataGrid), new PropertyMetadata(null, (d, e) => ((DataGrid)d).OnItemsSourceChanged(e.OldValue as IEnumerable)));
        public static readonly DependencyProperty ColumnHeadersSourceProperty =
            DependencyProperty.Register(nameof(ColumnHeadersSource), typeof(IEnumerable), typeof(DataGrid), new PropertyMetadata(null, (d, e) => ((DataGrid)d).UpdateGridContent()));
        public static readonly DependencyProperty RowHeadersSourceProperty =
            DependencyProperty.Register(nameof(RowHeadersSource), typeof(IEnumerable), typeof(DataGrid), new PropertyMetadata(null, (d, e) => ((DataGrid)d).UpdateGridContent()));
        public static readonly DependencyProperty CurrentCellProperty =
            DependencyProperty.Register(nameof(CurrentCell), typeof(CellRef), typeof(DataGrid), new FrameworkPropertyMetadata(default(CellRef), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public static readonly DependencyProperty SelectionCellProperty =
            DependencyProperty.Register(nameof(SelectionCell), typeof(CellRef), typeof(DataGrid), new FrameworkPropertyMetadata(default(CellRef), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        private readonly WpfGrid sheet = new();
        private FrameworkElement editor;

        public DataGrid()
        {
            // The template is built here in code as a bare ScrollViewer that OnApplyTemplate fills
            // with the sheet. The library's DataGrid takes its look from a theme style instead, so
            // restyling or retemplating the control has no counterpart in this stub.
            Template = new ControlTemplate(typeof(DataGrid)) { VisualTree = new FrameworkElementFactory(typeof(ScrollViewer), "PART_Scroll") };
            SheetContextMenu = new ContextMenu();
            SheetContextMenu.Items.Add(new MenuItem { Header = "Copy", Command = ApplicationCommands.Copy });
            SheetContextMenu.Items.Add(new MenuItem { Header = "Paste", Command = ApplicationCommands.Paste });
            sheet.ContextMenu = SheetContextMenu;
            sheet.MouseLeftButtonDown += (_, e) => OnSheetMouseDown(e);
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Copy, (_, _) => Clipboard.SetText(ToCsv(GetSelectionRange(), ClipboardSeparator, false)), (_, e) => e.CanExecute = CanCopy));
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Paste, (_, _) => PasteOverride(), (_, e) => e.CanExecute = Clipboard.ContainsText()));
            Loaded += (_, _) => UpdateGridContent();
        }

        public IList ItemsSource { get => (IList)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public IEnumerable ColumnHeadersSource { get => (IEnumerable)GetValue(ColumnHeadersSourceProperty); set => SetValue(ColumnHeadersSourceProperty, value); }
        public IEnumerable RowHeadersSource { get => (IEnumerable)GetValue(RowHeadersSourceProperty); set => SetValue(RowHeadersSourceProperty, value); }
        public CellRef CurrentCell { get => (CellRef)GetValue(CurrentCellProperty); set => SetValue(CurrentCellProperty, value); }
        public CellRef SelectionCell { get => (CellRef)GetValue(SelectionCellProperty); set => SetValue(SelectionCellProperty, value); }
        public string ColumnHeadersFormatString { get; set; }
        public string RowHeadersFormatString { get; set; }
        public Collection<ColumnDefinition> ColumnDefinitions { get; } = new();
        public Collection<RowDefinition> RowDefinitions { get; } = new();
        public IDataGridOperator Operator { get; set; }
        public IDataGridControlFactory ControlFactory { get; set; } = new DataGridControlFactory();
        public ICellDefinitionFactory CellDefinitionFactory { get; set; } = new CellDefinitionFactory();
        public ICollectionView CollectionView { get; private set; }
        public ContextMenu SheetContextMenu { get; set; }
        public string ClipboardSeparator { get; set; } = "\t";
        public IComparer CustomSort { get; set; }
        /// <summary>
        /// CreateItem, MultiChangeInChangedColumnOnly, the row and column context menus, the
        /// easy-insert switches, RowHeaderWidth and WrapItems are only stored in this stub, and
        /// nothing here reads them. In the library's grid they steer inserting, multi-cell edits
        /// and layout.
        /// </summary>
        public Func<object> CreateItem { get; set; }
        public bool MultiChangeInChangedColumnOnly { get; set; }
        public ContextMenu ColumnsContextMenu { get; set; }
        public ContextMenu RowsContextMenu { get; set; }
        public bool IsEasyInsertByKeyboardEnabled { get; set; }
        public bool IsEasyInsertByMouseEnabled { get; set; }
        public GridLength RowHeaderWidth { get; set; } = GridLength.Auto;
        public bool WrapItems { get; set; }

        /// <summary>The items of the selected rows (or columns).</summary>
        public IEnumerable SelectedItems
        {
            get
            {
                var range = GetSelectionRange();
                var (from, to) = ItemsInRows ? (range.TopRow, range.BottomRow) : (range.LeftColumn, range.RightColumn);
                for (var i = from; i <= to; i++)
                {
                    var index = Operator?.GetItemsSourceIndex(i) ?? i;
                    if (ItemsSource != null && index >= 0 && index < ItemsSource.Count) yield return ItemsSource[index];
                }
            }
        }

        protected bool HasValidSelection() => Rows > 0 && Columns > 0 && CurrentCell.Row < Rows && CurrentCell.Column < Columns;

        /// <summary>The clipboard's text table, rows by columns; null when it holds no text.</summary>
        protected object[,] GetClipboardData()
        {
            if (!Clipboard.ContainsText()) return null;
            var lines = Clipboard.GetText().Replace("\r", string.Empty).TrimEnd('\n').Split('\n');
            var cells = lines.Select(l => l.Split(ClipboardSeparator)).ToArray();
            var data = new object[cells.Length, cells.Max(c => c.Length)];
            for (var i = 0; i < cells.Length; i++)
            {
                for (var j = 0; j < cells[i].Length; j++) data[i, j] = cells[i][j];
            }
            return data;
        }
        public bool AutoGenerateColumns { get; set; } = true;
        public bool ItemsInRows { get; set; } = true;
        public bool CanInsert { get; set; } = true;
        public bool CanDelete { get; set; } = true;
        public bool AutoInsert { get; set; }
        public bool CanCopy { get; set; } = true;
        /// <summary>
        /// IsMoveAfterEnterEnabled, InputDirection, AutoInsert and the CanInsert and CanDelete
        /// flags have no effect here. This stub handles no keys and never adds or removes rows or
        /// columns, unlike the library's grid, which moves, inserts and deletes while editing.
        /// </summary>
        public bool IsMoveAfterEnterEnabled { get; set; } = true;
        public InputDirection InputDirection { get; set; } = InputDirection.Vertical;
        protected virtual bool CanInsertColumns => CanInsert && !ItemsInRows;
        protected virtual bool CanDeleteColumns => CanDelete && !ItemsInRows;

        public int Rows => ItemsInRows ? Items.Count : RowDefinitions.Count;
        public int Columns => ItemsInRows ? Math.Max(ColumnDefinitions.Count, ItemsSource is IList l && TypeHelper.IsIListIList(l.GetType()) ? l.OfType<IList>().Select(i => i.Count).DefaultIfEmpty().Max() : 0) : Items.Count;
        private IList Items => ItemsSource as IList ?? (IList)ItemsSource?.Cast<object>().ToList() ?? new ArrayList();

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (GetTemplateChild("PART_Scroll") is ScrollViewer sv)
            {
                sv.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
                sv.Content = sheet;
            }
        }

        protected virtual IDataGridOperator CreateOperator() =>
            ItemsSource != null && TypeHelper.IsIListIList(ItemsSource) ? new ListListOperator(this) : new DataGridOperator(this);

        private void OnItemsSourceChanged(IEnumerable old)
        {
            if (old is INotifyCollectionChanged o) o.CollectionChanged -= OnCollectionChanged;
            if (ItemsSource is INotifyCollectionChanged n) n.CollectionChanged += OnCollectionChanged;
            CollectionView = ItemsSource == null ? null : CollectionViewSource.GetDefaultView(ItemsSource);
            if (CollectionView is ListCollectionView lcv && CustomSort != null) lcv.CustomSort = CustomSort;
            Operator = CreateOperator();
            if (AutoGenerateColumns && ItemsInRows && ColumnDefinitions.Count == 0 && TypeHelper.GetItemType(ItemsSource) is { } t && !TypeHelper.IsIListIList(ItemsSource))
            {
                foreach (PropertyDescriptor pd in TypeDescriptor.GetProperties(t))
                {
                    if (pd.IsBrowsable) ColumnDefinitions.Add(new ColumnDefinition { PropertyName = pd.Name, Header = pd.DisplayName });
                }
            }
            UpdateGridContent();
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => UpdateGridContent();

        /// <summary>Lays out the headers and one display control per cell.</summary>
        public void UpdateGridContent()
        {
            sheet.Children.Clear();
            sheet.RowDefinitions.Clear();
            sheet.ColumnDefinitions.Clear();
            editor = null;
            if (Operator == null) return;
            int rows = Rows, columns = Columns;
            for (var c = 0; c <= columns; c++) sheet.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition { Width = c > 0 && c - 1 < ColumnDefinitions.Count ? ColumnDefinitions[c - 1].Width : GridLength.Auto });
            for (var r = 0; r <= rows; r++) sheet.RowDefinitions.Add(new System.Windows.Controls.RowDefinition { Height = GridLength.Auto });
            for (var c = 0; c < columns; c++) AddHeader(0, c + 1, GetHeader(ColumnHeadersSource, ColumnDefinitions, c, ColumnHeadersFormatString));
            for (var r = 0; r < rows; r++) AddHeader(r + 1, 0, GetHeader(RowHeadersSource, RowDefinitions, r, RowHeadersFormatString));
            for (var r = 0; r < rows; r++)
            {
                for (var c = 0; c < columns; c++)
                {
                    var control = ControlFactory.CreateDisplayControl(CellDefinitionFactory.CreateCellDefinition(Operator.CreateCellDescriptor(new CellRef(r, c))));
                    if (control == null) continue;
                    WpfGrid.SetRow(control, r + 1);
                    WpfGrid.SetColumn(control, c + 1);
                    sheet.Children.Add(control);
                }
            }
        }

        private static object GetHeader(IEnumerable source, IList definitions, int index, string format)
        {
            var header = source?.Cast<object>().ElementAtOrDefault(index) ?? (index < definitions.Count ? ((PropertyDefinition)definitions[index]).Header : null) ?? index + 1;
            return format == null ? header : string.Format(CultureInfo.CurrentCulture, format.Contains('{') ? format : "{0:" + format + "}", header);
        }

        private void AddHeader(int row, int column, object header)
        {
            var b = new Border { BorderThickness = new Thickness(0, 0, 1, 1), BorderBrush = System.Windows.Media.Brushes.LightGray, Child = new TextBlock { Text = Convert.ToString(header, CultureInfo.CurrentCulture), Margin = new Thickness(4, 0, 4, 0) } };
            WpfGrid.SetRow(b, row);
            WpfGrid.SetColumn(b, column);
            sheet.Children.Add(b);
        }

        private void OnSheetMouseDown(MouseButtonEventArgs e)
        {
            var p = e.GetPosition(sheet);
            int row = -1, column = -1;
            double y = 0, x = 0;
            for (var r = 0; r < sheet.RowDefinitions.Count && y <= p.Y; r++) { y += sheet.RowDefinitions[r].ActualHeight; row = r - 1; }
            for (var c = 0; c < sheet.ColumnDefinitions.Count && x <= p.X; c++) { x += sheet.ColumnDefinitions[c].ActualWidth; column = c - 1; }
            if (row < 0 || column < 0) return;
            var cell = new CellRef(row, column);
            if (Keyboard.Modifiers != ModifierKeys.Shift) CurrentCell = cell;
            SelectionCell = cell;
            // A double click is the only way this stub opens an editor. There is no key handling
            // at all, so typing, arrow keys, Enter and Escape do nothing unless a caller uses
            // ChangeCurrentCell or TrySetCellValue.
            if (e.ClickCount == 2) OpenEditor(cell);
        }

        private void OpenEditor(CellRef cell)
        {
            var d = CellDefinitionFactory.CreateCellDefinition(Operator.CreateCellDescriptor(cell));
            editor = ControlFactory.CreateEditControl(d);
            if (editor == null) return;
            WpfGrid.SetRow(editor, cell.Row + 1);
            WpfGrid.SetColumn(editor, cell.Column + 1);
            sheet.Children.Add(editor);
            editor.Focus();
            // The edit is committed only when the editor loses focus, and there is no way to
            // cancel it. The rebuild that follows discards the editor along with every other cell
            // control.
            editor.LostFocus += (_, _) =>
            {
                if (editor is TextBox t) t.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
                UpdateGridContent();
            };
        }

        public CellRange GetSelectionRange() => new(CurrentCell, SelectionCell);

        public void ChangeCurrentCell(int deltaColumns, int deltaRows)
        {
            var row = Math.Clamp(CurrentCell.Row + deltaRows, 0, Math.Max(0, Rows - 1));
            var column = Math.Clamp(CurrentCell.Column + deltaColumns, 0, Math.Max(0, Columns - 1));
            CurrentCell = SelectionCell = new CellRef(row, column);
        }

        public bool TrySetCellValue(CellRef cell, object value)
        {
            var ok = Operator?.TrySetCellValue(cell, value) ?? false;
            if (ok) UpdateGridContent();
            return ok;
        }

        public object GetCellValue(CellRef cell) => Operator?.GetCellValue(cell);

        protected virtual string FormatCellString(CellRef cell, object value) => Convert.ToString(value, CultureInfo.CurrentCulture) ?? string.Empty;

        /// <summary>The cells of a range as text, one line a row.</summary>
        public string ToCsv(CellRange range, string separator, bool includeHeaders = false)
        {
            var sb = new StringBuilder();
            if (includeHeaders)
            {
                sb.AppendLine(string.Join(separator, Enumerable.Range(range.LeftColumn, range.RightColumn - range.LeftColumn + 1).Select(c => Convert.ToString(GetHeader(ColumnHeadersSource, ColumnDefinitions, c, ColumnHeadersFormatString), CultureInfo.CurrentCulture))));
            }
            for (var r = range.TopRow; r <= range.BottomRow; r++)
            {
                sb.AppendLine(string.Join(separator, Enumerable.Range(range.LeftColumn, range.RightColumn - range.LeftColumn + 1).Select(c => FormatCellString(new CellRef(r, c), GetCellValue(new CellRef(r, c))))));
            }
            return sb.ToString().TrimEnd('\r', '\n');
        }

        /// <summary>Pastes the clipboard's text table from the current cell on.</summary>
        protected virtual void PasteOverride()
        {
            // Pasting writes each clipboard cell from the current cell on and never grows the
            // grid. A cell that falls outside the items goes to TrySetCellValue like any other, so
            // it is not inserted here even when AutoInsert is set.
            var data = GetClipboardData();
            for (var i = 0; i < (data?.GetLength(0) ?? 0); i++)
            {
                for (var j = 0; j < data.GetLength(1); j++)
                {
                    if (data[i, j] != null) Operator?.TrySetCellValue(new CellRef(CurrentCell.Row + i, CurrentCell.Column + j), data[i, j]);
                }
            }
            UpdateGridContent();
        }
    }

    /// <summary>The grid's row and column commands (context menus).</summary>
    public static class DataGridCommands
    {
        public static readonly RoutedCommand InsertRows = new(nameof(InsertRows), typeof(DataGridCommands));
        public static readonly RoutedCommand DeleteRows = new(nameof(DeleteRows), typeof(DataGridCommands));
        public static readonly RoutedCommand InsertColumns = new(nameof(InsertColumns), typeof(DataGridCommands));
        public static readonly RoutedCommand DeleteColumns = new(nameof(DeleteColumns), typeof(DataGridCommands));
        public static readonly RoutedCommand SortAscending = new(nameof(SortAscending), typeof(DataGridCommands));
        public static readonly RoutedCommand SortDescending = new(nameof(SortDescending), typeof(DataGridCommands));
        public static readonly RoutedCommand ClearSort = new(nameof(ClearSort), typeof(DataGridCommands));
    }

    /// <summary>Picks a colour (a text box holding the colour's text).</summary>
    public class ColorPicker : TextBox
    {
        public static readonly DependencyProperty SelectedColorProperty =
            DependencyProperty.Register(nameof(SelectedColor), typeof(System.Windows.Media.Color?), typeof(ColorPicker), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((ColorPicker)d).Text = e.NewValue?.ToString()));

        /// <summary>
        /// This stub is a plain text box whose text is parsed into SelectedColor when it loses
        /// focus. The library's ColorPicker offers a drop-down palette instead.
        /// ColorConverter.ConvertFromString throws on text it cannot read.
        /// </summary>
        public ColorPicker() => LostFocus += (_, _) =>
        {
            if (System.Windows.Media.ColorConverter.ConvertFromString(Text) is System.Windows.Media.Color c) SelectedColor = c;
        };

        public System.Windows.Media.Color? SelectedColor { get => (System.Windows.Media.Color?)GetValue(SelectedColorProperty); set => SetValue(SelectedColorProperty, value); }
    }
}
