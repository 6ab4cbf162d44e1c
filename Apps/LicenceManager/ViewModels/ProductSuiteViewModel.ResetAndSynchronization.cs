/*
 * Resets, links and synchronizes licence state for the product suite. ResetApplicationAsync clears
 * stored settings according to the licence mode. On the lease path it first cancels entitlements
 * and may force a synchronization, and it stops at the first step that fails. AssociateProductKey
 * prepares a lease download, then records the entitlement and product key in both the selected
 * view models and the licence configuration.
 * SynchronizeLicensesUntilExpectedEntitlementOrFeatureIsPresentAsync runs a sync behind a busy
 * overlay that shows elapsed time, and retries once unless the failure is a timeout.
 */
using MELVENIX.One.Licensing.Thales.Enums;
using MELVENIX.One.Licensing.Thales.LicenseManager.Services;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace MELVENIX.One.Licensing.Thales.LicenseManager.ViewModels;

public partial class ProductSuiteViewModel : ViewModelBase
{
    /// <summary>
    /// Returns false only in lease mode, when cancelling or the forced sync fails. Network and
    /// Cloud modes, and any mode not listed, return true.
    /// </summary>
    public async Task<bool> ResetApplicationAsync()
    {
        switch (LicenceMode)
        {
            case LicenseMode.Network:
                MainViewModel.SetInformationBar(TranslationManager.Translate("ResettingNetworkPleaseWait", Array.Empty<string>()), InformationBarStates.Information, false, false);
                // Storing an empty address is how the network server setting is cleared.
                LicenseService.LicenseConfiguration.StoreNetworkServer("");
                break;
            case LicenseMode.Cloud:
                MainViewModel.SetInformationBar(TranslationManager.Translate("ResettingAccessKeyPleaseWait", Array.Empty<string>()), InformationBarStates.Information, false, false);
                ScpConfigFileUtils.ClearRegistrationToken();
                break;
            case LicenseMode.Lease:
                var cancelled = await CancelLeaseEntitlementsIfNeeded();
                if (!cancelled)
                {
                    return false;
                }

                // The forced sync runs only when AllowResetAndReturn is set. The settings below
                // are cleared only after both lease steps succeed, so a failed cancel leaves the
                // stored entitlements in place.
                if (AllowResetAndReturn && !await ForceLeaseSynchronization(
                        "Forcing device-locked licence synchronization after reset"))
                {
                    return false;
                }

                MainViewModel.SetInformationBar(TranslationManager.Translate("ResettingSettingsPleaseWait", Array.Empty<string>()), InformationBarStates.Information, false, false);
                ScpConfigFileUtils.ClearFingerprintFriendlyName();
                ScpConfigFileUtils.ClearCustomers();
                var licenseConfiguration = LicenseService.LicenseConfiguration;
                // If the configuration is null these clears are skipped, and the method still
                // returns true.
                licenseConfiguration?.ClearEntitlements();
                licenseConfiguration?.ClearAllAssociatedProductKeys();
                licenseConfiguration?.ClearAllAssociatedEntitlementIds();
                break;
        }

        return true;
    }

    public async Task AssociateProductKey(string entitlementId, params LicenceInfoViewModel[] allSelectedViewModels)
    {
        // Keeps view models that were leased or have a non-empty selected key. A leased one with
        // no selected key still passes Guid.Empty to the download and to the stored product key.
        var keysToActivate = allSelectedViewModels
            .Where(vm => vm.WasLeased || vm.SelectedProductKeyForActivation != Guid.Empty)
            .ToArray();

        // Awaited before anything is stored, so if it throws, no view model or configuration entry
        // is changed.
        await new LeaseHandler(LicenseService).PrepareDownload(entitlementId,
            keysToActivate.Select(p => p.SelectedProductKeyForActivation).ToArray());
        var config = LicenseService.LicenseConfiguration;
        foreach (var productLicenseViewModel in keysToActivate)
        {
            config?.StoreAssociatedEntitlementId(productLicenseViewModel.Name, entitlementId);
            config?.StoreAssociatedProductKey(productLicenseViewModel.Name,
                productLicenseViewModel.SelectedProductKeyForActivation.ToString());
            productLicenseViewModel.SelectedEntitlementId = entitlementId;
            productLicenseViewModel.SelectedProductKey = productLicenseViewModel.SelectedProductKeyForActivation;
            // The case-insensitive check stops an ID from being added twice when the copies differ
            // only in letter case.
            if (!productLicenseViewModel.IncludedWithTheseKeys.Contains(entitlementId, StringComparer.OrdinalIgnoreCase))
            {
                productLicenseViewModel.IncludedWithTheseKeys.Add(entitlementId);
            }
            // Matches the configuration product by exact, case-sensitive name. SaveConfiguration
            // runs only when the ID is actually added.
            var productInConfig = config?.Products
                .FirstOrDefault(p => p.Name == productLicenseViewModel.Name);
            if (productInConfig is not null &&
                !productInConfig.IncludedWithTheseKeys.Contains(entitlementId, StringComparer.OrdinalIgnoreCase))
            {
                productInConfig.IncludedWithTheseKeys.Add(entitlementId);
                config?.SaveConfiguration();
            }
        }
    }

