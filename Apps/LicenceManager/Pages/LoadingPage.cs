using Avalonia.Controls;
using Avalonia.Layout;

namespace MELVENIX.One.Licensing.Thales.LicenseManager.Pages;

/// <summary>
/// Shown while the licence configuration is read, before the page of the licence mode.
/// </summary>
public class LoadingPage : WizardPageBase
{
    public LoadingPage()
    {
        Content = new ProgressBar { IsIndeterminate = true, Width = 240, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
    }
}
