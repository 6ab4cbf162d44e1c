using static MELVENIX.One.Licensing.Thales.LicenseLogger;
using Avalonia.Controls;
using Avalonia.Threading;
using MELVENIX.One.Licensing.Thales.DTO;
using MELVENIX.One.Licensing.Thales.Enums;
using MELVENIX.One.Licensing.Thales.LicenseManager.Pages;
using MELVENIX.One.Licensing.Thales.LicenseManager.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

namespace MELVENIX.One.Licensing.Thales.LicenseManager.ViewModels;

public partial class ProductSuiteViewModel : ViewModelBase
{
    /// <summary>
    /// Builds the busy-overlay detail string shown while a check is running: the status row
    /// on the first line, followed by the elapsed time.
    /// </summary>
    /// <param name="statusDescription">Pre-translated status text.</param>
    /// <param name="elapsed">Time elapsed since the check started.</param>
    private static string BuildSyncDetail(string statusDescription, TimeSpan elapsed)
    {
        string elapsedPadded = FormatElapsedTimeWithPadding(elapsed);
        string statusRow = TranslationManager.Translate("LicenceTypeDeviceLocked", [])
                   + ": " + statusDescription;
        return TranslationManager.Translate(
            "OverlaySynchronizingDetail",
            [statusRow, elapsedPadded]);
    }

    /// <summary>
    /// Runs a check under a busy overlay that shows the status description and a
    /// live elapsed-time readout below it. A background task ticks the elapsed display
    /// while the check runs, then stops.
    /// </summary>
    /// <param name="statusText">Pre-translated status label.</param>
    /// <param name="check">Closure that kicks off the async check.</param>
    private async Task RunCheckWithElapsedOverlay(string statusText, Func<Task> check)
    {
        System.Diagnostics.Stopwatch stopwatch = Stopwatch.StartNew();
        using System.Threading.CancellationTokenSource cts = new();

        void UpdateDetail() =>
            MainViewModel.UpdateBusyOverlayDetail(BuildSyncDetail(statusText, stopwatch.Elapsed));

        // Shown once up front so the overlay has text before the first one-second tick.
        UpdateDetail();
        // The ticker runs on a thread-pool task, so each refresh is posted back to the UI thread
        // instead of touching the overlay directly. Task.Delay throws OperationCanceledException
        // on cancellation, and the empty catch absorbs it so that awaiting the timer does not
        // fault.
        Task timer = Task.Run(async () =>
        {
            try
            {
                while (!cts.Token.IsCancellationRequested)
                {
                    await Task.Delay(1000, cts.Token);
                    Dispatcher.UIThread.Post(UpdateDetail);
                }
            }
            catch (OperationCanceledException)
            {
            }
        });

        try
        {
            // If the check throws, the finally block still stops the ticker, and the exception
            // then propagates to the caller.
            await check();
        }
        finally
        {
            // Cancel first, or the loop never ends and the await below never returns. Awaiting the
            // timer also keeps the loop from using the token source after the using declaration
            // disposes it.
            cts.Cancel();
            await timer;
        }
    }