    public async Task NavigateToBeginning()
    {
        // A null configuration falls into the else branch, which also clears the network address
        // and licence key.
        if (LicenseService.LicenseConfiguration?.LicenceMode == LicenseMode.Lease)
        {
            MainViewModel.ErrorMessage = "";
            await NavigateToAccessKeyActivationPage();
        }
        else
        {
            MainViewModel.ErrorMessage = "";
            NetworkServerAddress = "";
            LicenceKey = "";
            await NavigateToInitialActivationPage();
        }
    }

    /// <summary>
    /// Returns true only if one of at most two sync attempts completes without throwing. Failures
    /// are logged rather than rethrown.
    /// </summary>
    public async Task<bool> SynchronizeLicensesUntilExpectedEntitlementOrFeatureIsPresentAsync(string? expectedEntitlementId, IReadOnlyCollection<string>? expectedFeatureNames = null)
    {
        var stopwatch = Stopwatch.StartNew();
        var statusDescription = TranslationManager.Translate("OverlaySynchronizingStarting", Array.Empty<string>());

        using var timerCancellation = new CancellationTokenSource();

        // Records the latest diagnostics and shows each progress log message with the elapsed
        // time. The callback is removed in the finally block.
        LicenseService.SetSyncProgressDetailCallback(info =>
        {
            LastSyncDiagnostics = info.Diagnostics;
            MainViewModel.UpdateBusyOverlayDetail(BuildSyncDetail(info.LogMessage, stopwatch.Elapsed));
        });

        MainViewModel.UpdateBusyOverlayDetail(BuildSyncDetail(statusDescription, TimeSpan.Zero));

        // Refreshes the overlay every second with the fixed starting status, which replaces any
        // message the callback showed. Cancelling makes Task.Delay throw
        // OperationCanceledException, and catching it lets the finally block await this task
        // without an exception.
        var timerTask = Task.Run(async () =>
        {
            try
            {
                while (!timerCancellation.IsCancellationRequested)
                {
                    await Task.Delay(1000, timerCancellation.Token);
                    MainViewModel.UpdateBusyOverlayDetail(BuildSyncDetail(statusDescription, stopwatch.Elapsed));
                }
            }
            catch (OperationCanceledException)
            {
            }
        });

        var syncSucceeded = false;
        try
        {
            try
            {
                await Task.Delay(10);
                await SynchronizeLicensesAsync(expectedEntitlementId, expectedFeatureNames);
                syncSucceeded = true;
            }
            catch (Exception ex1)
            {
                // A timeout on the first attempt returns false with no retry. The finally block
                // still removes the callback and stops the timer.
                if (ex1 is TimeoutException)
                {
                    SetSynchronizationRetryLaterMessage();
                    LicenseLogger.LicenseLog.Warning(ex1, "Licence synchronization was stopped after a persistent Sentinel resource lock");
                    return false;
                }

                LicenseLogger.LicenseLog.Warning(ex1, "First sync attempt failed, retrying after delay");

                try
                {
                    // One retry after 1.5 seconds. If it fails, syncSucceeded stays false.
                    await Task.Delay(1500);
                    await SynchronizeLicensesAsync(expectedEntitlementId, expectedFeatureNames);
                    syncSucceeded = true;
                }
                catch (Exception ex2)
                {
                    if (ex2 is TimeoutException)
                    {
                        SetSynchronizationRetryLaterMessage();
                    }
                    LicenseLogger.LicenseLog.Warning(ex2, "Sync retry also failed - continuing with licence check");
                }
            }
        }
        finally
        {
            // The callback is removed before the timer stops, so no progress message arrives after
            // cleanup.
            LicenseService.SetSyncProgressDetailCallback(null);
            timerCancellation.Cancel();
            await timerTask;
        }

        if (syncSucceeded)
        {
            // The entitlement cache is cleared and the success bar shown only after a successful
            // sync.
            _emsLicenseApi?.ClearEntitlementCache();
            MainViewModel.SetInformationBar(
                TranslationManager.Translate("LicencesSynchronized", Array.Empty<string>()),
                InformationBarStates.Success, false, false);
        }

        return syncSucceeded;
    }

    /// <summary>
    /// Private categories for the outcome of a cloud licence check.
    /// </summary>
    private enum CloudCheckResult
    {
        Available,
        ExpiredOrInvalidKey,
        NoLicenseAvailable,
        Failed
    }
}
