/*
 * Wizard settings page that loads its markup and sizes the window to fit its content.
 */
using Avalonia.Controls;

namespace MELVENIX.One.Licensing.Thales.LicenseManager.Pages;

public partial class SettingsPage : WizardPageBase
{
    public SettingsPage()
    {
        // Builds the XAML-defined controls; this must run before any of them are used.
        InitializeComponent();      
    }

    protected override void SetWindowSize()
    {
        SetWindowToSizeToContent();
    }
}