    /// <summary>
    /// Populates <see cref="ConfiguredAccessKeys"/> with the cloud key (ScpConfig.xml) and any lease
    /// keys (from <c>LicenseConfiguration.Entitlements</c>), and starts a cloud licence check for the
    /// cloud key entry.
    /// </summary>
    private void LoadConfiguredAccessKeys()
    {
        ConfiguredAccessKeys.Clear();

        // Cloud key from ScpConfig.xml (registration token).
        try
        {
            string registrationToken = ScpConfigFileUtils.GetCloudConnectRegistrationToken();
            if (!string.IsNullOrEmpty(registrationToken))
            {
                string description = LicenseService?.LicenseConfiguration?.GetKeyDescription(registrationToken) ?? "";
                 AccessKeyEntry cloudEntry = new(
                    registrationToken,
                    LicenseModeExtensions.GetDisplayName(LicenseMode.Cloud),
                    description);
                 ConfiguredAccessKeys.Add(cloudEntry);
                 // Only the cloud entry gets a check here; lease entries are added without one.
                 RunCloudLicenceCheckForEntry(cloudEntry);
            }
        }
        catch
        {
            // ScpConfig.xml unreadable — fall through; we'll still show lease keys if any.
        }

        // Lease keys (entitlement IDs) from LicenseConfiguration.Entitlements.
        List<string> leaseKeys = LicenseService?.LicenseConfiguration?.Entitlements ?? new List<string>();
        foreach (string entitlementId in leaseKeys)
        {
            // Skips empty IDs and any key already listed, ignoring case. A lease ID matching the
            // cloud token is therefore shown once, as the cloud entry.
            if (string.IsNullOrEmpty(entitlementId) || ContainsAccessKey(ConfiguredAccessKeys, entitlementId))
                continue;

             string description = LicenseService?.LicenseConfiguration?.GetKeyDescription(entitlementId) ?? "";
             ConfiguredAccessKeys.Add(new AccessKeyEntry(entitlementId, LicenseModeExtensions.GetDisplayName(LicenseMode.Lease), description));
         }

         NotifyAccessKeysChanged();
    }

