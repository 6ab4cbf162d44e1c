namespace MELVENIX.One.Licensing.Thales.LicenseManager.ViewModels;

/// <summary>
/// How severe a licence error message is.
/// </summary>
public enum ErrorType
{
    Error,
    Warning,
    Information
}
