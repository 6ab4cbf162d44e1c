using com.sntl.licensing;
using MELVENIX.One.Licensing.Thales.Enums;

namespace MELVENIX.One.Licensing.Thales;

/// <summary>
/// The licensing client as the products use it: configure from the product's configuration file,
/// check a feature, check it out (LogIn) and return it (LogOut).
/// </summary>
public interface ILicenseService
{
    void ConfigureLicenseModeFromConfigurationFile(string product, bool localDirectoriesOnly = false);
    LoginSession LogIn(string featureName, DateTime productReleaseDate);
    void LogOut(LoginSession session);
    (LicenseCheckResult, FeatureInfo) CheckForLicenseAvailability(string featureName, DateTime productReleaseDate);
    (LicenseCheckResult, FeatureInfo) CheckForLicenseAvailability(string featureName, string productReleaseDate = "");
    (LicenseCheckResult, FeatureInfo) CheckForLicenseAvailabilityForCloudMode(string featureName, string productReleaseDate = "");
    (LicenseCheckResult, FeatureInfo) CheckForLicenseAvailabilityForLeaseMode(string featureName, string productReleaseDate = "");
    (LicenseCheckResult, FeatureInfo) CheckForLicenseAvailabilityForNetworkMode(string featureName, string productReleaseDate = "");
    Task<(string Name, string Identifier)> ResolveCustomerDataAsync(string entitlementId);
}
