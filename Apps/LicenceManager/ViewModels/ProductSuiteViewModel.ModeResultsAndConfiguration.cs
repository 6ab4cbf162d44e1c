/*
 * Fills the cloud and network result slots on every licence view model by checking feature
 * availability, and clears those slots again. It runs the main licence availability check and
 * turns its outcome into an information-bar message, and it drives startup: reading the
 * configuration, choosing the licence mode, building the licence list and navigating to the
 * matching page. Population and availability checks process products through Parallel.ForEachAsync
 * with at most four in flight. Each call shares one ConcurrentDictionary of feature results across
 * its products, so a product can reuse a result another product already stored. After each batch,
 * property-change notifications make bound lists, headers and section flags re-read the updated
 * results.
 */
using static MELVENIX.One.Licensing.Thales.LicenseLogger;
using System.Collections.ObjectModel;
using System.Collections.Concurrent;
using ReactiveUI;
using System.Diagnostics;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using Avalonia.Threading;
using MELVENIX.One.Licensing.Thales.Enums;
using MELVENIX.One.Licensing.Thales.LicenseManager.Services;
using MELVENIX.One.Licensing.Thales.LicenseManager.Views;
using Microsoft.Win32;
using Avalonia.Interactivity;

namespace MELVENIX.One.Licensing.Thales.LicenseManager.ViewModels;

public partial class ProductSuiteViewModel : ViewModelBase
{
    // Network result population
    private async Task PopulateNetworkResultsForAllLicencesAsync()
    {
        // The shared population routine reads LicenseService.LicenseConfiguration without a null
        // check, so this guard must stay ahead of that call.
        if (LicenseService == null)
        {
            return;
        }

        var currentModes = LicenseService.LicenseModes ?? [];
        // Network results are only filled in when Network is among the
        // active modes.
        if (!currentModes.Contains(LicenseMode.Network))
        {
            return;
        }

        // Only server names are passed on. With no servers configured the method returns and the
        // existing network results are left as they were; they are not reset.
        var servers = NetworkLicenceWorkflow.ConfiguredServers.Select(entry => entry.Name).ToList();
        if (servers.Count == 0)
        {
            return;
        }

        // Wraps the synchronous cross-server check in Task.Run so blocking server calls do not
        // stall the awaiting caller. It captures this server list and Version for every feature
        // checked.
        async Task<(LicenseCheckResult Result, FeatureInfo? FeatureInfo)> CheckFeature(string featureName)
        {
            return await Task.Run(() => NetworkLicenceWorkflow.CheckFeatureAcrossServers(featureName, Version, servers));
        }

        // The trailing names are the properties raised once every product has been processed, so
        // the network lists and tab header refresh together.
        await PopulateModeResultsForAllLicencesAsync(
            LicenseMode.Network,
            product => product.NetworkResult,
            CheckFeature,
            nameof(NetworkLicences),
            nameof(NetworkProductLicenses),
            nameof(NetworkExtensionLicenses),
            nameof(NetworkLicenceTabHeader));
    }

    // Mode result clearing
    private void ResetModeResultsForAllLicences()
    {
        // Clears both the cloud and the network slot on every licence, then raises the filtered
        // lists, tab headers and section visibility flags for both modes so no stale result stays
        // on screen.
        foreach (LicenceInfoViewModel model in AllLicences)
        {
            model.CloudResult.Reset();
            model.NetworkResult.Reset();
        }

        OnPropertyChanged(nameof(CloudLicences));
        OnPropertyChanged(nameof(CloudProductLicenses));
        OnPropertyChanged(nameof(CloudExtensionLicenses));
        OnPropertyChanged(nameof(NetworkLicences));
        OnPropertyChanged(nameof(NetworkProductLicenses));
        OnPropertyChanged(nameof(NetworkExtensionLicenses));
        OnPropertyChanged(nameof(CloudLicenceTabHeader));
        OnPropertyChanged(nameof(NetworkLicenceTabHeader));
        OnPropertyChanged(nameof(ShowCloudResultsSection));
        OnPropertyChanged(nameof(ShowNetworkResultsSection));
        OnPropertyChanged(nameof(ShowAnyResultsSection));
        // Runs last, after every result has been cleared and every flag has been raised.
        EnsureVisibleResultTabSelected();
    }