    /// <summary>
    /// Case-insensitive containment check used to dedupe access keys. Keeps the comparison explicit for tests.
    /// </summary>
    internal static bool ContainsAccessKey(System.Collections.Generic.IEnumerable<AccessKeyEntry> accessKeys, string key)
    {
        // Uses OrdinalIgnoreCase, so "ABC" and "abc" count as the same key.
        return accessKeys.Any(entry => string.Equals(entry.Key, key, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>
    /// Gets the list of remaining modes after removing the specified mode
    /// </summary>
    private List<LicenseMode> GetRemainingModesAfterRemoving(LicenseMode modeToRemove)
    {
        // Excludes PendingConfirmation and -1 so neither can become the next active mode. An empty
        // result sends Reset to a full reset.
        return LicenseService.LicenseModes
            .Where(m => m != modeToRemove && m != LicenseMode.Unset && (int)m != -1)
            .ToList();
    }

    /// <summary>
    /// Precondition: remainingModes is non-empty, or indexing [0] throws. Reset only calls this
    /// when Count &gt; 0. ConfigureLicensing runs last, after the list is saved and assigned.
    /// </summary>
    private void SwitchToRemainingModes(List<LicenseMode> remainingModes)
    {
        // Switch to the first remaining mode (highest priority remaining)
        LicenseMode newMode = remainingModes[0];

        // Update the license configuration with the new modes
        LicenseConfiguration licenseConfiguration = LicenseService.LicenseConfiguration;
        if (licenseConfiguration != null)
        {
            // The same list instance is assigned to both the configuration and the service.
            licenseConfiguration.LicenceModes = remainingModes;
            licenseConfiguration.SaveConfiguration();
        }

        // Update the license service
        LicenseService.LicenseModes = remainingModes;
        LicenceMode = newMode;

        RefreshActiveLicenseModes();

        // Re-configure the license service with the new modes
        LicenseService.ConfigureLicensing();
    }

    /// <summary>
    /// Removing and then re-adding means an existing mode is never duplicated. Its final position
    /// comes from OrderModesByPriority, not from insertion order.
    /// </summary>
    private void AddModeToExistingModes(LicenseMode newMode)
    {
        List<LicenseMode> currentModes = LicenseService.LicenseModes.ToList();

        // Remove if already exists (to allow re-prioritization)
        currentModes.Remove(newMode);
        // Also remove PendingConfirmation and undefined modes so they don't interfere with ordering
        currentModes.RemoveAll(m => m == LicenseMode.Unset || (int)m == -1);

        // Add the new mode
        currentModes.Add(newMode);

        // Order modes by priority
        currentModes = LicenseConfiguration.OrderModesByPriority(currentModes);

        // Save and configure
        LicenseConfiguration licenseConfiguration = LicenseService.LicenseConfiguration;
        if (licenseConfiguration != null)
        {
            licenseConfiguration.LicenceModes = currentModes;
            licenseConfiguration.SaveConfiguration();
        }

        LicenseService.LicenseModes = currentModes;
        // Set active mode to highest priority
        LicenceMode = currentModes[0];

        // Update licence models to keep LicenseType in sync
        foreach (LicenceInfoViewModel product in AllLicences)
        {
            // Every licence gets the highest-priority mode, which is not necessarily the mode just
            // added.
            product.LicenseType = currentModes[0];
        }

        RefreshActiveLicenseModes();
    }

    /// <summary>
    /// Refreshes the <see cref="ActiveLicenseModes"/> collection from <see cref="LicenseService.LicenseModes"/>
    /// </summary>
    private void RefreshActiveLicenseModes()
    {
        ActiveLicenseModes.Clear();
        int priority = 1;
        // SwapModes applies ActiveLicenseModes indices directly to LicenseModes. The two line up
        // only while LicenseModes holds no PendingConfirmation or -1 entries.
        List<LicenseMode> filtered = LicenseService.LicenseModes
            .Where(m => m != LicenseMode.Unset && (int)m != -1)
            .ToList();
        foreach (LicenseMode mode in filtered)
        {
            // Priority is incremented inside the initializer before IsFirst and IsLast are
            // evaluated, so they compare against 2 and Count + 1. Example with three modes:
            // priorities are 1, 2, 3; the first entry sees 2 and is first, and the third sees 4 ==
            // 3 + 1 and is last.
            ActiveLicenseModes.Add(new ModePriorityEntry
            {
                Priority = priority++,
                Name = mode.GetDisplayName(),
                IsFirst = priority == 2,
                IsLast = priority == filtered.Count + 1
            });
        }
        // These computed properties depend on the rebuilt collection, so they are raised after it
        // is filled.
        OnPropertyChanged(nameof(HasMultipleModes));
        OnPropertyChanged(nameof(ShowModePriority));
        OnPropertyChanged(nameof(CanMoveModeUp));
        OnPropertyChanged(nameof(CanMoveModeDown));
        OnPropertyChanged(nameof(ShowCloudResultsSection));
        OnPropertyChanged(nameof(ShowNetworkResultsSection));
        OnPropertyChanged(nameof(ShowAnyResultsSection));

        // A mode change can hide the results tab that was selected.
        EnsureVisibleResultTabSelected();
    }

    private void ResetCloudResultsForAllLicences()
    {
        foreach (LicenceInfoViewModel product in AllLicences)
        {
            product.CloudResult.Reset();
        }

        OnPropertyChanged(nameof(CloudLicences));
        OnPropertyChanged(nameof(CloudProductLicenses));
        OnPropertyChanged(nameof(CloudExtensionLicenses));
        OnPropertyChanged(nameof(CloudLicenceTabHeader));
        OnPropertyChanged(nameof(ShowCloudResultsSection));
        OnPropertyChanged(nameof(ShowNetworkResultsSection));
        OnPropertyChanged(nameof(ShowAnyResultsSection));

        EnsureVisibleResultTabSelected();
    }

    private void MoveModeUp() => MoveModeAt(SelectedModeIndex, -1);

    private void MoveModeDown() => MoveModeAt(SelectedModeIndex, 1);

    private void MoveModeUpForEntry(ModePriorityEntry entry) => MoveModeAt(IndexOfMode(entry), -1);

    private void MoveModeDownForEntry(ModePriorityEntry entry) => MoveModeAt(IndexOfMode(entry), 1);

    private int IndexOfMode(ModePriorityEntry entry) =>
        entry == null ? -1 : ActiveLicenseModes.IndexOf(entry);

    /// <summary>
    /// Move the entry at <paramref name="index"/> by <paramref name="delta"/> (-1 = up, +1 = down)
    /// and reselect it so the same control keeps keyboard focus.
    /// </summary>
    private void MoveModeAt(int index, int delta)
    {
        int targetIndex = index + delta;
        // Moving the first entry up, the last entry down, or an entry that was not found (-1) is
        // silently ignored.
        if (index < 0 || targetIndex < 0 || targetIndex >= ActiveLicenseModes.Count)
            return;

        // The source is selected, the swap rebuilds ActiveLicenseModes, and then the target index
        // is selected so the selection follows the moved entry.
        SelectedModeIndex = index;
        SwapModes(index, targetIndex);
        SelectedModeIndex = targetIndex;
    }

    private void SwapModes(int indexA, int indexB)
    {
        // This is the live list and is swapped in place. The configuration receives a copy, while
        // the service keeps this same instance.
        List<LicenseMode> modes = LicenseService.LicenseModes;
        if (indexA < 0 || indexB < 0 || indexA >= modes.Count || indexB >= modes.Count)
            return;

        (modes[indexA], modes[indexB]) = (modes[indexB], modes[indexA]);

        // Persist the new order
        LicenseConfiguration licenseConfiguration = LicenseService.LicenseConfiguration;
        if (licenseConfiguration != null)
        {
            licenseConfiguration.LicenceModes = modes.ToList();
            licenseConfiguration.SaveConfiguration();
        }

        LicenseService.LicenseModes = modes;
        // The active mode always follows position 0 after a swap.
        LicenceMode = modes[0];

        // Refresh active license modes
        RefreshActiveLicenseModes();
    }

    /// <summary>
    /// Clears the <see cref="CurrentCloudKey"/> backing value and notifies the UI
    /// </summary>
    private void RefreshCurrentCloudKey()
    {
        // Writes the backing field directly, bypassing the CurrentCloudKey setter, and raises both
        // notifications by hand.
        _currentCloudKey = string.Empty;
        OnPropertyChanged(nameof(CurrentCloudKey));
        OnPropertyChanged(nameof(HasActiveCloudKey));
    }

    /// <summary>
    /// Loads configured network servers from LicenseConfiguration into ObservableCollection for data grid
    /// </summary>
    private void LoadConfiguredNetworkServers()
    {
        NetworkLicenceWorkflow.LoadConfiguredServers();
        OnPropertyChanged(nameof(HasConfiguredServers));
    }

    /// <summary>
    /// Runs all checks (network server and cloud) for all configured entries under a busy overlay
    /// </summary>
    private async Task RunAllChecksForAllEntries()
    {
        var stopwatch = System.Diagnostics.Stopwatch.StartNew();
        LicenseLog.Debug("Startup timing: RunAllChecksForAllEntries started; servers={serverCount}", ConfiguredNetworkServers.Count);

        // Show overlay during result fetch
        MainViewModel.ShowBusyOverlay(TranslationManager.Translate("OverlayCheckingAvailability", []));
        try
        {
            await NetworkLicenceWorkflow.RunAllChecksForAllEntriesAsync(AllLicences, MainViewModel.UpdateBusyOverlayDetail);
        }
        finally
        {
            // The overlay is hidden and the timing is logged even if a check throws.
            MainViewModel.HideBusyOverlay();
            LicenseLog.Debug("Startup timing: RunAllChecksForAllEntries completed after {elapsedMs}ms", stopwatch.ElapsedMilliseconds);
        }
    }

    /// <summary>
    /// Runs all checks for a single entry
    /// </summary>
    private async Task RunAllChecksForEntry(ServerEntry entry)
    {
        await NetworkLicenceWorkflow.RunAllChecksForEntryAsync(entry, AllLicences, MainViewModel.UpdateBusyOverlayDetail);
    }

    /// <summary>
    /// Pre-populates the UI fields from the existing license configuration so that
    /// opening the wizard is informative (server name shown, access keys pre-filled, etc.)
    /// </summary>
    private void PrePopulateFromExistingConfiguration()
    {
        LicenseConfiguration config = LicenseService?.LicenseConfiguration;
        if (config == null)
            return;

        // Pre-fill the Cloud key from ScpConfig.xml if available
        if (LicenceMode == LicenseMode.Cloud)
        {
            try
            {
                string registrationToken = ScpConfigFileUtils.GetCloudConnectRegistrationToken();
                if (!string.IsNullOrEmpty(registrationToken))
                {
                    LicenceKey = registrationToken;
                }
            }
            catch
            {
                // Config file may not exist yet
            }
        }
        // Pre-fill the Lease key from entitlements if available
        else if (LicenceMode == LicenseMode.Lease && _entitlementIds.Count > 0)
        {
            // Only the first of possibly several entitlement IDs is pre-filled.
            LicenceKey = _entitlementIds.First();
        }

        // Pre-fill the network server address
        if (!string.IsNullOrEmpty(config.NetworkServer))
        {
            NetworkServerAddress = config.NetworkServer;
        }

        // Load configured network servers
        LoadConfiguredNetworkServers();

        // Load configured access keys (cloud key and lease keys)
        LoadConfiguredAccessKeys();
    }

    private async Task ActivateWithNewAccessKey()
    {
        LicenceKey = string.Empty;
        await NavigateToAccessKeyActivationPage();
    }

    public void Initialize()
    {
        CurrentPage = WizardPages.First(p => p.GetType() == typeof(LoadingPage));
    }

    private async Task SelectActivationMode()
    {
        if (ActivateUsingKey)
        {
            await NavigateToAccessKeyActivationPage();
        }
        else if (ActivateUsingNetworkServer)
        {
            await NavigateToNetworkServerActivationPage();
        }
    }

    private async Task Activate()
    {
        LicenseLog.Information("Activating license with the entered access key");

        LicenseMode licenceMode = GetLicenceModeFromKey(LicenceKey);
        LicenseLog.Information("Licence mode detected from key is {licenceMode}", licenceMode.GetDisplayName());

        // When leases are already configured, the new lease key must belong to the same customer
        if (licenceMode == LicenseMode.Lease && _entitlementIds.Count > 0)
        {    
            // The customer lookup runs only when a lease already exists. The first lease key is
            // accepted without querying EMS.
            if (!await ValidateLeaseCustomerMatch())
                return;
        }

        MainViewModel.ErrorMessage = "";
        EnsureLicenseModeForKey(licenceMode);
        ActivatingLicense = true;
        UpdatingConfiguration = true;

        // Process the activation
        switch (licenceMode)
        {
            // Modes other than Cloud and Lease skip activation, but CheckLicenseConfiguration
            // still runs.
            case LicenseMode.Cloud:
                await ActivateCloudKey();
                break;

            case LicenseMode.Lease:
                await ActivateLeaseKey();
                break;
        }

        CheckLicenseConfiguration();
    }

    /// <summary>
    /// When there are already configured leases, validates that the new lease key
    /// belongs to the same customer by querying the EMS entitlement service.
    /// Returns true if the key is acceptable, false if the activation should be aborted.
    /// </summary>
    private async Task<bool> ValidateLeaseCustomerMatch()
    {
        LicenseLog.Information("Trying to activate second lease license entitlement. Checking if this belongs to the same customer");
        try
        {
            Entitlement newEntitlement = await _emsLicenseApi.GetEntitlement(LicenceKey);

            if (newEntitlement == null)
            {
                MainViewModel.ErrorMessage = TranslationManager.Translate("EntitlementNotFound", [LicenceKey]);
                return false;
            }

            // When called from Activate there are always existing entitlements, so this comes down
            // to comparing the two customer IDs.
            if (ShouldRejectLeaseKeyForDifferentCustomer(
                    _entitlementIds.Count > 0,
                    CustomerId,
                    newEntitlement.Customer.Identifier))
            {
                LicenseLog.Warning("Trying to activate second lease license entitlement with an entitlement from a different customer. Aborting.");
                await ShowDifferentCustomerError(newEntitlement.Customer.Name);
                return false;
            }

            return true;
        }
        catch (Exception exception)
        {
            // Any failure during the lookup, including connectivity errors, is reported as an
            // invalid key and aborts the activation.
            MainViewModel.SetInformationBar(TranslationManager.Translate("InvalidAccessKey", []), InformationBarStates.Error, true, true);
            LicenseLog.Error(exception, "Failed to validate entitlement for lease license activation");
            return false;
        }
    }

    /// <summary>
    /// Determines whether a newly entered lease key should be rejected because the session already
    /// has leases from a DIFFERENT customer. When there are no configured leases yet, nothing is
    /// rejected here — the caller will accept the key and activate.
    /// </summary>
    public static bool ShouldRejectLeaseKeyForDifferentCustomer(
        bool hasExistingEntitlements,
        Guid existingCustomerId,
        Guid newCustomerId)
    {
        // Example: with no existing leases the result is false whatever the IDs are. With existing
        // customer A, a new key for A gives false and a key for B gives true.
        if (!hasExistingEntitlements)
            return false;

        return newCustomerId != existingCustomerId;
    }

    private async Task ShowDifferentCustomerError(string newCustomerName)
    {
        // The existing customer is named from the first configured entitlement. If there is none,
        // or the lookup returns null, the message names only the new customer. Exceptions from
        // this lookup reach the caller's catch.
        string accessKeyActivated = Entitlements.FirstOrDefault();
        if (accessKeyActivated == null)
        {
            MainViewModel.ErrorMessage = TranslationManager.Translate("NewAccessKeyDifferentCustomer2", [newCustomerName]);
            return;
        }
        Entitlement accessKeyEntitlement = await _emsLicenseApi.GetEntitlement(accessKeyActivated);
        if (accessKeyEntitlement == null)
        {
            MainViewModel.ErrorMessage = TranslationManager.Translate("NewAccessKeyDifferentCustomer2", [newCustomerName]);
            return;
        }
        MainViewModel.ErrorMessage = TranslationManager.Translate("NewAccessKeyDifferentCustomer1", [newCustomerName, accessKeyEntitlement.Customer.Name]);
    }

    private async Task ActivateCloudKey()
    {
        // Written to ScpConfig.xml, which is where LoadConfiguredAccessKeys and
        // PrePopulateFromExistingConfiguration read the token back from.
        ScpConfigFileUtils.StoreRegistrationToken(LicenceKey);
        
        // Update current cloud key for context
        CurrentCloudKey = LicenceKey;

        LicenseService.ConfigureLicensing();

        // Check if EMS is available or not
        await CheckEMSAvailability();

        // Navigate directly to the activation page (skip the redundant key-copied page)
        await NavigateToActivationPage();
    }

    private async Task ActivateLeaseKey()
    {
        // Only add if not already present (case-sensitive check prevents display duplicates)
        if (!_entitlementIds.Contains(LicenceKey))
        {
            _entitlementIds.Add(LicenceKey);
        }
        NotifyLeaseKeysChanged();

        // Store the activation
        LicenseService.LicenseConfiguration?.StoreEntitlementId(LicenceKey);

        // Configure licensing for the new key
        // NOTE: This may throw RemoteSessionException if the remote access check fails,
        // but we still want to continue with navigation to allow the sync process to work.
        try
        {
            LicenseService.ConfigureLicensing();
        }
        catch (RemoteSessionException)
        {
            // Remote access not allowed, but we continue anyway to allow sync process to work
            HandleRemoteAccessException();
            await NavigateToActivationPage();
            return;
        }
        catch (Exception exception)
        {
            // Some other error during activation, but we continue anyway
            LicenseLogger.LicenseLog.Error(exception, "Failed to configure licensing for lease mode");
            // Show a warning but don't block navigation - user can still see results
            MainViewModel.ErrorMessage = TranslationManager.Translate("UnexpectedErrorConfiguringLicensing", [exception.Message]);
        }

        // Check if EMS is available or not
        await CheckEMSAvailability();

        // Navigate directly to the activation page (skip the redundant key-copied page)
        await NavigateToActivationPage();
    }

    private async Task CheckEMSAvailability()
    {
        // Check if EMS is accessible or not
        try
        {
            bool emsAvailable = await AvailabilityTest.IsEMSAvailable();
            if (!emsAvailable)
            {
                MainViewModel.ErrorMessage = TranslationManager.Translate("EMSAvailabilityError", [ScpConfigFileUtils.GetTenantHostAddress()]);
            }
        }
        catch (Exception e)
        {
            // Only the inner exception's message is shown; an exception without an inner one shows
            // "Unknown error.".
            MainViewModel.ErrorMessage = e.InnerException?.Message ?? "Unknown error.";
        }
    }

    private async Task Reset()
    {
        // Cleared before the confirmation prompt, so the address stays empty even if the user
        // cancels.
        NetworkServerAddress = string.Empty;
        if (!await ConfirmReset())
        {
            return;
        }

        MainViewModel.ErrorMessage = "";

        // If mode-specific clearing fails, products and modes are left untouched.
        if (!await ResetApplicationAsync())
        {
            return;
        }

        MainViewModel.SetInformationBar(TranslationManager.Translate("UpdatingProductsPleaseWait", []), InformationBarStates.Information, false, false);

        // In FromEMS mode the product list is removed (except ACTIVATION_VALIDATION). Other modes
        // keep their products and only have their state reset.
        if (LicenseService.LicenseConfiguration.PopulateProductListMethod == PopulateProductListMethod.FromEMS)
        {
            MainViewModel.SetInformationBar(TranslationManager.Translate("RemovingProductsPleaseWait", []), InformationBarStates.Information, false, false);
            RemoveAllProductsWhenInFromEmsMode();
        }

        ResetAllProductState();
        LicenceKey = string.Empty;
        CurrentCloudKey = string.Empty;
        
        // Remove the current mode from the configuration (undo activation)
        LicenseMode modeBeingReset = LicenceMode;
        
        List<LicenseMode> remainingModes = GetRemainingModesAfterRemoving(modeBeingReset);
        
        // With no modes left, the wizard returns to PendingConfirmation through a full reset.
        if (remainingModes.Count > 0)
        {
            await SwitchToRemainingModesAfterReset(modeBeingReset, remainingModes);
        }
        else
        {
            await PerformFullReset();
        }
    }

    private async Task<bool> ConfirmReset()
    {
        bool hasActivatedProducts = Licences.Any(l => l.IsAvailable);
        // The standalone-lease prompt appears only in lease mode, when reset-and-return is not
        // allowed and at least one product is available.
        if (LicenceMode == LicenseMode.Lease && !AllowResetAndReturn && hasActivatedProducts)
        {
            return await ConfirmCustomerStandaloneLeaseReset();
        }

        return await DoYouReallyWantToReset();
    }

    private async Task<bool> ForceLeaseSynchronization(
        string logMessage,
        string expectedEntitlementId = null,
        IReadOnlyCollection<string> expectedFeatureNames = null)
    {
        MainViewModel.SetInformationBar(TranslationManager.Translate("DeviceLockedSynchronizationMayTakeMinutes", []), InformationBarStates.Information, true, false);
        LicenseLog.Information(logMessage);
        // The previous value is saved and restored, so a call made during an activation does not
        // clear the flag. DoSynchronizeLicences is turned off even if configuring or syncing
        // throws.
        bool wasActivatingLicense = ActivatingLicense;
        ActivatingLicense = true;
        LicenseService.DoSynchronizeLicences = true;
        try
        {
            LicenseService.ConfigureLicensing();
            return await SynchronizeLicensesWithRetry(expectedEntitlementId, expectedFeatureNames);
        }
        finally
        {
            LicenseService.DoSynchronizeLicences = false;
            ActivatingLicense = wasActivatingLicense;
        }
    }

    private async Task<bool> CancelLeaseEntitlementsIfNeeded()
    {
        // Without reset-and-return, leases are not cancelled and the reset proceeds.
        if (!AllowResetAndReturn)
        {
            return true;
        }

        int numberOfEntitlement = 1;
        // Iterates a snapshot so that changes to Entitlements do not break enumeration. The first
        // failed cancellation stops the loop, and earlier cancellations remain in effect. The
        // counter shown to the user starts at 1.
        foreach (string entitlementId in Entitlements.ToArray())
        {
            MainViewModel.SetInformationBar(TranslationManager.Translate("ResettingLeaseForEntitlementPleaseWait", [(numberOfEntitlement++).ToString()]), InformationBarStates.Information, false, false);
            if (!await CancelLease(entitlementId))
            {
                return false;
            }
        }

        return true;
    }

    private void ResetAllProductState()
    {
        foreach (LicenceInfoViewModel product in AllLicences)
        {
            ResetProductState(product);
            // Every product is re-enabled in the configuration as part of the reset.
            LicenseService?.LicenseConfiguration?.EnableProduct(product.Name);
        }
    }

    private static void ResetProductState(LicenceInfoViewModel product)
    {
        product.IsAvailable = false;
        product.IsAvailableViaLeaseResult = false;
        product.IsDownloadable = false;
        product.IsBusy = false;
        // DateTime.MinValue stands for "no date".
        product.LeaseExpiration = DateTime.MinValue;
        product.FullExpiration = DateTime.MinValue;
        product.PrivateVendorInformation = string.Empty;
        product.PublicVendorInformation = string.Empty;
        product.SlaExpiration = DateTime.MinValue;
        product.EntitlementId = string.Empty;
        product.SelectedEntitlementId = string.Empty;
        product.SelectedProductKey = Guid.Empty;
        product.AvailableLeaseProductViewModels.Clear();
        product.TotalConcurrentLicenses = 0;
        product.TotalConcurrentLicensesInUse = 0;
    }

    private async Task SwitchToRemainingModesAfterReset(LicenseMode modeBeingReset, List<LicenseMode> remainingModes)
    {
        // Clear the relevant configuration for the mode being reset
        if (modeBeingReset == LicenseMode.Cloud || modeBeingReset == LicenseMode.Lease)
        {
            _entitlementIds.Clear();
            NotifyLeaseKeysChanged();
        }
        if (modeBeingReset == LicenseMode.Network)
        {
            ConfiguredNetworkServers.Clear();
            OnPropertyChanged(nameof(HasConfiguredServers));
        }

        SwitchToRemainingModes(remainingModes);

        // Also clear per-entry check results for all entries
        ResetModeResultsForAllLicences();

        // Refresh access keys from ScpConfig.xml
        LoadConfiguredAccessKeys();

        MainViewModel.SetInformationBar(TranslationManager.Translate("ResettingFinished", []), InformationBarStates.Success, false, false);
        // Navigates to the page of the new highest-priority mode.
        await NavigateToPage(remainingModes[0]);
    }

    private async Task PerformFullReset()
    {
        // PendingConfirmation is stored before ConfigureLicensing runs with it.
        LicenceMode = LicenseMode.Unset;
        StoreLicenseMode(LicenceMode);
        LicenseService?.ConfigureLicensing();

        // These backing fields are set directly, so no change notifications are raised for them.
        activateUsingKey = false;
        activateUsingNetworkServer = false;
        allSelectedForActivation = false;
        CustomerId = Guid.Empty;
        UpdatingConfiguration = false;
        ActivatedALeaseLicense = false;

        allExtensionsSelectedForActivation = false;
        allProductsSelectedForActivation = false;
        allSelectedForActivation = false;

        _entitlementIds.Clear();
        NotifyLeaseKeysChanged();

        ConfiguredNetworkServers.Clear();
        OnPropertyChanged(nameof(HasConfiguredServers));
        ConfiguredAccessKeys.Clear();
        NotifyAccessKeysChanged();

        MainViewModel.SetInformationBar(TranslationManager.Translate("ActivationWithAccessKeyInformationMessage", []), InformationBarStates.Information, false, false);
        await NavigateToActivationPage();
    }

    private void RemoveAllProductsWhenInFromEmsMode()
    {
        LicenseLogger.LicenseLog.Debug("[*** FromEMS Mode ***] Removing products.");

        // clear Licences and LicenseConfiguration.Products except for ACTIVATION_VALIDATION
        _licences = _licences?.Where(l => l.Name == "ACTIVATION_VALIDATION").ToList() ?? [];

        // Materialized first so the Products collection is not modified while it is being
        // enumerated.
        List<Product> productsToRemove = [.. LicenseService.LicenseConfiguration.Products.Where(p => p.Name != "ACTIVATION_VALIDATION")];
        foreach (Product product in productsToRemove)
        {
            LicenseService.LicenseConfiguration.Products.Remove(product);
        }

        LicenseLogger.LicenseLog.Debug($"[*** FromEMS Mode ***] #Licences: {Licences.Count}, #Products: {LicenseService.LicenseConfiguration.Products.Count}");

    }
}
