/*
 * Adds and removes the access keys shown for a product suite, and checks each new key against the
 * licensing service. Adding a key first validates and de-duplicates it, then records it in the
 * list and in stored configuration, adjusts the active licence modes, and runs a check suited to
 * the key's mode: a cloud feature check, a lease synchronisation with availability check, or
 * installing a standalone key as a licence. Removing a key undoes the stored state, drops modes
 * that no remaining key supports, and refreshes availability. Lease synchronisations go through
 * one lock-guarded active task, so requests expecting the same result share it and differing
 * requests queue behind it. Results reach the user through the main view model's information bar,
 * busy overlay and each entry's status text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Threading.Tasks;
using Avalonia.Threading;
using Avalonia;
using MELVENIX.One.Licensing.Thales.LicenseManager.Services;
using MELVENIX.One.Licensing.Thales.Enums;
using MELVENIX.One.Licensing.Thales.LicenseManager.Views;

namespace MELVENIX.One.Licensing.Thales.LicenseManager.ViewModels;

#pragma warning disable IL2026, IL3050

public partial class ProductSuiteViewModel : ViewModelBase
{
    /// <summary>
    /// Nothing changes until every check has passed. Only then is the input cleared and the entry
    /// added, and the entry goes into the list before the check runs, because the check writes its
    /// progress and result into that entry's status.
    /// </summary>
    private async Task AddAccessKey()
    {
        var key = LicenceKey?.Trim();

        if (string.IsNullOrEmpty(key))
        {
            return;
        }

        // The mode is derived from the key text itself, and an unrecognised key comes back as
        // Unknown, which ValidateAccessKey rejects.
        var keyMode = GetLicenceModeFromKey(key);

        if (!ValidateAccessKey(key, keyMode))
        {
            return;
        }

        // If the lease customer check fails, the typed key is left in the input, unlike the
        // rejections in ValidateAccessKey, which all clear it.
        if (!await ValidateLeaseKeyCustomer(keyMode))
        {
            return;
        }

        LicenceKey = string.Empty;
        // A missing description becomes empty, and PersistAccessKey skips storing an empty
        // description.
        var keyDescription = ActivationEntryDescription?.Trim() ?? string.Empty;
        var newEntry = new AccessKeyEntry(key, keyMode.GetDisplayName(), keyDescription);
        ConfiguredAccessKeys.Add(newEntry);
        NotifyAccessKeysChanged();
        // The token or entitlement is stored before the mode is adjusted and licensing is
        // reconfigured, so both of those steps run after the key is already saved.
        PersistAccessKey(key, keyMode, keyDescription);
        EnsureLicenseModeForKey(keyMode);
        ConfigureLicensingAfterAddingKey();

        // The result is a boxed CloudCheckResult for cloud keys and null otherwise. A cloud result
        // other than Available is then shown again in the Error state, replacing the bar that the
        // cloud check itself set.
        var checkResult = await RunLicenceCheckForKey(keyMode, newEntry);
        ShowCloudCheckErrorIfNeeded(keyMode, checkResult);

        // Lease groups are rebuilt and these properties are raised so that views depending on how
        // many lease keys exist can switch between the combined and tabbed layouts.
        if (keyMode == LicenseMode.Lease)
        {
            RefreshLeaseKeyGroups();
            OnPropertyChanged(nameof(HasActivatedLeaseKeys));
            OnPropertyChanged(nameof(HasMultipleLeaseKeys));
            OnPropertyChanged(nameof(ShowCombinedLeaseView));
            OnPropertyChanged(nameof(ShowTabbedLeaseView));
        }
    }

    /// <summary>
    /// Only lease keys are checked, and only when entitlement ids are already known. The new key is
    /// not in _entitlementIds yet at this point, so the first lease key always passes.
    /// </summary>
    private async Task<bool> ValidateLeaseKeyCustomer(LicenseMode keyMode)
    {
        if (keyMode != LicenseMode.Lease || _entitlementIds.Count <= 0)
        {
            return true;
        }

        return await ValidateLeaseCustomerMatch();
    }

    private void ConfigureLicensingAfterAddingKey()
    {
        ReconfigureLicensingQuietly("Failed to configure licensing after adding access key");
    }

    /// <summary>
    /// Because the parameter is object?, the pattern matches only a boxed CloudCheckResult, so the
    /// null returned for lease and standalone keys never shows anything.
    /// </summary>
    private void ShowCloudCheckErrorIfNeeded(LicenseMode keyMode, object? checkResult)
    {
        if (keyMode == LicenseMode.Cloud &&
            checkResult is CloudCheckResult cloudCheckResult &&
            cloudCheckResult != CloudCheckResult.Available)
        {
            MainViewModel!.SetInformationBar(
                TranslationManager.Translate(GetCloudCheckStatusText(cloudCheckResult)),
                InformationBarStates.Error,
                true,
                true);
        }
    }

    /// <summary>
    /// There are three rejections, each of which clears the input: an Unknown mode and a second
    /// cloud key show an error, while a duplicate key is dropped silently. Cloud keys are
    /// recognised by comparing KeyType with the mode's display name, which matches because
    /// AddAccessKey builds entries from that same display name.
    /// </summary>
    private bool ValidateAccessKey(string key, LicenseMode keyMode)
    {
        if (keyMode == LicenseMode.Unknown)
        {
            MainViewModel!.SetInformationBar(TranslationService.Translate("InvalidAccessKey"), InformationBarStates.Error, true, true);
            LicenceKey = string.Empty;
            return false;
        }

        if (keyMode == LicenseMode.Cloud &&
            ConfiguredAccessKeys.Any(e => e.KeyType == LicenseMode.Cloud.GetDisplayName()))
        {
            MainViewModel!.SetInformationBar(TranslationService.Translate("OnlyOneCloudKeyAllowed"), InformationBarStates.Error, true, true);
            LicenceKey = string.Empty;
            return false;
        }

        if (ContainsAccessKey(ConfiguredAccessKeys, key))
        {
            LicenceKey = string.Empty;
            return false;
        }

        return true;
    }

    /// <summary>
    /// A cloud key becomes the stored registration token and the current cloud key. A lease key is
    /// added to _entitlementIds unless an entry differing only in case is already there, and is
    /// stored as an entitlement id. A standalone key is not stored here; it is installed by
    /// RunLicenceCheckForKey. A non-empty description is stored for a key of any mode.
    /// </summary>
    private void PersistAccessKey(string key, LicenseMode keyMode, string keyDescription)
    {
        if (keyMode == LicenseMode.Cloud)
        {
            ScpConfigFileUtils.StoreRegistrationToken(key);
            CurrentCloudKey = key;
        }
        else if (keyMode == LicenseMode.Lease)
        {
            if (!_entitlementIds.Contains(key, StringComparer.OrdinalIgnoreCase))
            {
                _entitlementIds.Add(key);
            }

            NotifyLeaseKeysChanged();
            LicenseService.LicenseConfiguration?.StoreEntitlementId(key);
        }

        if (!string.IsNullOrEmpty(keyDescription))
        {
            LicenseService.LicenseConfiguration?.StoreKeyDescription(key, keyDescription);
        }
    }

    /// <summary>
    /// If no mode is set yet, the key's mode becomes the stored mode. If a different mode is
    /// already active, the key's mode is added next to it. For example, with Cloud active, adding a
    /// lease key calls AddModeToExistingModes(Lease), and adding a second key of the active mode
    /// does nothing.
    /// </summary>
    private void EnsureLicenseModeForKey(LicenseMode keyMode)
    {
        if (LicenceMode != LicenseMode.Unknown && LicenceMode == keyMode)
        {
            return;
        }

        if (LicenceMode != LicenseMode.Unknown && keyMode != LicenceMode)
        {
            AddModeToExistingModes(keyMode);
        }
        else
        {
            StoreLicenseMode(keyMode);
        }
    }

    /// <summary>
    /// Only the cloud branch returns a value. Lease keys trigger a synchronisation and check,
    /// standalone keys are installed directly, and both of these return null.
    /// </summary>
    private async Task<object?> RunLicenceCheckForKey(LicenseMode keyMode, AccessKeyEntry entry)
    {
        if (keyMode == LicenseMode.Cloud)
        {
            return await RunCloudLicenceCheckForEntry(entry);
        }

        if (keyMode == LicenseMode.Lease)
        {
            await RunLeaseSyncAndCheckForEntry(entry);
        }

        // A standalone key is a licence line for the licence source.
        if (keyMode == LicenseMode.AccessKey)
        {
            InstallLicence(entry.Key);
        }

        return null;
    }

    /// <summary>
    /// A lease key cannot be removed while any licence is locked to the device through it. After
    /// removal the steps run in a fixed order: cleanup by key type, mode pruning (which reads the
    /// now smaller key list), a mode refresh, reconfiguration, and finally an availability refresh
    /// for the removed key's kind.
    /// </summary>
    private async Task RemoveAccessKey(AccessKeyEntry entry)
    {
        if (entry == null)
        {
            return;
        }

        if (entry.KeyType == LicenseMode.Lease.GetDisplayName() && HasProductsLockedToDeviceForKey(entry.Key))
        {
            MainViewModel!.SetInformationBar(
                TranslationManager.Translate("CannotRemoveKeyWithDeviceLockedProducts"),
                InformationBarStates.Error,
                true,
                true);
            return;
        }

        // The result of Remove is discarded, so the cleanup below still runs for an entry that was
        // not in the list.
        _ = ConfiguredAccessKeys.Remove(entry);
        NotifyAccessKeysChanged();
        CleanUpRemovedAccessKey(entry);
        RemoveOrphanedModes();
        RefreshActiveLicenseModes();
        ReconfigureLicensingQuietly("Failed to reconfigure licensing after removing access key");

        if (entry.KeyType == LicenseMode.Cloud.GetDisplayName())
        {
            await RefreshCloudAvailabilityAfterRemovalAsync("Failed to refresh Cloud availability after removing access key");
        }
        else
        {
            await RefreshAvailabilityAfterRemovalAsync("Failed to refresh availability after removing access key");
        }
    }

    /// <summary>
    /// Each licence is tested against its own persisted entitlement id, which is the selected id if
    /// there is one and otherwise the id associated in configuration.
    /// </summary>
    private bool HasProductsLockedToDeviceForKey(string entitlementId)
    {
        return AllLicences.Any(licence =>
            IsLockedToDeviceForKey(licence, entitlementId, GetPersistedEntitlementId(licence)));
    }

    /// <summary>
    /// Only licences made available by a lease result can be locked. A persisted id decides the
    /// match on its own, compared without regard to case. Without one, the licence counts as locked
    /// to the key when nothing is selected and the key is among IncludedWithTheseKeys, so id "ABC"
    /// matches a licence included with ["abc","def"].
    /// </summary>
    internal static bool IsLockedToDeviceForKey(LicenceInfoViewModel licence, string entitlementId, string? persistedEntitlementId)
    {
        if (!licence.IsAvailableViaLeaseResult)
        {
            return false;
        }

        if (!string.IsNullOrEmpty(persistedEntitlementId))
        {
            return string.Equals(persistedEntitlementId, entitlementId, StringComparison.OrdinalIgnoreCase);
        }

        return string.IsNullOrEmpty(licence.SelectedEntitlementId) &&
            licence.IncludedWithTheseKeys.Contains(entitlementId, StringComparer.OrdinalIgnoreCase);
    }

    /// <summary>
    /// A selected entitlement id takes precedence. Otherwise the configured product with exactly
    /// the same Name supplies its associated id, and the result is null when there is no
    /// configuration or no such product.
    /// </summary>
    private string? GetPersistedEntitlementId(LicenceInfoViewModel licence)
    {
        if (!string.IsNullOrEmpty(licence.SelectedEntitlementId))
        {
            return licence.SelectedEntitlementId;
        }

        var config = LicenseService.LicenseConfiguration;

        return config?.Products.FirstOrDefault(product => product.Name == licence.Name)?.AssociatedEntitlementId;
    }

    /// <summary>
    /// For a cloud key this clears the token, the current key and the remembered successful key.
    /// For a lease key it removes the entitlement, detaches the key from its products, and then
    /// drops licences whose products are no longer configured. Other key types need no cleanup
    /// here.
    /// </summary>
    private void CleanUpRemovedAccessKey(AccessKeyEntry entry)
    {
        if (entry.KeyType == LicenseMode.Cloud.GetDisplayName())
        {
            ScpConfigFileUtils.ClearRegistrationToken();
            CurrentCloudKey = string.Empty;
            _lastSuccessfulCloudCheckKey = null;
            MainViewModel!.SetInformationBar(
                TranslationManager.Translate("CloudKeyRemoved"),
                InformationBarStates.Success,
                false,
                false);
        }
        else if (entry.KeyType == LicenseMode.Lease.GetDisplayName())
        {
            RemoveEntitlement(entry.Key);
            LicenseService.LicenseConfiguration?.RemoveKeyFromProducts(entry.Key);
            SyncLicencesWithConfiguration();
            NotifyLeaseKeysChanged();
        }
    }

    /// <summary>
    /// Cloud results are cleared for every licence and are repopulated only if Cloud is still among
    /// the service's modes after pruning. Failures are logged and not rethrown, because the key
    /// removal has already happened.
    /// </summary>
    private async Task RefreshCloudAvailabilityAfterRemovalAsync(string errorMessage)
    {
        try
        {
            ResetCloudResultsForAllLicences();

            if (LicenseService?.LicenseModes?.Contains(LicenseMode.Cloud) == true)
            {
                await RunCheckWithElapsedOverlay(
                    TranslationManager.Translate("OverlayCheckingCloudLicence"),
                    PopulateCloudResultsForAllLicencesAsync);
            }
        }
        catch (Exception ex)
        {
            LicenseLogger.LicenseLog.Error(ex, errorMessage);
        }
    }

    /// <summary>
    /// Only the Cloud and Lease modes are pruned, each when no key of that type remains. For
    /// example, with keys [Lease] and modes [Cloud, Lease], Cloud is removed and the code switches
    /// to [Lease]. If no mode remains, the stored mode becomes Unknown.
    /// </summary>
    private void RemoveOrphanedModes()
    {
        var hasCloudKeys = ConfiguredAccessKeys.Any(e => e.KeyType == LicenseMode.Cloud.GetDisplayName());
        var hasLeaseKeys = ConfiguredAccessKeys.Any(e => e.KeyType == LicenseMode.Lease.GetDisplayName());
        var modesToRemove = new List<LicenseMode>();

        if (!hasCloudKeys && LicenseService.LicenseModes.Contains(LicenseMode.Cloud))
        {
            modesToRemove.Add(LicenseMode.Cloud);
        }

        if (!hasLeaseKeys && LicenseService.LicenseModes.Contains(LicenseMode.Lease))
        {
            modesToRemove.Add(LicenseMode.Lease);
        }

        if (modesToRemove.Count == 0)
        {
            return;
        }

        var remainingModes = LicenseService.LicenseModes
            .Where(m => !modesToRemove.Contains(m) && m != LicenseMode.Unknown && m != LicenseMode.Unknown)
            .ToList();

        if (remainingModes.Count > 0)
        {
            SwitchToRemainingModes(remainingModes);
        }
        else
        {
            StoreLicenseMode(LicenseMode.Unknown);
        }
    }

    /// <summary>
    /// Licences whose names are not configured products are removed, except the
    /// ACTIVATION_VALIDATION entry. A missing configuration therefore removes every other licence.
    /// Licences is raised only when something was actually removed.
    /// </summary>
    private void SyncLicencesWithConfiguration()
    {
        if (_licences is null)
        {
            return;
        }

        var configProductNames = new HashSet<string>(
            LicenseService?.LicenseConfiguration?.Products?.Select(p => p.Name)
            ?? Enumerable.Empty<string>());

        if (_licences.RemoveAll(l => !configProductNames.Contains(l.Name) && l.Name != "ACTIVATION_VALIDATION") > 0)
        {
            OnPropertyChanged(nameof(Licences));
        }
    }

    /// <summary>
    /// Without configured features the check fails at once and the service is not called. The
    /// per-feature checks are synchronous, so they run on the thread pool. Afterwards every
    /// licence's cloud result is repopulated, so each row reflects the new key.
    /// </summary>
    private async Task<CloudCheckResult> RunCloudLicenceCheckForEntry(AccessKeyEntry entry)
    {
        var features = GetConfiguredFeatureNames();

        if (features.Count == 0)
        {
            entry.LicenceCheckStatus = TranslationManager.Translate("StatusNoFeaturesConfigured");
            return CloudCheckResult.Failed;
        }

        entry.LicenceCheckStatus = TranslationManager.Translate("StatusCheckingPleaseWait");

        var checkResult = await Task.Run(() => CheckCloudFeaturesAvailability(features));
        entry.LicenceCheckStatus = GetCloudCheckStatusText(checkResult);
        UpdateLastSuccessfulCloudKey(entry.Key, checkResult == CloudCheckResult.Available);

        ShowCloudLicenceCheckResult(entry.LicenceCheckStatus, GetCloudLicenceCheckState(checkResult));

        await PopulateCloudResultsForAllLicencesAsync();
        return checkResult;
    }

    /// <summary>
    /// Available is shown as Success and an expired or invalid key as Error. NoLicenseAvailable and
    /// Failed are both shown as Warning.
    /// </summary>
    private static InformationBarStates GetCloudLicenceCheckState(CloudCheckResult result) => result switch
    {
        CloudCheckResult.Available => InformationBarStates.Success,
        CloudCheckResult.ExpiredOrInvalidKey => InformationBarStates.Error,
        _ => InformationBarStates.Warning
    };

    /// <summary>
    /// Every state except Success passes true as the first flag, and only Error passes true as the
    /// second flag.
    /// </summary>
    private void ShowCloudLicenceCheckResult(string message, InformationBarStates state)
    {
        MainViewModel!.SetInformationBar(
            message,
            state,
            state != InformationBarStates.Success,
            state == InformationBarStates.Error);
    }

    /// <summary>
    /// Feature names from all configured products are merged, and duplicates are removed with the
    /// default case-sensitive comparison.
    /// </summary>
    private List<string> GetConfiguredFeatureNames()
    {
        return (LicenseService?.LicenseConfiguration?.Products ?? [])
            .SelectMany(p => p.FeatureNames)
            .Distinct()
            .ToList();
    }

    /// <summary>
    /// The first available feature ends the loop with Available. Otherwise an expired result
    /// outranks NoLicenseAvailable, which outranks Failed. For example, [Failed,
    /// NoLicenseAvailable, ExpiredOrInvalidKey] gives ExpiredOrInvalidKey, [Failed,
    /// NoLicenseAvailable] gives NoLicenseAvailable, and an empty list gives Failed.
    /// </summary>
    private CloudCheckResult CheckCloudFeaturesAvailability(IEnumerable<string> features)
    {
        var hasExpiredOrInvalidKey = false;
        var hasNoLicenseAvailable = false;

        foreach (var feature in features)
        {
            var featureResult = CheckCloudFeatureAvailability(feature);
            if (featureResult is CloudCheckResult.Available)
            {
                return CloudCheckResult.Available;
            }
            if (featureResult is CloudCheckResult.ExpiredOrInvalidKey)
            {
                hasExpiredOrInvalidKey = true;
            }
            if (featureResult is CloudCheckResult.NoLicenseAvailable)
            {
                hasNoLicenseAvailable = true;
            }
        }

        return hasExpiredOrInvalidKey
            ? CloudCheckResult.ExpiredOrInvalidKey
            : !hasNoLicenseAvailable
                ? CloudCheckResult.Failed
                : CloudCheckResult.NoLicenseAvailable;
    }

    /// <summary>
    /// Service error codes are mapped onto the smaller result set: LicenseExpired becomes
    /// ExpiredOrInvalidKey, FeatureNotAvailable becomes NoLicenseAvailable, and anything else
    /// becomes Failed. An exception is logged at debug level and also becomes Failed, so one
    /// failing feature does not stop the loop in CheckCloudFeaturesAvailability.
    /// </summary>
    private CloudCheckResult CheckCloudFeatureAvailability(string feature)
    {
        try
        {
            var (checkResult, featureInfo) = LicenseService!.CheckForLicenseAvailabilityForCloudMode(feature, "");
            if (checkResult == LicenseCheckResult.Available)
            {
                return CloudCheckResult.Available;
            }

            if (featureInfo.ErrorStatusCode == LicensingErrorCode.LicenseExpired)
            {
                return CloudCheckResult.ExpiredOrInvalidKey;
            }

            return featureInfo.ErrorStatusCode == LicensingErrorCode.FeatureNotAvailable
                ? CloudCheckResult.NoLicenseAvailable
                : CloudCheckResult.Failed;
        }
        catch (Exception ex)
        {
            LicenseLogger.LicenseLog.Debug($"Cloud licence check failed for feature '{feature}': {ex.Message}");
            return CloudCheckResult.Failed;
        }
    }

    /// <summary>
    /// The same text is written to the entry's status and, for cloud failures, to the error bar
    /// shown by ShowCloudCheckErrorIfNeeded.
    /// </summary>
    private static string GetCloudCheckStatusText(CloudCheckResult result) => result switch
    {
        CloudCheckResult.Available => TranslationManager.Translate("StatusOk"),
        CloudCheckResult.ExpiredOrInvalidKey => TranslationManager.Translate("StatusExpiredActivationKey"),
        CloudCheckResult.NoLicenseAvailable => TranslationManager.Translate("StatusNoCloudLicenseAvailable"),
        _ => TranslationManager.Translate("StatusFailed")
    };

    /// <summary>
    /// A success remembers the key. A failure forgets the remembered key only when it is the same
    /// key, compared by case, so a failed check of one key leaves another key's earlier success in
    /// place.
    /// </summary>
    private void UpdateLastSuccessfulCloudKey(string key, bool available)
    {
        if (available)
        {
            _lastSuccessfulCloudCheckKey = key;
            return;
        }

        if (string.Equals(_lastSuccessfulCloudCheckKey, key, StringComparison.Ordinal))
        {
            _lastSuccessfulCloudCheckKey = null;
        }
    }

    /// <summary>
    /// The user sees the work in stages: synchronise, check the configuration and product licences,
    /// fill in cloud and network results, then check lease availability and regroup. The success
    /// message appears only when a lease licence is available.
    /// </summary>
    private async Task RunLeaseSyncAndCheckForEntry(AccessKeyEntry entry)
    {
        entry.LicenceCheckStatus = TranslationManager.Translate("SynchronizingLicencesPleaseWait");
        MainViewModel!.SetInformationBar(
            TranslationManager.Translate("SynchronizingLicencesPleaseWait"),
            InformationBarStates.Information, true, false);

        MainViewModel.ShowBusyOverlay(TranslationManager.Translate("OverlaySynchronizing"));
        await SynchronizeLicensesWithRetry();

        try
        {
            if (CheckLicenseConfiguration())
            {
                await CheckAvailableProductLicenses();
            }

            MainViewModel.UpdateBusyOverlayDetail(TranslationManager.Translate("OverlayCheckingCloudLicence"));

            await PopulateCloudResultsForAllLicencesAsync();
            await PopulateNetworkResultsForAllLicencesAsync();

            entry.LicenceCheckStatus = TranslationManager.Translate("CheckingAvailabilityPleaseWait");
            MainViewModel.SetInformationBar(
                TranslationManager.Translate("CheckingAvailabilityPleaseWait"),
                InformationBarStates.Information, true, false);

            MainViewModel.UpdateBusyOverlayDetail(TranslationManager.Translate("OverlayCheckingAvailability"));

            var isAvailable = await GetLeaseLicenceAvailability();
            RefreshLeaseKeyGroups();

            // The status is returned as a translation key and is translated here for the entry.
            var (statusText, _) = DetermineLeaseAvailabilityStatusForKey(entry.Key);
            entry.LicenceCheckStatus = TranslationManager.Translate(statusText);

            if (isAvailable)
            {
                MainViewModel.SetInformationBar(
                    TranslationManager.Translate("KeyEnteredSuccessful"),
                    InformationBarStates.Success, false, false);
            }
        }
        catch (Exception ex)
        {
            LicenseLogger.LicenseLog.Error(ex, "Failed to check lease licence availability");
            entry.LicenceCheckStatus = TranslationManager.Translate("StatusCheckFailed");
            MainViewModel.SetInformationBar(
                "Error: " + ex.Message, InformationBarStates.Error, true, true);
        }
        finally
        {
            MainViewModel.HideBusyOverlay();
        }
    }

    /// <summary>
    /// Requests are combined under _syncGate. A request with the same expectations as the running
    /// task shares that task. A request with different expectations is chained after the running
    /// task and becomes the new active task. Otherwise a fresh synchronisation starts. For example,
    /// while A runs for E1, another E1 call awaits A, and an E2 call creates B, which waits for A
    /// and then syncs.
    /// </summary>
    private async Task<bool> SynchronizeLicensesWithRetry(
        string? expectedEntitlementId = null,
        IReadOnlyCollection<string>? expectedFeatureNames = null)
    {
        var expectedFeatureNamesKey = GetExpectedFeatureNamesKey(expectedFeatureNames);
        Task<bool> syncTask;

        lock (_syncGate)
        {
            if (IsActiveSynchronizationMatch(expectedEntitlementId, expectedFeatureNamesKey))
            {
                syncTask = _activeSyncTask!;
            }
            else if (_activeSyncTask is { IsCompleted: false } activeSyncTask)
            {
                syncTask = _activeSyncTask =
                    RunAfterActiveSynchronization(activeSyncTask, expectedEntitlementId, expectedFeatureNames);
                _activeSyncExpectedEntitlementId = expectedEntitlementId;
                _activeSyncExpectedFeatureNamesKey = expectedFeatureNamesKey;
            }
            else
            {
                syncTask = _activeSyncTask =
                    SynchronizeLicensesUntilExpectedEntitlementOrFeatureIsPresentAsync(expectedEntitlementId, expectedFeatureNames);
                _activeSyncExpectedEntitlementId = expectedEntitlementId;
                _activeSyncExpectedFeatureNamesKey = expectedFeatureNamesKey;
            }
        }

        try
        {
            return await syncTask;
        }
        finally
        {
            lock (_syncGate)
            {
                // The fields are cleared only if they still refer to this task. When A's callers
                // finish after B has replaced it, B stays registered.
                if (ReferenceEquals(_activeSyncTask, syncTask))
                {
                    _activeSyncTask = null;
                    _activeSyncExpectedEntitlementId = null;
                    _activeSyncExpectedFeatureNamesKey = null;
                }
            }
        }
    }

    /// <summary>
    /// A completed task never matches, so it is never reused. The entitlement id is compared
    /// without regard to case, and the feature key is compared by ordinal because
    /// GetExpectedFeatureNamesKey has already normalised it. Two null ids count as equal.
    /// </summary>
    private bool IsActiveSynchronizationMatch(
        string? expectedEntitlementId,
        string expectedFeatureNamesKey)
    {
        return _activeSyncTask is { IsCompleted: false } &&
            string.Equals(
                _activeSyncExpectedEntitlementId,
                expectedEntitlementId,
                StringComparison.OrdinalIgnoreCase) &&
            string.Equals(
                _activeSyncExpectedFeatureNamesKey,
                expectedFeatureNamesKey,
                StringComparison.Ordinal);
    }

    /// <summary>
    /// Names are reduced to an order- and case-independent key: blanks are dropped, names are
    /// trimmed, de-duplicated without regard to case, sorted, upper-cased, and joined with the
    /// Unicode unit separator. [" b", "A", "a"] and ["B", "a"] give the same key, and a null list
    /// and an empty list also match each other.
    /// </summary>
    private static string GetExpectedFeatureNamesKey(IReadOnlyCollection<string>? expectedFeatureNames)
    {
        return string.Join(
            "\u001F",
            (expectedFeatureNames ?? Array.Empty<string>())
                .Where(name => !string.IsNullOrWhiteSpace(name))
                .Select(name => name.Trim())
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .OrderBy(name => name, StringComparer.OrdinalIgnoreCase)
                .Select(name => name.ToUpperInvariant()));
    }

    /// <summary>
    /// A failure of the earlier synchronisation is only logged as a warning, so the queued
    /// synchronisation still runs.
    /// </summary>
    private async Task<bool> RunAfterActiveSynchronization(
        Task<bool> activeSyncTask,
        string? expectedEntitlementId,
        IReadOnlyCollection<string>? expectedFeatureNames)
    {
        try
        {
            _ = await activeSyncTask;
        }
        catch (Exception ex)
        {
            LicenseLogger.LicenseLog.Warning(
                ex,
                "Active synchronization failed before queued synchronization for entitlement {ExpectedEntitlementId}",
                expectedEntitlementId);
        }

        return await SynchronizeLicensesUntilExpectedEntitlementOrFeatureIsPresentAsync(expectedEntitlementId, expectedFeatureNames);
    }

    /// <summary>
    /// The overload is chosen by how much is expected: nothing, an entitlement id alone, or an id
    /// together with features. Features are ignored when no id is given.
    /// </summary>
    private Task SynchronizeLicensesAsync(
        string? expectedEntitlementId,
        IReadOnlyCollection<string>? expectedFeatureNames)
    {
        if (string.IsNullOrEmpty(expectedEntitlementId))
        {
            return LicenseService.SynchronizeLicensesAsync();
        }

        if (expectedFeatureNames is null || expectedFeatureNames.Count == 0)
        {
            return LicenseService.SynchronizeLicensesAsync(expectedEntitlementId);
        }

        return LicenseService.SynchronizeLicensesAsync(expectedEntitlementId, expectedFeatureNames);
    }

    private void SetSynchronizationRetryLaterMessage()
    {
        MainViewModel!.SetInformationBar(
            TranslationManager.Translate("DeviceLockedSynchronizationInProgressRetryLater"),
            InformationBarStates.Warning,
            false,
            false);
    }

    private void UpdateSyncOverlayProgress(SyncProgressInfo progress)
    {
        MainViewModel!.UpdateBusyOverlayDetail(
            BuildSyncDetail(progress.StatusDescription, progress.Elapsed));
    }

    /// <summary>
    /// Minutes come from TotalMinutes and are not wrapped into hours. For example, 75 seconds gives
    /// 01:15 and 3725 seconds gives 62:05.
    /// </summary>
    private static string FormatElapsedTimeWithPadding(TimeSpan elapsed)
    {
        var mins = (int)elapsed.TotalMinutes;
        var secs = elapsed.Seconds;
        return $"{mins:00}:{secs:00}";
    }
}
#pragma warning restore IL2026, IL3050
