/*
 * Closes the dialog window when the user presses Escape or clicks its close button.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;

namespace MELVENIX.One.Licensing.Thales.LicenseManager.Views;

public partial class ProductFeaturesDialog : Window
{
    private void OnKeyDown(object? sender, KeyEventArgs e)
    {
        // Other keys are ignored here, and e.Handled stays unset even for Escape.
        if (e.Key == Key.Escape)
        {
            Close();
        }
    }

    private void CloseButton_Click(object? sender, RoutedEventArgs e)
    {
        Close();
    }
}