    /// <summary>
    /// Network-only variant: cloud results are untouched, so none of the cloud properties are
    /// raised.
    /// </summary>
    private void ResetNetworkResultsForAllLicences()
    {
        foreach (LicenceInfoViewModel model in AllLicences)
        {
            model.NetworkResult.Reset();
        }

        OnPropertyChanged(nameof(NetworkLicences));
        OnPropertyChanged(nameof(NetworkProductLicenses));
        OnPropertyChanged(nameof(NetworkExtensionLicenses));
        OnPropertyChanged(nameof(NetworkLicenceTabHeader));
        OnPropertyChanged(nameof(ShowNetworkResultsSection));
        OnPropertyChanged(nameof(ShowAnyResultsSection));
        EnsureVisibleResultTabSelected();
    }

    // Mode result population (shared logic)
    private async Task PopulateModeResultsForAllLicencesAsync(
        LicenseMode mode,
        Func<LicenceInfoViewModel, ModeLicenceResult> resultSelector,
        Func<string, Task<(LicenseCheckResult Result, FeatureInfo? FeatureInfo)>> checkFeature,
        params string[] propertyNames)
    {
        // Snapshot of the licences, so changes to the collection while the parallel loop awaits do
        // not affect which products are checked.
        var productsToCheck = AllLicences.ToArray();
        // With no licences the method returns before raising any notification.
        if (productsToCheck.Length == 0)
        {
            return;
        }

        // Cache lives for this call only, so each population queries afresh rather than reusing
        // results from an earlier run.
        var checkedFeatures = new ConcurrentDictionary<string, (LicenseCheckResult Result, FeatureInfo? FeatureInfo)>();
        // A missing configuration counts as false, so only each product's first feature is
        // checked.
        var checkAllFeatures = LicenseService.LicenseConfiguration?.CheckAllFeaturesForProductAvailability ?? false;

        // Up to four products are checked at once. The cancellation token is not used.
        await Parallel.ForEachAsync(productsToCheck, new ParallelOptions { MaxDegreeOfParallelism = 4 },
            async (product, ct) =>
            {
                try
                {
                    await PopulateModeResultForProductAsync(product, resultSelector(product), checkedFeatures, checkFeature, checkAllFeatures);
                }
                catch (Exception ex)
                {
                    // A failure for one product is logged at Debug level and only that product's
                    // slot is reset. The exception is caught here, so the loop and the other
                    // products carry on.
                    LicenseLog.Debug(ex, "{mode}-mode availability check failed for '{product}'", mode, product.Name);
                    resultSelector(product).Reset();
                }
            });

        // Notifications are raised only after every product has finished, once per batch rather
        // than once per product.
        foreach (var propertyName in propertyNames)
        {
            OnPropertyChanged(propertyName);
        }

        OnPropertyChanged(nameof(ShowCloudResultsSection));
        OnPropertyChanged(nameof(ShowNetworkResultsSection));
        OnPropertyChanged(nameof(ShowAnyResultsSection));
        EnsureVisibleResultTabSelected();
    }

    private static async Task PopulateModeResultForProductAsync(
        LicenceInfoViewModel product,
        ModeLicenceResult target,
        ConcurrentDictionary<string, (LicenseCheckResult Result, FeatureInfo? FeatureInfo)> checkedFeatures,
        Func<string, Task<(LicenseCheckResult Result, FeatureInfo? FeatureInfo)>> checkFeature,
        bool checkAllFeatures)
    {
        // Null or empty FeatureNames leaves the target untouched; Apply is not called, so any
        // earlier result stays.
        if (product.FeatureNames is not { Length: > 0 })
        {
            return;
        }

        // Example: FeatureNames ["A","B","C"] checks all three when checkAllFeatures is true and
        // only ["A"] when it is false.
        var featureNamesToCheck = checkAllFeatures ? product.FeatureNames : [product.FeatureNames[0]];

        var (result, featureInfo) = await CheckFeaturesWithCacheAsync(featureNamesToCheck, checkedFeatures, checkFeature);

        // Apply receives the result of the last feature checked, which is the first failing
        // feature, or the final feature when all are available.
        target.Apply(result, featureInfo);
    }

