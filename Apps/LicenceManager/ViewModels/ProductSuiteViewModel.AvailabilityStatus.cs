using System.Linq.Expressions;
using Avalonia.Controls;
using Avalonia.Styling;
using MELVENIX.One.Licensing.Thales.DTO;
using MELVENIX.One.Licensing.Thales.Enums;
using MELVENIX.One.Licensing.Thales.LicenseManager.Pages;
using MELVENIX.One.Licensing.Thales.LicenseManager.Services;
using Serilog;
using Task = System.Threading.Tasks.Task;

namespace MELVENIX.One.Licensing.Thales.LicenseManager.ViewModels;

public partial class ProductSuiteViewModel : ViewModelBase
{
    // Per-key activation-status aggregation used to drive the information bar.
    //
    // Message tags (translated where used):
    //   NoProductsWithAvailableLicences  — nothing for the selected key
    //   AllProductsActivated             — all licences are activated on this key
    //   SomeProductsActivated            — at least one is activated on this key
    //   AllProductsAvailableForActivation
    //   SomeProductsAvailableForActivation
    internal static (string MessageTag, InformationBarStates BarState) DetermineDeviceLockedStatus(
        IReadOnlyList<LicenceInfoViewModel> licences,
        string entitlementId)
    {
        if (licences.Count == 0) {
            return ("NoProductsWithAvailableLicences", InformationBarStates.Warning);
        }

        // A licence can land in both lists, being locked to this key and also showing free seats
        // on it. The checks below rank "activated" ahead of "available".
        var activatedOrCovered = licences.Where(l => IsLockedToDeviceForKey(l, entitlementId)).ToList();
        var availableForActivation = licences.Where(l => HasFreeLeaseSeatForKey(l, entitlementId)).ToList();

        // Example: with 3 licences where 1 is locked to this key and 2 have free seats, the result
        // is SomeProductsActivated, not an availability message.
        if (activatedOrCovered.Count == licences.Count) {
            return ("AllProductsActivated", InformationBarStates.Success);
        }

        if (activatedOrCovered.Count > 0) {
            return ("SomeProductsActivated", InformationBarStates.Success);
        }

        if (availableForActivation.Count == licences.Count) {
            return ("AllProductsAvailableForActivation", InformationBarStates.Information);
        }

        if (availableForActivation.Count > 0) {
            return ("SomeProductsAvailableForActivation", InformationBarStates.Information);
        }

        // Reached when nothing is locked to this key and no row for this key has a free seat. It
        // gives the same tag and state as an empty list.
        return ("NoProductsWithAvailableLicences", InformationBarStates.Warning);
    }

    /// <summary>
    /// True when this licence is the one holding the active lease for <paramref name="entitlementId"/>
    /// — either via an explicit <c>SelectedEntitlementId</c> match or via the "any license in
    /// this product can lease" fallback.
    /// </summary>
    private static bool IsLockedToDeviceForKey(LicenceInfoViewModel licence, string entitlementId)
    {
        if (!licence.IsAvailableViaLease) {
            return false;
        }

        // Entitlement ids are matched case-insensitively here and in HasFreeLeaseSeatForKey, so
        // both checks agree on which key a licence belongs to.
        if (string.Equals(licence.SelectedEntitlementId, entitlementId, StringComparison.OrdinalIgnoreCase)) {
            return true;
        }

        // Fallback: with no selected entitlement, the product is covered when the key
        // is one of its included keys.
        return string.IsNullOrEmpty(licence.SelectedEntitlementId)
            && licence.IncludedWithTheseKeys.Contains(entitlementId, StringComparer.OrdinalIgnoreCase);
    }

    /// <summary>
    /// True when this product has seats free on the <paramref name="entitlementId"/> entitlement
    /// row, and is not already leased against a different entitlement.
    /// </summary>
    private static bool HasFreeLeaseSeatForKey(LicenceInfoViewModel licence, string entitlementId)
    {
        // A licence already leased on another key is never counted as free, even when this key's
        // row still has seats.
        if (licence.IsAvailableViaLease
            && !string.IsNullOrEmpty(licence.SelectedEntitlementId)
            && !string.Equals(licence.SelectedEntitlementId, entitlementId, StringComparison.OrdinalIgnoreCase)) {
            // Leased against a different entitlement — don't count it as free.
            return false;
        }

        // Only rows for this exact key with at least one seat count. A row with 0 seats does not.
        return licence.AvailableLeaseProductViewModels.Any(leaseProduct =>
            string.Equals(leaseProduct.EntitlementId, entitlementId, StringComparison.OrdinalIgnoreCase)
            && leaseProduct.AvailableSeats > 0);
    }

