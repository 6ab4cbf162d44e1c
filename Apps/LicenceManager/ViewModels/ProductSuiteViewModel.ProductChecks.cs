/*
 * Reconciles parsed products with the license configuration, builds the matching view models and
 * configuration entries, and runs license availability checks whose outcomes are written onto each
 * product's view model. A product check flows from CheckAvailableProductLicense through
 * CheckProductFeaturesAsync, which may share a per-feature result cache across products, then
 * ApplyCheckResultToProduct, CaptureModeScopedResult and finally NotifyLicencePropertiesChanged,
 * which refreshes the bound lists, tab headers and section visibility. Cloud-only results are
 * gathered separately by handing a cloud-mode check function to a generic per-mode population
 * helper.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive;
using System.Threading.Tasks;
using Avalonia.Collections;
using Avalonia.Controls;
using MELVENIX.One.Licensing.Thales.Enums;
using MELVENIX.One.Licensing.Thales.LicenseManager.Components;
using ReactiveUI;

namespace MELVENIX.One.Licensing.Thales.LicenseManager.ViewModels;

public partial class ProductSuiteViewModel : ViewModelBase
{
    /// <summary>
    /// Validates and corrects a parsed product license against the configuration (EMS admin file corrections).
    /// </summary>
    private static void ProcessProductFeatureCorrection(dynamic product, LicenseConfiguration configuration,
        List<LicenceInfoViewModel> licences)
    {
        // The product is dynamic, so its name is read and cast at runtime; products without a name
        // are ignored and nothing in the configuration or licence list changes.
        string productName = (string)product.ProductName;

        if (string.IsNullOrEmpty(productName)) return;

        // Only non-empty feature names are collected, so a product whose features are all unnamed
        // counts as having none and is skipped here.
        List<string> featureNames = GetFeatureNamesFromProduct(product);
        if (!featureNames.Any()) return;

        var existingConfigProduct = configuration.Products.FirstOrDefault(p => p.Name == productName);
        // SequenceEqual compares order as well as content, so a configured list of A, B against a
        // parsed list of B, A still triggers a correction.
        if (existingConfigProduct is null || !featureNames.SequenceEqual(existingConfigProduct.FeatureNames))
        {
            LicenseLogger.LicenseLog.Information($"[*** FromEMS Mode ***] Correcting feature names for existing product '{productName}' to: {string.Join(", ", featureNames)}");

            // Use single method to add or correct the product
            configuration.AddOrCorrectProduct(
                name: productName,
                displayName: CleanProductName(productName),
                featureNames: featureNames,
                iconPath: "default.png"
            );

            // Update in licenses list also if found
            var existingLicense = licences.FirstOrDefault(l => l.Name == productName);
            // The matching view model, if any, gets a fresh array copy of the corrected names so
            // later edits to the list do not affect it.
            if (existingLicense is not null)
            {
                existingLicense.FeatureNames = featureNames.ToArray();
            }
        }
    }

    /// <summary>
    /// Strips a trailing "--SL" suffix from a product name.
    /// </summary>
    internal static string CleanProductName(string productName)
        => productName.EndsWith("--SL", StringComparison.OrdinalIgnoreCase)
            ? productName[..^4]
            : productName;

    /// <summary>
    /// Creates a view model for a licence product, with license defaults already applied.
    /// </summary>
    private LicenceInfoViewModel NewLicenceInfoViewModel(List<LicenceInfoViewModel> licences,
        string productName, string cleanProductName, List<string> featureNames, string iconName)
    {
        // DisplayIndex is the current list count, so with three licences the new one gets 3, the
        // next free position; its LicenseType starts from the service's mode and can later be
        // replaced by a check result.
        return new LicenceInfoViewModel(this)
        {
            Name = productName,
            DisplayName = cleanProductName,
            IconPath = iconName,
            FeatureNames = featureNames.ToArray(),
            IsExtension = false,
            CanBeDisabled = false,
            DisplayIndex = licences.Count,
            Disabled = false,
            LicenseType = LicenseService?.LicenseMode ?? LicenseMode.Unknown
        };
    }

    /// <summary>
    /// Creates a configuration Product equivalent of the given parsed product.
    /// </summary>
    internal static Product NewProduct(List<LicenceInfoViewModel> licences, string productName,
        string cleanProductName, List<string> featureNames, string iconName)
    {
        // Index follows the same count rule as the view model, and all optional association fields
        // start as empty strings.
        return new Product
        {
            Index = licences.Count,
            Name = productName,
            DisplayName = cleanProductName,
            IconPath = iconName,
            FeatureNames = featureNames.ToArray(),
            Disabled = false,
            CanDisable = false,
            IsExtension = false,
            AssociatedEntitlementId = "",
            AssociatedProductKey = "",
            DependentProducts = ""
        };
    }

    /// <summary>
    /// Reads Features from a dynamic product as an object array and keeps each non-empty Name in
    /// source order; a null or empty Features yields an empty list.
    /// </summary>
    internal static List<string> GetFeatureNamesFromProduct(dynamic product)
    {
        var featureNames = new List<string>();

        if (product.Features != null && product.Features.Length > 0)
        {
            foreach(dynamic feature in (object[])product.Features)
            {
                string featureName = (string)feature.Name;
                if (!string.IsNullOrEmpty(featureName))
                {
                    featureNames.Add(featureName);
                }
            }
        }

        return featureNames;
    }

    /// <summary>
    /// The optional dictionary lets callers share feature results across products so a feature used
    /// by several products is checked only once per pass.
    /// </summary>
    public async Task CheckAvailableProductLicense(LicenceInfoViewModel productLicense,
        ConcurrentDictionary<string, (LicenseCheckResult result, FeatureInfo featureInfo)> checkedFeatures = null)
    {
        LicenseLogger.LicenseLog.Information("Checking available product license {productName}", productLicense.Name);

        // The check result and its feature info stay paired through the remaining steps.
        var (licenseCheckResult, featureInfo) = await CheckProductFeaturesAsync(productLicense, checkedFeatures);

        // General fields are applied first; the mode-specific result is recorded after from the
        // same info.
        ApplyCheckResultToProduct(productLicense, licenseCheckResult, featureInfo);
        CaptureModeScopedResult(productLicense, featureInfo, licenseCheckResult);

        NotifyLicencePropertiesChanged();
    }

    /// <summary>
    /// Checks the product's features for license availability (all features, or only the first
    /// feature when the configured "check all features" option is disabled), stopping at the
    /// first unavailable one.
    /// </summary>
    private async Task<(LicenseCheckResult result, FeatureInfo featureInfo)> CheckProductFeaturesAsync(
        LicenceInfoViewModel productLicense,
        ConcurrentDictionary<string, (LicenseCheckResult result, FeatureInfo featureInfo)> checkedFeatures)
    {
        // The != true test sends both a false option and a missing service or configuration down
        // the single-feature path.
        if (LicenseService?.LicenseConfiguration?.CheckAllFeaturesForProductAvailability != true)
        {
            // Only the first feature decides availability here, and this path neither reads nor
            // fills the shared cache.
            return await Task.Run(() =>
                LicenseService.CheckForLicenseAvailability(productLicense.FeatureNames.First(), Version));
        }

        // If the feature list is empty, these defaults are returned unchanged, and the later steps
        // fall back to their null-info values.
        LicenseCheckResult licenseCheckResult = default;
        FeatureInfo featureInfo = null;
        foreach (var featureName in productLicense.FeatureNames)
        {
            // The == true comparison treats a null cache as a miss without a separate null check.
            if (checkedFeatures?.TryGetValue(featureName, out var cachedResult) == true)
            {
                (licenseCheckResult, featureInfo) = cachedResult;
            }
            else
            {
                (licenseCheckResult, featureInfo) = await Task.Run(() =>
                    LicenseService.CheckForLicenseAvailability(featureName, Version));
                // TryAdd keeps whichever entry was stored first if another check added the same
                // feature concurrently.
                checkedFeatures?.TryAdd(featureName, (licenseCheckResult, featureInfo));
            }

            // With features F1 Available, F2 UsageLimitReached and F3, the loop returns F2's
            // result and never checks F3; if all are available, the last feature's pair is
            // returned.
            if (licenseCheckResult != LicenseCheckResult.Available)
            {
                LicenseLogger.LicenseLog.Debug($"Stop checking first not available feature for '{productLicense.Name}/{featureInfo.Name}' is '{licenseCheckResult}'");
                break;
            }
        }

        return (licenseCheckResult, featureInfo);
    }

    /// <summary>
    /// Maps the license check outcome onto the product view model (availability, expirations, vendor info, license type).
    /// </summary>
    private static void ApplyCheckResultToProduct(LicenceInfoViewModel productLicense,
        LicenseCheckResult result, FeatureInfo featureInfo)
    {
        // Logs the previous availability before it is overwritten, so the log shows the
        // transition.
        LicenseLogger.LicenseLog.Debug(
            "[Lease UI] Primary product check: product={Product}, result={Result}, reportedMode={ReportedMode}, entitlement={EntitlementId}, feature={Feature}, previousAvailable={PreviousAvailable}, isLeaseMode={IsLeaseMode}",
            productLicense.Name, result, featureInfo?.LicenseType, featureInfo?.EntitlementId, featureInfo?.Name,
            productLicense.IsAvailable, productLicense.ParentViewModel.IsLeaseMode);

        // UsageLimitReached sets both flags: IsAvailable false and the usage-limit flag true.
        productLicense.IsAvailable = result == LicenseCheckResult.Available;
        productLicense.NotAvailableDueToUsageLimitReached = result == LicenseCheckResult.UsageLimitReached;

        // Any non-Available result is logged as an error with the feature's status codes and the
        // translated error message.
        if (!productLicense.IsAvailable || productLicense.NotAvailableDueToUsageLimitReached)
        {
            var errorMessage = $"'{productLicense.Name}/{featureInfo?.Name}', '{featureInfo?.ErrorStatusCode}', '{featureInfo?.ErrorStatusMessage}', '{ThalesErrorCodeTranslator.GetErrorMessage(featureInfo?.ThalesErrorCode ?? 0)}'";
            LicenseLogger.LicenseLog.Error(errorMessage);
        }

        // Missing info resets vendor text to empty strings rather than leaving values from an
        // earlier check.
        productLicense.PrivateVendorInformation = featureInfo?.PrivateVendorInformation ?? "";
        productLicense.PublicVendorInformation = featureInfo?.PublicVendorInformation ?? "";

        // DateTime.MinValue stands for no date when no feature info came back.
        productLicense.SlaExpiration = featureInfo?.SlaExpirationDate ?? DateTime.MinValue;
        productLicense.LeaseExpiration = featureInfo?.LeaseExpirationDate ?? DateTime.MinValue;
        productLicense.FullExpiration = featureInfo?.FullExpirationDate ?? DateTime.MinValue;
        productLicense.ErrorStatusCode = featureInfo?.ErrorStatusCode ?? LicensingErrorCode.NoError;
        productLicense.ThalesErrorCode = featureInfo?.ThalesErrorCode ?? 0;

        // Cloud license counters are copied into the generic concurrent-licence fields.
        productLicense.TotalConcurrentLicensesInUse = featureInfo?.TotalCloudLicensesInUse ?? 0;
        productLicense.TotalConcurrentLicenses = featureInfo?.TotalCloudLicensesAvailable ?? 0;

        // The type is replaced only by a known mode, so an Unknown or null report keeps the type
        // set at creation.
        if (featureInfo?.LicenseType != null && featureInfo.LicenseType != LicenseMode.Unknown)
        {
            productLicense.LicenseType = featureInfo.LicenseType;
        }
    }

    /// <summary>
    /// Notifies the one-shot license lists and all derived result properties/indicators that the
    /// check results changed.
    /// </summary>
    private void NotifyLicencePropertiesChanged()
    {
        // Raising these notifications makes bindings re-read the filtered lists and derived
        // headers and visibility flags.
        OnPropertyChanged(nameof(Licences));
        OnPropertyChanged(nameof(ProductLicenses));
        OnPropertyChanged(nameof(ExtensionLicenses));

        OnPropertyChanged(nameof(CloudLicences));
        OnPropertyChanged(nameof(NetworkLicences));
        OnPropertyChanged(nameof(CloudLicenceTabHeader));
        OnPropertyChanged(nameof(NetworkLicenceTabHeader));
        OnPropertyChanged(nameof(ShowCloudResultsSection));
        OnPropertyChanged(nameof(ShowNetworkResultsSection));
        OnPropertyChanged(nameof(ShowAnyResultsSection));
        // Runs after the section-visibility notifications so the tab choice is made against the
        // updated results.
        EnsureVisibleResultTabSelected();

        // Column widths are recalculated last, once the list contents have been refreshed.
        RefreshColumnWidths();
    }

    /// <summary>
    /// Records a product's result for its *request* differentiated mode. Shared by the primary
    /// check and the mode-scoped bulk checks so a product re-confirmed on the other tab replaces
    /// (never duplicates) its entry.
    /// </summary>
    private static void CaptureModeScopedResult(LicenceInfoViewModel productLicense, FeatureInfo featureInfo,
        LicenseCheckResult result)
    {
        // Without feature info there is no reported mode, so no mode-scoped entry is written.
        if (featureInfo == null) return;

        // The slot is chosen by the mode the check reported, not by the product's own LicenseType;
        // any other mode records nothing.
        var modeResult = featureInfo.LicenseType switch
        {
            LicenseMode.Cloud => productLicense.CloudResult,
            LicenseMode.Network => productLicense.NetworkResult,
            _ => null
        };
        if (modeResult == null) return;

        // Fields are overwritten in place, so a later check for the same mode replaces the entry
        // instead of adding another.
        modeResult.HasResult = true;
        modeResult.IsAvailable = result == LicenseCheckResult.Available;
        modeResult.ErrorStatusCode = featureInfo.ErrorStatusCode;
        modeResult.FullExpiration = featureInfo.FullExpirationDate;
        // The cloud counters are stored for either mode because they are the only counters the
        // feature info provides.
        modeResult.TotalConcurrentLicenses = featureInfo.TotalCloudLicensesAvailable;
        modeResult.TotalConcurrentLicensesInUse = featureInfo.TotalCloudLicensesInUse;
    }

    /// <summary>
    /// Populates each product's Cloud-licensing result by checking its features against Cloud
    /// licensing only (<c>CheckForLicenseAvailabilityForCloudMode</c>). Does nothing when there is
    /// no license service or Cloud licensing is not among its license modes.
    /// </summary>
    private async Task PopulateCloudResultsForAllLicencesAsync()
    {
        // Without a service there is nothing to query, and no notifications are raised.
        if (LicenseService == null)
        {
            return;
        }

        // A null mode list is treated as empty, which also ends the method early.
        var licenseModes = LicenseService.LicenseModes ?? new List<LicenseMode>();
        if (!licenseModes.Contains(LicenseMode.Cloud))
        {
            return;
        }

        // The helper receives the cloud slot selector, a cloud-only check run off the calling
        // thread, and the names of the properties to notify once results are in.
        await PopulateModeResultsForAllLicencesAsync(
            LicenseMode.Cloud,
            product => product.CloudResult,
            featureName => Task.Run(() =>
                LicenseService.CheckForLicenseAvailabilityForCloudMode(featureName, Version)),
            nameof(CloudLicences),
            nameof(CloudProductLicenses),
            nameof(CloudExtensionLicenses),
            nameof(CloudLicenceTabHeader));
    }
}