    /// <summary>
    /// Checks features in order and stops at the first one that is not Available. Example: A
    /// Available, B NotAvailable returns B's result and C is never checked. An empty array would
    /// return NotAvailable with null info.
    /// </summary>
    private static async Task<(LicenseCheckResult Result, FeatureInfo? FeatureInfo)> CheckFeaturesWithCacheAsync(
        string[] featureNames,
        ConcurrentDictionary<string, (LicenseCheckResult Result, FeatureInfo? FeatureInfo)> checkedFeatures,
        Func<string, Task<(LicenseCheckResult Result, FeatureInfo? FeatureInfo)>> checkFeature)
    {
        var result = LicenseCheckResult.NotAvailable;
        FeatureInfo? featureInfo = null;

        foreach (var featureName in featureNames)
        {
            // A cache hit skips checkFeature entirely for a feature name another product in this
            // batch has already resolved.
            if (checkedFeatures.TryGetValue(featureName, out var cached))
            {
                (result, featureInfo) = cached;
            }
            else
            {
                (result, featureInfo) = await GetAndCacheFeatureResultAsync(featureName, checkedFeatures, checkFeature);
            }

            if (result != LicenseCheckResult.Available)
            {
                break;
            }
        }

        return (result, featureInfo);
    }

    private static async Task<(LicenseCheckResult Result, FeatureInfo? FeatureInfo)> GetAndCacheFeatureResultAsync(
        string featureName,
        ConcurrentDictionary<string, (LicenseCheckResult Result, FeatureInfo? FeatureInfo)> checkedFeatures,
        Func<string, Task<(LicenseCheckResult Result, FeatureInfo? FeatureInfo)>> checkFeature)
    {
        // An exception from checkFeature propagates to the caller and nothing is cached for that
        // name.
        var result = await checkFeature(featureName);
        // Two products can miss the cache for the same name at the same moment and both call
        // checkFeature. TryAdd then keeps the first stored value, while each call still returns
        // its own result.
        checkedFeatures.TryAdd(featureName, result);
        return result;
    }

    // Assignment check
    internal static bool HasAssociatedProductKey(
        List<Product>? licenseConfigurationProducts, LicenceInfoViewModel productLicense)
    {
        // Matches by exact Name and takes the first match. A null product list, no match, or a
        // null or empty key all give false.
        var productFromLicenseConfiguration = licenseConfigurationProducts?.FirstOrDefault(p => p.Name == productLicense.Name);
        return !string.IsNullOrEmpty(productFromLicenseConfiguration?.AssociatedProductKey);
    }

    // License availability checking
    public async Task CheckAvailableProductLicenses(LicenceInfoViewModel[] productLicenses)
    {
        LicenseLog.Information(
            "Checking available product licenses. Count: {count}, Products: {products}",
            productLicenses.Length,
            string.Join(", ", productLicenses.Select(p => p.Name)));

        // Sets the wait cursor and the "checking" message before any check starts; both are
        // replaced once every check has finished.
        CursorService.SetWaitCursor();
        MainViewModel.SetInformationBar(TranslationManager.Translate("CheckingLicences"), InformationBarStates.Information);

        // One cache for this check run, shared by all products checked in parallel.
        var checkedFeatures = new ConcurrentDictionary<string, (LicenseCheckResult Result, FeatureInfo? FeatureInfo)>();

        await Parallel.ForEachAsync(productLicenses, new ParallelOptions { MaxDegreeOfParallelism = 4 },
            async (productLicense, ct) =>
            {
                await CheckAvailableProductLicense(productLicense, checkedFeatures);
                // Busy state and progress are cleared per product as soon as its own check
                // completes, without waiting for the rest.
                productLicense.IsBusy = false;
                productLicense.ProgressLevel = 0;
            });

        // The message is chosen from the combined state of all products after the parallel loop
        // has finished.
        ShowLicenseCheckResultMessage(productLicenses);
        CursorService.SetNormalCursor();

        // These availability-dependent flags are re-raised only after every product has been
        // checked.
        OnPropertyChanged(nameof(AppIsAvailableAndLicenced));
        OnPropertyChanged(nameof(ActivatingLicenseAndAppIsAvailableAndLicenced));
        OnPropertyChanged(nameof(ActivatingLeaseLicense));
        OnPropertyChanged(nameof(ActivatingLeaseLicenseAndLicenseAvailable));
        RefreshColumnWidths();
    }

