/*
 * On a double click, toggles the check state once more and marks the click handled, while an
 * indeterminate (null) state stays null.
 */
using System.Windows.Input;
using System.Windows.Controls.Primitives;

namespace GALDALOR.Sesam.Commons.Presentation.Controls;

public class ToggleButtonEx : ToggleButton
{
    protected override void OnPreviewMouseDoubleClick(MouseButtonEventArgs e)
    {
        base.OnPreviewMouseDoubleClick(e);
        IsChecked = IsChecked == null ? null : !IsChecked.GetValueOrDefault();
        e.Handled = true;
    }
}
