namespace MELVENIX.One.Licensing.Thales.LicenseManager.ViewModels;

/// <summary>
/// The state of the main window's information bar, which sets its colour and icon.
/// </summary>
public enum InformationBarStates
{
    Information,
    Success,
    Warning,
    Error
}