    private void ShowLicenseCheckResultMessage(LicenceInfoViewModel[] productLicenses)
    {
        // An empty product list is reported as success with the "OK" message.
        if (productLicenses.Length == 0)
        {
            MainViewModel.SetInformationBar(TranslationManager.Translate("OK"), InformationBarStates.Success);
            return;
        }

        var anyLicenceAvailable = HasAnyAvailableLicense(productLicenses);
        var hasConfiguredSources = HasAnyConfiguredActivationSource();

        if (anyLicenceAvailable)
        {
            ShowAvailableLicenseMessage(hasConfiguredSources);
        }
        else
        {
            ShowNoLicenseAvailableMessage(hasConfiguredSources, productLicenses);
        }
    }

    internal static bool HasAnyAvailableLicense(LicenceInfoViewModel[] productLicenses)
    {
        // A product counts as available if its own flag or either its cloud or network result is
        // available.
        return productLicenses.Any(x =>
            x.IsAvailable ||
            x.CloudResult.IsAvailable ||
            x.NetworkResult.IsAvailable);
    }

    private bool HasAnyConfiguredActivationSource()
    {
        // Any one source is enough: a network server, an access key, an entitlement ID or a
        // non-empty cloud key.
        return ConfiguredNetworkServers.Count > 0
               || ConfiguredAccessKeys.Count > 0
               || _entitlementIds.Count > 0
               || !string.IsNullOrEmpty(CurrentCloudKey);
    }

    private void ShowAvailableLicenseMessage(bool hasConfiguredSources)
    {
        if (hasConfiguredSources)
        {
            // Cloud mode reports that a key was entered; every other mode reports a successful
            // activation.
            var messageKey = LicenceMode == LicenseMode.Cloud
                ? "KeyEnteredSuccessful"
                : "ActivationSuccessful";
            MainViewModel.SetInformationBar(TranslationManager.Translate(messageKey), InformationBarStates.Success);
        }
        else
        {
            MainViewModel.SetInformationBar(TranslationManager.Translate("OK"), InformationBarStates.Success);
        }
    }

    private void ShowNoLicenseAvailableMessage(bool hasConfiguredSources, LicenceInfoViewModel[] productLicenses)
    {
        // Without any configured source, the absence of a licence is shown as information rather
        // than as an error.
        if (!hasConfiguredSources)
        {
            var infoMessage = TranslationManager.Translate("NoActiveLicenseDetected") + Environment.NewLine +
                              TranslationManager.Translate("ForInformationOnObtaining");
            MainViewModel.SetInformationBar(infoMessage, InformationBarStates.Information, true);
            return;
        }

        var (message, messageState) = GetLicenseCheckErrorMessage(productLicenses);

        MainViewModel.SetInformationBar(TranslationManager.Translate(message), messageState, true, true);
    }

    private static (string Message, InformationBarStates MessageState) GetLicenseCheckErrorMessage(LicenceInfoViewModel[] productLicenses)
    {
        // The checks run in priority order, so if one product has an unreachable server and
        // another a cloud error, the server message wins. When neither code is present, the
        // generic message is used.
        if (productLicenses.Any(x => x.ErrorStatusCode == LicensingErrorCode.NetworkServerUnreachable))
        {
            return ("CannotContactLicenseServer", InformationBarStates.Error);
        }

        if (productLicenses.Any(x => x.ErrorStatusCode == LicensingErrorCode.CloudLicenseError))
        {
            return ("CloudLicenseError", InformationBarStates.Error);
        }

        return ("NoActiveLicenseDetected", InformationBarStates.Error);
    }

