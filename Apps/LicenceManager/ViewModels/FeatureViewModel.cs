/*
 * Holds one feature's row state. Each setter raises its own change and that of every property
 * computed from its field, so IsNotAvailable and HasLicenseModeName stay in step.
 */
namespace MELVENIX.One.Licensing.Thales.LicenseManager.ViewModels;

/// <summary>
/// One feature row of the product features dialog: checking, then available (with its licence mode) or not.
/// </summary>
public class FeatureViewModel : ViewModelBase
{
    private bool _isChecking;
    private bool _isAvailable;
    private string _statusMessage = "";
    private string _licenseModeName = "";

    public string Name { get; init; } = "";

    public bool IsChecking
    {
        get => _isChecking;
        // IsNotAvailable reads this flag, so its change is raised too.
        set { _isChecking = value; OnPropertyChanged(nameof(IsChecking)); OnPropertyChanged(nameof(IsNotAvailable)); }
    }

    public bool IsAvailable
    {
        get => _isAvailable;
        set { _isAvailable = value; OnPropertyChanged(nameof(IsAvailable)); OnPropertyChanged(nameof(IsNotAvailable)); }
    }

    /// <summary>
    /// True only once checking has ended without success. While checking it is false, so a row
    /// never shows as unavailable mid-check.
    /// </summary>
    public bool IsNotAvailable => !IsChecking && !IsAvailable;

    public string StatusMessage
    {
        get => _statusMessage;
        set { _statusMessage = value; OnPropertyChanged(nameof(StatusMessage)); }
    }

    public string LicenseModeName
    {
        get => _licenseModeName;
        set { _licenseModeName = value; OnPropertyChanged(nameof(LicenseModeName)); OnPropertyChanged(nameof(HasLicenseModeName)); }
    }

    public bool HasLicenseModeName => !string.IsNullOrEmpty(LicenseModeName);
}
