/*
 * Validates a TextBox cell edit as it ends in an ExtendedDataGrid: the edited text is pushed to
 * its source, and if that raises a validation error the bound property is set back to its empty
 * value through reflection. CommitAndValidateCell drives this and calls ResetCellValueToDefault.
 * The reset matches a column to the grid's columnDefinitions by index, so Columns and
 * columnDefinitions must stay in the same order.
 */
using System;
using System.Reflection;
using GALDALOR.Sesam.Commons.Quantities;
using PropertyTools.Wpf;

namespace GALDALOR.Sesam.Commons.Workbench.UI
{
  /// <summary>
  /// Local cell validator for logic that doesn't require exposing internal types.
  /// </summary>
  internal sealed class ExtendedDataGridCellValidator
  {
    /// <summary>
    /// Grid whose Columns and columnDefinitions the reset uses to find the property behind a cell.
    /// </summary>
    private readonly ExtendedDataGrid dataGrid;

    public ExtendedDataGridCellValidator(ExtendedDataGrid dataGrid)
    {
      this.dataGrid = dataGrid ?? throw new ArgumentNullException(nameof(dataGrid));
    }

    /// <summary>
    /// Handles the edit-ending logic for TextBox edit types, validating and resetting if needed.
    /// </summary>
    public void CommitAndValidateCell(System.Windows.Controls.DataGridCellEditEndingEventArgs e)
    {
      // The editing element may be the TextBox itself or a template that contains one deeper in
      // its visual tree.
      System.Windows.Controls.TextBox tb = e.EditingElement as System.Windows.Controls.TextBox
        ?? ExtendedDataGridHelpers.FindVisualChild<System.Windows.Controls.TextBox>(e.EditingElement);
      if (tb == null) return;
      System.Windows.Data.BindingExpression be = tb.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty);
      if (be == null) return;
      // Only Explicit bindings are pushed here, because with any other trigger the binding updates
      // the source by itself.
      if (be.ParentBinding.UpdateSourceTrigger != System.Windows.Data.UpdateSourceTrigger.Explicit) return;
      be.UpdateSource();
      if (be.HasValidationError || be.HasError)
      {
        // Clears the error state so the cell does not stay marked invalid once the value is reset.
        System.Windows.Controls.Validation.ClearInvalid(be);
        System.Windows.Controls.DataGridCellInfo cell = new System.Windows.Controls.DataGridCellInfo(e.Row.Item, e.Column);
        ResetCellValueToDefault(cell);
        // Re-reads the reset property so the TextBox shows the empty value instead of the rejected
        // text.
        be.UpdateTarget();
      }
    }

    /// <summary>
    /// Sets the cell value to the default (empty) for its property.
    /// </summary>
    public void ResetCellValueToDefault(System.Windows.Controls.DataGridCellInfo cell)
    {
      object item = cell.Item;
      int colIndex = dataGrid.Columns.IndexOf(cell.Column);
      // A column with no matching definition is left unchanged.
      if (colIndex < 0 || colIndex >= dataGrid.columnDefinitions.Count) return;
      LocalColumnDefinition cd = dataGrid.columnDefinitions[colIndex];
      PropertyInfo prop = item.GetType().GetProperty(cd.PropertyName);
      if (prop == null || !prop.CanWrite) return;
      Type propType = cd.PropertyType;
      // For example, an int property gets 0, while an int? or a string property gets null.
      object emptyValue = propType.IsValueType && Nullable.GetUnderlyingType(propType) == null
          ? Activator.CreateInstance(propType)
          : null;
      // Setter exceptions are swallowed so that ending the edit does not fail; the property then
      // keeps its previous value.
      try
      {
        prop.SetValue(item, emptyValue);
      }
      catch (Exception) { }
    }
  }
}