    public async Task CheckAvailableProductLicenses()
    {
        // In Cloud mode the EMS availability check is awaited before any product is checked.
        if (LicenceMode == LicenseMode.Cloud)
        {
            await CheckEMSAvailability();
        }

        LicenseLog.Information("CheckAvailableProductLicenses (no-args): AllLicences count = {count}, _licences is null = {isNull}", AllLicences.Count, _licences == null);
        await CheckAvailableProductLicenses(AllLicences.ToArray());
    }

    // STARTUP
    private void StoreLicenseMode(LicenseMode licenceMode)
    {
        // The mode is persisted to the configuration when one exists. The service mode is assigned
        // only if it differs, and then the view model's own mode is set.
        LicenseService.LicenseConfiguration?.StoreLicenseMode(licenceMode);
        if (LicenseService.LicenseMode != licenceMode)
        {
            LicenseService.LicenseMode = licenceMode;
        }

        LicenceMode = licenceMode;
        // Stamps the mode on each entry of AllLicences before the active modes are refreshed.
        foreach (var product in AllLicences)
        {
            product.LicenseType = licenceMode;
        }
        RefreshActiveLicenseModes();
    }

    private bool CheckLicenseConfiguration()
    {
        var isValid = true;
        // Only Cloud and Lease modes depend on the SCP configuration; other modes always pass.
        if (LicenceMode == LicenseMode.Cloud || LicenceMode == LicenseMode.Lease)
        {
            if (ScpConfigFileUtils.MultipleScpConfigPaths)
            {
                MainViewModel.SetInformationBar(TranslationManager.Translate("MultipleScpConfigPaths"), InformationBarStates.Error, true,
                                                true);
                isValid = false;
            }

            // Both conditions are checked independently, so both can mark the configuration
            // invalid and each sets its own error message.
            if (ScpConfigFileUtils.NoScpEnvironmentVariableDefined)
            {
                MainViewModel.SetInformationBar(TranslationManager.Translate("NoScpEnvironmentVariableDefined"), InformationBarStates.Error,
                                                true, true);
                isValid = false;
            }
        }

        return isValid;
    }

    public async Task InitialiseLicenceConfiguration(bool localDirectoriesOnly)
    {
        var stopwatch = Stopwatch.StartNew();
        LicenseLog.Debug("Startup timing: InitialiseLicenceConfiguration started for product '{product}'", Name);

        try
        {
            LicenseLog.Debug("Initialising licence configuration");

            // The configuration exception is returned rather than thrown, so it can be classified
            // here after the background work completes.
            var configException = await ConfigureLicenceModeAsync(localDirectoriesOnly);
            LicenseLog.Debug("Startup timing: ConfigureLicenseModeFromConfigurationFile completed after {elapsedMs}ms",
                stopwatch.ElapsedMilliseconds);
            HandleConfigurationException(configException);

            // Reached only if handling the configuration exception did not rethrow. Any rethrown
            // exception lands in the catch below, which logs it and shows it as the error message.
            LoadLicenceConfiguration();
            LicenseLog.Debug(
                "Startup timing: InitialiseLicenceConfiguration completed after {elapsedMs}ms; licences={licenceCount}, modes={modes}",
                stopwatch.ElapsedMilliseconds,
                AllLicences.Count,
                string.Join(",", LicenseService.LicenseModes));
        }
        catch (Exception ex)
        {
            LicenseLog.Error(ex, "Failed to configure licensing.");
            MainViewModel.ErrorMessage = TranslationManager.Translate("UnexpectedErrorConfiguringLicensing", ex.Message);
            LicenseLog.Debug("Startup timing: InitialiseLicenceConfiguration failed after {elapsedMs}ms", stopwatch.ElapsedMilliseconds);
        }
    }

    private async Task<Exception?> ConfigureLicenceModeAsync(bool localDirectoriesOnly)
    {
        // The configuration file is read on a thread-pool thread; any exception is captured and
        // returned as a value, with null meaning success.
        return await Task.Run(() =>
        {
            try
            {
                LicenseService.ConfigureLicenseModeFromConfigurationFile(Name, localDirectoriesOnly);
                return null;
            }
            catch (Exception ex)
            {
                return ex;
            }
        });
    }

