/*
 * Shows a table concept in a grid. The table's visible columns become column definitions, or row
 * definitions when the table is flipped, and the data source items plus any total rows become
 * ItemsSource. The table is rebuilt when the concept changes, when the number format changes, and
 * when a refresh message names this exact table. Every cell is formatted through one shared
 * converter. Its number formatter is taken from the current workspace at construction and replaced
 * on each format message.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;
using GALDALOR.Sesam.Commons.ConceptCore.ConceptModel;
using GALDALOR.Sesam.Commons.PresentationCore;
using PropertyTools.Wpf;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Views
{
  /// <summary>
  /// A view for a table concept.
  /// </summary>
  public class TableViewModel : DocumentViewModel
  {
    #region enums

    /// <summary>
    /// Keys for localized strings.
    /// </summary>
    public enum LocalizationKeys
    {
      Title
    }
    #endregion

    private System.Collections.IList itemsSource;
    /// <summary>
    /// Created on first access and then kept; UpdateTableView clears these collections in place
    /// instead of replacing them.
    /// </summary>
    private ObservableCollection<ColumnDefinition> dataGridColumns;
    private ObservableCollection<RowDefinition> dataGridRows;
    private System.Collections.IList headers;

    /// <summary>
    /// This one instance is handed to every column and row definition, so replacing its number
    /// formatter affects every cell.
    /// </summary>
    private readonly TableViewValueConverter converter = new TableViewValueConverter();

    public TableViewModel(
      ILocalizationService localizationService,
      IEventAggregator eventAggregator,
      IViewManager viewManager,
      IWorkspaceService workspaceService, 
      IDispatcherService dispatcherService, 
      IDialogService dialogService, 
      IMessageBoxService messageBoxService,
      GALDALOR.Commons.ModelCore.IUndoRedoService undoRedoService)
        : base(localizationService, viewManager, eventAggregator)
    {
      this.DispatcherService = dispatcherService;
      this.DialogService = dialogService;
      this.MessageBoxService = messageBoxService;
      this.UndoRedoService = undoRedoService;
      this.Title = this.GetLocalizedString(LocalizationKeys.Title);

      this.Subscribe<RefreshTableViewMessage>(this.HandleRefreshTableView);

      this.Subscribe<NumberFormatChangedMessage>(this.HandleNumberFormatChanged);
      // If the current workspace is not a WorkspaceBase, the converter keeps the formatter it
      // started with.
      this.InitializeNumberFormat(workspaceService.GetCurrentWorkspace());
    }

    public IDialogService DialogService { get; }
    public IMessageBoxService MessageBoxService { get; }
    public GALDALOR.Commons.ModelCore.IUndoRedoService UndoRedoService { get; }
    private IDispatcherService DispatcherService { get; }

    public System.Collections.IList ItemsSource
    {
      get
      {
        return this.itemsSource;
      }
      set
      {
        SetValue(ref this.itemsSource, value, nameof(ItemsSource));
      }
    }

    public ObservableCollection<ColumnDefinition> DataGridColumns
    {
      get
      {
        return this.dataGridColumns ?? (this.dataGridColumns = new ObservableCollection<ColumnDefinition>());
      }
    }

    public IEnumerable<object> Columns
    {
      get
      {
        return this.dataGridColumns;
      }
    }

    public ObservableCollection<RowDefinition> DataGridRows
    {
      get
      {
        return this.dataGridRows ?? (this.dataGridRows = new ObservableCollection<RowDefinition>());
      }
    }

    public IEnumerable<object> Rows
    {
      get
      {
        return this.dataGridRows;
      }
    }

    public System.Collections.IList Headers
    {
      get
      {
        return this.headers ?? (this.headers = new System.Collections.Generic.List<string>());
      }
    }

    public TableViewValueConverter Converter
    {
      get
      {
        return this.converter;
      }
    }

    /// <summary>
    /// The title becomes the concept's name, or the localized default when there is no concept, and
    /// the grid is rebuilt whatever the concept's type.
    /// </summary>
    protected override void OnConceptChanged(IConcept oldValue, IConcept newValue)
    {
      base.OnConceptChanged(oldValue, newValue);
      this.Title = this.Concept != null ? this.Concept.Name : this.GetLocalizedString(LocalizationKeys.Title);
      this.UpdateTableView();
    }

    private void UpdateTableView()
    {
      // Everything is reset first, so a concept that is not a table, or a table with no items,
      // leaves an empty grid.
      this.DataGridColumns.Clear();
      this.DataGridRows.Clear();
      this.Headers.Clear();
      this.ItemsSource = null;

      var table = this.Concept as ITable;

      if (table == null)
      {
        this.ItemsSource = null;

        return;
      }

      var dataSource = table.GetActualDataSource();

      if (dataSource?.Items == null)
      {
        this.ItemsSource = null;

        return;
      }

      // Only columns that pass IsColumnVisible produce a definition.
      var columns = table.GetColumns().Where(this.IsColumnVisible);

      foreach (var column in columns)
      {
        if (table.IsFlipped)
        {
          // In the flipped layout each column becomes a row. MaxLength is the column width
          // truncated to an int, so 120.7 gives 120, and a missing width falls back to
          // GridLength.Auto.Value, which is 1.
          this.DataGridRows.Add(new RowDefinition { Header = column.GetFormattedHeader(), PropertyName = column.PropertyName, HorizontalAlignment = HorizontalAlignment.Left, MaxLength = (int)(column.Width ?? GridLength.Auto.Value), Converter = this.Converter, ConverterParameter = column, IsReadOnly = true });
        }
        else
        {
          // In the normal layout the width is in pixels when set, otherwise Auto, and Headers is
          // only filled in this branch.
          this.DataGridColumns.Add(new ColumnDefinition { Header = column.GetFormattedHeader(), PropertyName = column.PropertyName, Width = column.Width.HasValue ? new GridLength(column.Width.Value) : GridLength.Auto, Converter = this.Converter, ConverterParameter = column, IsReadOnly = true });
          this.Headers.Add(column.GetFormattedHeader());
        }
      }

      var items = dataSource.Items;
      // Total rows are appended after the regular items in one materialized list. For example, 10
      // items and 1 total give 11 rows. Later changes to the source are not seen until the next
      // rebuild.
      this.ItemsSource = dataSource.TotalItems != null ? items.Cast<object>().Concat(dataSource.TotalItems.Cast<object>()).ToList() : items.Cast<object>().ToList();
    }

    private void HandleNumberFormatChanged(NumberFormatChangedMessage message)
    {
      // The formatter is replaced first and then the grid is rebuilt, so existing cells are
      // formatted again with the new settings.
      this.converter.NumberFormatter = new DoubleFormatter(message.ShowScientificNotationGreaterThanOrEqualTo, message.ShowScientificNotationLessThan, message.NumberOfDigits);
      this.UpdateTableView();
    }

    private void InitializeNumberFormat(IWorkspace theWorkspace)
    {
      if (theWorkspace is ConceptCore.WorkspaceBase workspace)
      {
        this.converter.NumberFormatter = new DoubleFormatter(workspace.ShowScientificNotationGreaterThanOrEqualTo, workspace.ShowScientificNotationLessThan, workspace.NumberOfDigits);
      }
    }

    private bool IsColumnVisible(ITableColumn column)
    {
      // A column is hidden when its DataField is null, empty or whitespace, or exactly "Splitter",
      // compared case-sensitively.
      return !string.IsNullOrWhiteSpace(column.DataField) && !string.Equals(column.DataField, "Splitter");
    }

    private void HandleRefreshTableView(RefreshTableViewMessage msg)
    {
      // Tables are compared by reference, so refreshes for other tables are ignored. Invoke runs
      // the rebuild on the dispatcher thread before returning.
      if (msg.Table != null && msg.Table == this.Concept)
      {
        this.DispatcherService.Invoke(this.UpdateTableView);
      }
    }
  }
}