    /// <summary>
    /// Determines the status of product licenses based on their download and acquisition capabilities.
    /// Returns both the status message tag and its associated severity level.
    /// </summary>
    /// <param name="licences">A read-only list of <see cref="LicenceInfoViewModel"/> objects, representing the licenses to be evaluated.</param>
    /// <returns>A tuple containing:
    /// <list type="bullet">
    ///   <item>A translation tag describing the license acquisition status.</item>
    ///   <item>An <see cref="InformationBarStates"/> value representing the severity of the status.</item>
    /// </list>
    /// </returns>
    internal static (string MessageTag, InformationBarStates BarState) DetermineLeaseAvailabilityStatus(IReadOnlyList<LicenceInfoViewModel> licences)
    {
        var anyDownloadable = licences.Any(l => l.IsDownloadable); // Any licence not in License Pool. Hence they can be downloaded and acquired from another server
        var anyAvailable = licences.Any(l => l.IsAvailable); // Any licence in License Pool. Hence it can be acquire from the lease pool of the License Server

        // An empty list has no downloadable and no available licence, so it ends in the warning
        // below.
        if (!anyDownloadable) {
            if (!anyAvailable) {
                // No Licences To Acquire
                return ("NoProductsWithAvailableLicences", InformationBarStates.Warning);
            }

            // Example: 2 licences, both available and none downloadable, gives
            // AllProductsActivated. If only one is available, the result is SomeProductsActivated.
            return licences.All(l => l.IsAvailable)
                ? ("AllProductsActivated", InformationBarStates.Success)
                : ("SomeProductsActivated", InformationBarStates.Success);
        }

        // Licences Are Available To Acquire
        return anyAvailable
            ? ("SomeProductsAvailableForActivation", InformationBarStates.Information)
            : ("AllProductsAvailableForActivation", InformationBarStates.Information);
    }

    private void RefreshColumnWidths()
    {
        // Raises change notifications so that bindings re-read the derived column widths and the
        // concurrent-message flag.
        OnPropertyChanged(nameof(LongestDisplayNameWidth));
        OnPropertyChanged(nameof(LongestLicenceDurationLabelWidth));
        OnPropertyChanged(nameof(LongestConcurrentUsageMessageWidth));
        OnPropertyChanged(nameof(AnyConcurrentMessagesDisplayed));
    }

    /// <summary>
    /// Priority entry used in the server section for each license mode.
    /// </summary>
    public sealed class ModePriorityEntry
    {
        public int Priority { get; init; }
        public string Name { get; init; } = string.Empty;
        public bool IsFirst { get; init; }
        public bool IsLast { get; init; }
    }

    private void HandleRemoteAccessException()
    {
        // Resets to the configured licence mode before reporting, because lease mode could not be
        // set up here.
        SetLicenceModeFromConfiguration();
        LicenseLogger.LicenseLog.Error("Failed to configure licensing for lease mode. Detected that this is being used on a remote connection");
        MainViewModel.SetInformationBar(TranslationManager.Translate("RemoteConnectionError"), InformationBarStates.Error, true, true);
    }

    private void ShowWarning(string message) => MainViewModel?.SetInformationBar(message, InformationBarStates.Warning, false, false);

    private async Task ActivateSelectedLeaseLicences()
    {
        try {
            // The finally block clears this flag on every path, including a declined confirmation
            // or a failed download.
            ActivatingLicense = true;
            if (await ConfirmActivation())
            {
                // The selection is read only after the user confirms, so products changed during
                // the dialog are included.
                var selectedProducts = GetSelectedProductsForLeaseActivation();
                await DownloadLeaseLicense(selectedProducts);
            }
        }
        finally {
            ActivatingLicense = false;
        }
    }

    private void ContactSupport() => LaunchEmail("software.support@vendor.example", "Licensing", "");
}