    private void HandleConfigurationException(Exception? configException)
    {
        // With no exception, or a LicensingException, the mode comes from the configuration. A
        // RemoteSessionException goes to remote-access handling without setting the mode. Any
        // other exception is rethrown to the caller's catch.
        switch (configException)
        {
            case null:
                SetLicenceModeFromConfiguration();
                return;
            case RemoteSessionException:
                HandleRemoteAccessException();
                return;
            case LicensingException licensingError:
                LicenseLog.Warning(licensingError, "Non-fatal licensing exception during configuration");
                SetLicenceModeFromConfiguration();
                MainViewModel.SetInformationBar(licensingError.Message, InformationBarStates.Error,
                    true, true);
                return;
            default:
            {
                throw configException;
            }
        }
    }

    private void SetLicenceModeFromConfiguration()
    {
        // Falls back to Lease when the service or its configuration is null.
        LicenceMode = LicenseService?.LicenseConfiguration?.LicenceMode ?? LicenseMode.Lease;
    }

    private void LoadLicenceConfiguration()
    {
        LicenseLog.Debug("License configuration loaded from file");
        var licenseConfiguration = LicenseService?.LicenseConfiguration;
        // Every setting has a default for a missing configuration: empty description, both
        // activation options off, no entitlements.
        Description = licenseConfiguration?.Description ?? "";
        AllowActivationUsingNetworkServer = licenseConfiguration?.AllowActivationUsingNetworkServer ?? false;
        AllowActivationUsingAccessKey = licenseConfiguration?.AllowActivationUsingAccessKey ?? false;
        // Copies the configured entitlements into a new collection rather than sharing the
        // configuration's list.
        _entitlementIds = new ObservableCollection<string>(licenseConfiguration?.Entitlements ?? []);
        CheckLicenseConfiguration();
        // Stale products are removed before the view models are built, so none are created for
        // them.
        licenseConfiguration?.RemoveProductsWithStaleKeys();
        // A missing configuration or product list yields an empty licence list.
        Licences = licenseConfiguration?.Products?
            .Select(CreateLicenceInfoViewModel)
            .ToList() ?? [];
        // Runs after the licence list is rebuilt. It also sets LicenseType on each entry of
        // AllLicences and refreshes the active modes.
        StoreLicenseMode(LicenceMode);
        NotifyLeaseKeysChanged();
        PrePopulateFromExistingConfiguration();
        MakeSureTheLicenceSupportPageLinkIsSetup();
    }

    private LicenceInfoViewModel CreateLicenceInfoViewModel(Product product)
    {
        // Maps one configured product to a view model. For example, DependentProducts "A, B"
        // splits on commas into ["A", " B"] with entries left untrimmed, and a whitespace-only
        // value gives an empty list. An AssociatedProductKey that is not a GUID becomes
        // Guid.Empty.
        var licence = new LicenceInfoViewModel(this)
        {
            Name = product.Name,
            DisplayName = product.DisplayName,
            IconPath = product.IconPath,
            FeatureNames = product.FeatureNames,
            IsExtension = product.IsExtension,
            CanBeDisabled = product.CanDisable,
            DisplayIndex = product.Index,
            Disabled = product.Disabled,
            SelectedEntitlementId = product.AssociatedEntitlementId,
            DependentProducts = product.DependentProducts.Trim() != string.Empty
                ? product.DependentProducts?.Split(',').ToList() ?? []
                : [],
            SelectedProductKey = Guid.TryParse(product.AssociatedProductKey, out var parsedKey) ? parsedKey : Guid.Empty,
            IncludedWithTheseKeys = product.IncludedWithTheseKeys.ToList()
        };
        return licence;
    }

    private void MakeSureTheLicenceSupportPageLinkIsSetup()
    {
        // Reads DisplayLicenseSupport once so its getter runs, then raises its change so bindings
        // read it again.
        var _ = DisplayLicenseSupport;
        OnPropertyChanged(nameof(DisplayLicenseSupport));
    }

