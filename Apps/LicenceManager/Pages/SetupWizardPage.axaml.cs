/*
 * A wizard page that loads its markup layout and overrides the base class's window-size hook.
 */
namespace MELVENIX.One.Licensing.Thales.LicenseManager.Pages;

public partial class SetupWizardPage : WizardPageBase
{
    #region Constructors

    public SetupWizardPage()
    {
        InitializeComponent();
    }

    #endregion Constructors

    #region Protected Methods

    /// <summary>
    /// Hands sizing to the inherited SetWindowToSizeToContent helper.
    /// </summary>
    protected override void SetWindowSize() => SetWindowToSizeToContent();

    #endregion Protected Methods
}
