namespace MELVENIX.One.Licensing.Thales.LicenseManager.Pages;

/// <summary>
/// The page which is called when the Access Key page is activated.
/// </summary>
public partial class ActivationWithAccessKeyPage : WizardPageBase
{
    public ActivationWithAccessKeyPage()
    {
        // Loads the XAML, whose ReflectionBindings resolve by name against the data context at
        // runtime.
        InitializeComponent();
    }

    /// <summary>
    /// Sets the window size to fit the content.
    /// </summary>
    protected override void SetWindowSize()
    {
        SetWindowToSizeToContent();
    }
}
