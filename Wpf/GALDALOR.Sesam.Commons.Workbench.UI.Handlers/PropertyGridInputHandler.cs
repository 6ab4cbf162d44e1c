/*
 * Writes a picked point or part selection into the property-grid control that was last given
 * focus. SetFocus records the control and its property item, and the handlers act on that pair. A
 * TextBox gets formatted text, which is pushed through its binding before focus moves on. A
 * CustomDataGrid gets the value in its current cell, optionally in a newly inserted row, and then
 * advances to the next cell. The value written depends on the cell's property type and on whether
 * the property carries a coordinate selection attribute.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Globalization;
using OBBEBEX.Sigma.ConceptCore.DataAnnotations;
using GALDALOR.Sesam.Commons.PresentationCore;
using GALDALOR.Sesam.Commons.Quantities;
using GALDALOR.Sesam.Commons.ConceptCore;
using PropertyTools.Wpf;
using Length = QuantityTypes.Length;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Handlers;

public class PropertyGridInputHandler : IPropertyGridInputHandler
{
    /// <summary>
    /// Both stay set until the next SetFocus; nothing here clears them, so a pick always goes to
    /// the last recorded control.
    /// </summary>
    private FrameworkElement? focusedControl;
    private PropertyItem? focusedPropertyItem;
    /// <summary>
    /// Off until HandleAutoAddRowSettingChanged enables it; ShouldInsertRow checks it before any
    /// row is inserted.
    /// </summary>
    private bool autoAddRowAfterPointSelection;

    public void SetFocus(FrameworkElement control, PropertyItem propertyItem)
    {
        focusedControl = control;
        focusedPropertyItem = propertyItem;
    }

    public void HandlePointSelected(PointSelected evt)
    {
        // TextBox case: set text directly
        if (focusedControl is TextBox textBox && focusedPropertyItem is not null)
        {
            if (focusedPropertyItem.ActualPropertyType == typeof(Position3D))
            {
                // A Position3D property gets the whole point as text in the current culture; any
                // other property gets the tag's text, or empty when there is no tag.
                textBox.Text = evt.Position.ToString(null, CultureInfo.CurrentCulture);
            }
            else
            {
                textBox.Text = evt.Tag?.ToString() ?? string.Empty;
            }

            // Pushes the new text to the bound property at once instead of waiting for the TextBox
            // to lose focus.
            textBox.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
            FocusNext(textBox);
            return;
        }

        // DataGrid case: update current cell
        if (focusedControl is CustomDataGrid dataGrid && focusedPropertyItem is not null)
        {
            // Ensure row exists first
            EnsureRowExists(dataGrid);

            // Read after EnsureRowExists, so when a row was inserted this is the new row's cell in
            // the same column.
            var currentCell = dataGrid.CurrentCell;
            // Cases in order: a Position3D cell takes the whole point; with the coordinate
            // attribute, an X, Y or Z column fills all three coordinate columns of the row and
            // other columns take the tag; otherwise the tag is written, and a null tag writes
            // nothing.
            if (dataGrid.Operator.GetPropertyType(currentCell) == typeof(Position3D))
            {
                dataGrid.TrySetCellValue(currentCell, evt.Position);
            }
            else if (focusedPropertyItem.GetAttribute<CoordinateSelectionAttribute>() is not null)
            {
                var propertyName = dataGrid.ColumnDefinitions[currentCell.Column].PropertyName;
                if (propertyName is "X" or "Y" or "Z")
                {
                    SetCoordinateValues(dataGrid, currentCell, evt.Position);
                }
                else if (evt.Tag is not null)
                {
                    dataGrid.TrySetCellValue(currentCell, evt.Tag);
                }
            }
            else if (evt.Tag is not null)
            {
                dataGrid.TrySetCellValue(currentCell, evt.Tag);
            }

            // Advances even when nothing was written, then refreshes the view so it reflects the
            // new values.
            dataGrid.MoveNext();
            dataGrid.CollectionView?.Refresh();
        }
    }

    public void HandlePartSelected(PartSelected evt)
    {
        // Null arrays become empty ones, so FirstOrDefault below yields 0 instead of throwing.
        var parts = evt.SelectedParts ?? Array.Empty<int>();
        var assemblyIndices = evt.SelectedAssemblyIndices ?? Array.Empty<int>();
        var superElements = evt.SelectedSuperElementNumber ?? Array.Empty<int>();

        // TextBox case: set text directly
        if (focusedControl is TextBox textBox)
        {
            // Unlike point picks, a TextBox takes parts even without a property item; parts 3 and
            // 7 give "3, 7".
            textBox.Text = string.Join(", ", parts);
            textBox.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
            FocusNext(textBox);
            return;
        }

        // DataGrid case: update current cell based on property type
        if (focusedControl is CustomDataGrid dataGrid && focusedPropertyItem is not null)
        {
            // Ensure row exists first
            EnsureRowExists(dataGrid);

            var currentCell = dataGrid.CurrentCell;
            var propertyType = dataGrid.Operator.GetPropertyType(currentCell);

            if (propertyType == typeof(int))
            {
                // Only the first part fits an int cell; with no parts this writes 0.
                dataGrid.TrySetCellValue(currentCell, parts.FirstOrDefault());
            }
            else if (propertyType == typeof(PartReference))
            {
                // The three arrays are read independently: parts [12] with no assembly indices
                // give element 12 and assembly index 0.
                dataGrid.TrySetCellValue(currentCell, new PartReference
                {
                    ElementNumber = parts.FirstOrDefault(),
                    AssemblyIndexNumber = assemblyIndices.FirstOrDefault(),
                    SuperElementNumber = superElements.FirstOrDefault()
                });
            }
            else if (propertyType == typeof(Length) && PropertyItemHasCoordinateSelection(focusedPropertyItem))
            {
                // Only X, Y and Z columns take the picked position; other Length columns get
                // nothing.
                var propertyName = dataGrid.ColumnDefinitions[currentCell.Column].PropertyName;
                if (propertyName is "X" or "Y" or "Z")
                {
                    SetCoordinateValues(dataGrid, currentCell, evt.Position);
                }
            }
            else
            {
                // Multiple parts selected
                if (parts.Length > 1)
                {
                    // Several parts go in as text, such as "3, 7"; one part goes in as its number,
                    // and no parts as 0.
                    dataGrid.TrySetCellValue(currentCell, string.Join(", ", parts));
                }
                else
                {
                    dataGrid.TrySetCellValue(currentCell, parts.FirstOrDefault());
                }
            }

            dataGrid.MoveNext();
            dataGrid.CollectionView?.Refresh();
        }
    }

    public void HandleAutoAddRowSettingChanged(AutoAddRowChangedMessage message)
    {
        autoAddRowAfterPointSelection = message.IsEnabled;
    }

    private void SetCoordinateValues(CustomDataGrid dataGrid, CellRef currentCell, Position3D position)
    {
        var rowIndex = currentCell.Row;

        // Find X, Y, Z columns by property name
        int? xColumn = null, yColumn = null, zColumn = null;
        // Scans every column; if two columns share a name, the last one wins.
        for (var i = 0; i < dataGrid.ColumnDefinitions.Count; i++)
        {
            switch (dataGrid.ColumnDefinitions[i].PropertyName)
            {
                case "X":
                    xColumn = i;
                    break;
                case "Y":
                    yColumn = i;
                    break;
                case "Z":
                    zColumn = i;
                    break;
            }
        }

        // NaN components are skipped and leave their cell unchanged: a position (1, NaN, 2) sets X
        // and Z only.
        if (xColumn.HasValue && !double.IsNaN(position.X.Value))
        {
            var cellRef = new CellRef(rowIndex, xColumn.Value);
            dataGrid.TrySetCellValue(cellRef, position.X);
        }

        if (yColumn.HasValue && !double.IsNaN(position.Y.Value))
        {
            var cellRef = new CellRef(rowIndex, yColumn.Value);
            dataGrid.TrySetCellValue(cellRef, position.Y);
        }

        if (zColumn.HasValue && !double.IsNaN(position.Z.Value))
        {
            var cellRef = new CellRef(rowIndex, zColumn.Value);
            dataGrid.TrySetCellValue(cellRef, position.Z);
        }
    }

    private static bool PropertyItemHasCoordinateSelection(PropertyItem pi)
    {
        return pi.GetAttribute<CoordinateSelectionAttribute>() is not null;
    }

    /// <summary>
    /// Ensures a row exists to place the selected value into.
    /// If auto-insert is enabled, a new row is added.
    /// </summary>
    private void EnsureRowExists(CustomDataGrid dataGrid)
    {
        if (!ShouldInsertRow(dataGrid))
        {
            return;
        }

        // A negative result means nothing was inserted, and the current cell stays where it was.
        var setecedIndex = dataGrid.Operator.InsertItem(-1);
        if (setecedIndex >= 0)
        {
            // Refreshed before mapping so the view contains the new item; the source index is then
            // converted to its display row, which can differ in a sorted or filtered view.
            dataGrid.CollectionView?.Refresh();
            var displayIndex = dataGrid.Operator.GetCollectionViewIndex(setecedIndex);
            var newCell = new CellRef(displayIndex, dataGrid.CurrentCell.Column);
            // Both cells move to the new row, keeping the column, so the caller's following read
            // of CurrentCell targets it.
            dataGrid.SelectionCell = newCell;
            dataGrid.CurrentCell = newCell;
        }
    }

    private bool ShouldInsertRow(CustomDataGrid dataGrid)
    {
        // All three must hold: the setting is enabled, and the grid both allows inserts and
        // auto-inserts rows.
        return autoAddRowAfterPointSelection && dataGrid.CanInsert && dataGrid.AutoInsert;
    }

    private static void FocusNext(UIElement? current = null)
    {
        // With no argument, falls back to the element holding keyboard focus; if there is none, it
        // does nothing.
        current ??= Keyboard.FocusedElement as UIElement;
        if (current is null)
        {
            return;
        }

        var request = new TraversalRequest(FocusNavigationDirection.Next);
        current.MoveFocus(request);
    }
}