    public async Task InitialiseLicenceManager()
    {
        var stopwatch = Stopwatch.StartNew();
        // Logs the current page type, or "<null>" if no page is shown yet.
        LicenseLog.Debug("Startup timing: InitialiseLicenceManager started; mode={mode}, currentPage={page}", LicenceMode, CurrentPage?.GetType().Name ?? "<null>");

        await NavigateToPage(LicenceMode);

        LicenseLog.Debug("Startup timing: InitialiseLicenceManager completed after {elapsedMs}ms; currentPage={page}",
            stopwatch.ElapsedMilliseconds,
            CurrentPage?.GetType().Name ?? "<null>");
    }

    /// <summary>
    /// Awaits the navigation chosen by mode. Lease and Cloud share one page and Network has its
    /// own.
    /// </summary>
    private async Task NavigateToPage(LicenseMode licenceMode)
    {
        switch (licenceMode)
        {
            // Lease (device-locked) shares the cloud page.
            case LicenseMode.Lease:
            case LicenseMode.Cloud:
                await NavigateToActivationPage(LicenseModePageIndex.CloudModePage);
                break;
            case LicenseMode.Network:
                await NavigateToActivationPage(LicenseModePageIndex.NetworkModePage);
                break;
            // Any other mode lands on the initial activation page.
            default:
                await NavigateToInitialActivationPage();
                break;
        }
    }
    // END STARTUP

    private LicenceInfoViewModel[] GetSelectedProductsForLeaseActivation()
    {
        // In the tabbed lease view, the selected tab index is clamped to the existing groups. For
        // example, with 3 groups an index of 5 becomes 2 and -1 becomes 0. Outside the tabbed
        // view, the whole licence list is filtered instead.
        if (ShowTabbedLeaseView && LeaseKeyGroups.Count > 0)
        {
            var index = Math.Clamp(SelectedLeaseTabIndex, 0, LeaseKeyGroups.Count - 1);
            // Returns the underlying models of the selected entries in that tab only.
            return LeaseKeyGroups[index].Licences.Where(l => l.IsSelectedForActivation).Select(l => l.Model).ToArray();
        }

        return Licences.Where(l => l.IsSelectedForActivation).ToArray();
    }

    internal void RefreshActivateButton()
    {
        // Re-raises the selection-dependent flags that the activate button and results section
        // bind to.
        OnPropertyChanged(nameof(AnyLicensesSelectedForActivation));
        OnPropertyChanged(nameof(AnyLicensesSelectedForActivationForCurrentTab));
        OnPropertyChanged(nameof(ShowAnyResultsSection));
        OnPropertyChanged(nameof(AnyLicensesAvailableForActivationOrSelected));
    }

    internal void RefreshSelectableDeviceLockState()
    {
        // Re-raises the device-lock selectability flags, including the select-all visibility.
        OnPropertyChanged(nameof(AnyLicensesExplicitDeviceLockSelectable));
        OnPropertyChanged(nameof(AnyLicensesExplicitDeviceLockSelectableForCurrentTab));
        OnPropertyChanged(nameof(ShowLeaseSelectAll));
        OnPropertyChanged(nameof(AnyLicensesAvailableForActivationOrSelected));
    }

    private (string Message, InformationBarStates MessageState) GetLeaseAvailabilityStatus()
    {
        // The status is determined from message keys; only the key is translated here, and the
        // state is passed through unchanged.
        var (message, messageState) = DetermineLeaseAvailabilityStatus(Licences);
        return (TranslationManager.Translate(message), messageState);
    }

    private (string Message, InformationBarStates MessageState) DetermineLeaseAvailabilityStatusForKey(string entitlementId)
    {
        // Instance wrapper that applies the static overload to this view model's Licences.
        return DetermineLeaseAvailabilityStatusForKey(Licences, entitlementId);
    }

    internal static (string Message, InformationBarStates MessageState) DetermineLeaseAvailabilityStatusForKey(
        IReadOnlyList<LicenceInfoViewModel> licences,
        string entitlementId)
    {
        // Keeps only the licences associated with the given entitlement ID. The filtered list and
        // the ID are then passed on to determine the device-locked status.
        var licencesForKey = licences.Where(licence => IsLicenceAssociatedWithKey(licence, entitlementId)).ToList();
        return DetermineDeviceLockedStatus(licencesForKey, entitlementId);
    }
}
