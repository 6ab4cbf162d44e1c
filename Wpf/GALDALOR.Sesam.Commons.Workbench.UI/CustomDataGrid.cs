/*
 * Extends the PropertyTools data grid with tab-separated clipboard text, a Copy with Headers
 * command and custom cell text for quantities, colors and lists. The constructor binds the
 * command. OnApplyTemplate then inserts a menu item for it right after the existing Copy entry of
 * the sheet context menu, taking its caption from the overridable CopyWithHeadersMenuText. Running
 * the command calls CopyWithHeaders, which exports the selection with its column headers.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GALDALOR.Sesam.Commons.ConceptCore;
using PropertyTools.Wpf;
using QuantityTypes;

namespace GALDALOR.Sesam.Commons.Workbench.UI;

public partial class CustomDataGrid : PropertyTools.Wpf.DataGrid
{
    public static readonly ICommand CopyWithHeadersCommand = new RoutedCommand("CopyWithHeaders", typeof(CustomDataGrid));

    /// <summary>
    /// Static, so the menu item is inserted at most once per process: only the first instance whose
    /// template is applied with a non-null SheetContextMenu adds it.
    /// </summary>
    private static bool copyWithHeadersMenuInitialized;

    public CustomDataGrid()
    {
        ClipboardSeparator = "\t";

        // The command is enabled only while copying is allowed and the grid reports a valid
        // selection.
        CommandBindings.Add(
            new CommandBinding(
                CopyWithHeadersCommand,
                (_, _) => this.CopyWithHeaders(),
                (_, e) => e.CanExecute = CanCopy && HasValidSelection()));
    }

    protected virtual string CopyWithHeadersMenuText => "Copy with Headers";

    public new void TrySetCellValue(PropertyTools.Wpf.CellRef cell, object value)
    {
        base.TrySetCellValue(cell, value);
    }

    public (int min, int max) GetSelectedRowRange()
    {
        var range = this.GetSelectionRange();
        return (range.TopRow, range.BottomRow);
    }

    /// <summary>
    /// Moves the current cell to the next cell in the input direction.
    /// </summary>
    public void MoveNext()
    {
        // Does nothing while moving after Enter is disabled, which LocalDataGrid sets by default.
        if (IsMoveAfterEnterEnabled)
        {
            if (this.InputDirection == PropertyTools.DataAnnotations.InputDirection.Horizontal)
            {
                ChangeCurrentCell(1, 0);
            }
            else
            {
                ChangeCurrentCell(0, 1);
            }
        }
    }

    protected override string FormatCellString(CellRef cell, object value)
    {
        // Quantities are formatted with the "[]" format string in the current culture; the checks
        // run in order, so a quantity is never treated as a color or list.
        if (value is IQuantity quantity)
        {
            return quantity.ToString("[]", System.Globalization.CultureInfo.CurrentCulture);
        }
        if (value is Color color)
        {
            return color.ToHexString();
        }
        if (value is System.Collections.IList)
        {
            var csb = new CollectionToStringConverter();
            return csb.Convert(value, typeof(string), null, System.Globalization.CultureInfo.CurrentCulture)?.ToString() ?? string.Empty;
        }
        return base.FormatCellString(cell, value);
    }

    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();

        if (!copyWithHeadersMenuInitialized && SheetContextMenu != null)
        {
            copyWithHeadersMenuInitialized = true;

            // Stays -1 when no item is bound to ApplicationCommands.Copy, in which case the new
            // item is appended at the end of the menu.
            int originalCopyIndex = -1;
            for (int i = 0; i < SheetContextMenu.Items.Count; i++)
            {
                if (SheetContextMenu.Items[i] is MenuItem menuItem && menuItem.Command == ApplicationCommands.Copy)
                {
                    originalCopyIndex = i;
                    break;
                }
            }

            var copyWithHeadersItem = new MenuItem
            {
                Header = CopyWithHeadersMenuText,
                InputGestureText = "Ctrl+Alt+C",
                Command = CopyWithHeadersCommand
            };

            // Insert it right after Copy in the same context menu
            int insertIndex = originalCopyIndex >= 0 ? originalCopyIndex + 1 : SheetContextMenu.Items.Count;
            SheetContextMenu.Items.Insert(insertIndex, copyWithHeadersItem);
        }
    }
    /// <summary>
    /// Exports the selection range with column headers, separating cells with ClipboardSeparator (a
    /// tab unless changed), and puts the text on the clipboard.
    /// </summary>
    private void CopyWithHeaders()
    {
        var selectionRange = this.GetSelectionRange();
        string data = ToCsv(selectionRange, ClipboardSeparator, includeHeaders: true);
        DataGridClipboardHelper.SetClipboardText(data);
    }

}
