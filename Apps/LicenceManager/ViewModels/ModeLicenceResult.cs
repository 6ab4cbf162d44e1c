/*
 * Stores one mode's check outcome. Apply copies it from a check result and optional feature info,
 * and Reset returns every field to its initial value.
 */
using MELVENIX.One.Licensing.Thales.Enums;

namespace MELVENIX.One.Licensing.Thales.LicenseManager.ViewModels;

/// <summary>
/// A product's licence check result in one licence mode (cloud or network), kept apart from the
/// product's own result so the dashboard can show both.
/// </summary>
public class ModeLicenceResult
{
    public bool HasResult { get; set; }
    public bool IsAvailable { get; set; }
    public LicensingErrorCode ErrorStatusCode { get; set; }
    public DateTime FullExpiration { get; set; } = DateTime.MinValue;
    public DateTime SlaExpiration { get; set; } = DateTime.MinValue;
    public int TotalConcurrentLicenses { get; set; }
    public int TotalConcurrentLicensesInUse { get; set; }
    /// <summary>
    /// Computed rather than stored: 10 total with 7 in use gives 3.
    /// </summary>
    public int ConcurrentLicensesAvailable => TotalConcurrentLicenses - TotalConcurrentLicensesInUse;

    /// <summary>
    /// With no feature info, the result still counts as received, with no error, minimum dates and
    /// zero counts. The concurrent counts come from the cloud licence totals.
    /// </summary>
    public void Apply(LicenseCheckResult result, FeatureInfo? featureInfo)
    {
        HasResult = true;
        IsAvailable = result == LicenseCheckResult.Available;
        ErrorStatusCode = featureInfo?.ErrorStatusCode ?? LicensingErrorCode.NoError;
        FullExpiration = featureInfo?.FullExpirationDate ?? DateTime.MinValue;
        SlaExpiration = featureInfo?.SlaExpirationDate ?? DateTime.MinValue;
        TotalConcurrentLicenses = featureInfo?.TotalCloudLicensesAvailable ?? 0;
        TotalConcurrentLicensesInUse = featureInfo?.TotalCloudLicensesInUse ?? 0;
    }

    /// <summary>
    /// Matches the initial values, so a reset result reads like a new one.
    /// </summary>
    public void Reset()
    {
        HasResult = false;
        IsAvailable = false;
        ErrorStatusCode = LicensingErrorCode.NoError;
        FullExpiration = DateTime.MinValue;
        SlaExpiration = DateTime.MinValue;
        TotalConcurrentLicenses = 0;
        TotalConcurrentLicensesInUse = 0;
    }
}
