/*
 * Builds the suite view model: its licence service, the gate and lock objects, the observable
 * collections, the ordered page list and its commands, then calls Initialize once they exist.
 * ProcessPageChange runs under a one-slot semaphore so dashboard refreshes never overlap. On the
 * dashboard it reloads a stale configuration, then runs the product, cloud and network checks in
 * that order. The remaining helpers undo lease state, ask for confirmation in a modal dialog,
 * install a licence line, and restart or close the application.
 */
using System.Collections.ObjectModel;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Layout;
using MELVENIX.One.Licensing.Thales.Enums;
using MELVENIX.One.Licensing.Thales.LicenseManager.Pages;
using MELVENIX.One.Licensing.Thales.LicenseManager.Services;
using ReactiveUI;

namespace MELVENIX.One.Licensing.Thales.LicenseManager.ViewModels;

/// <summary>
/// The construction of the product suite view model (its service, pages and commands) and the
/// steps its other parts call by name.
/// </summary>
public partial class ProductSuiteViewModel
{
    /// <summary>Tab of the activation page that each licence mode opens on.</summary>
    private static class LicenseModePageIndex
    {
        /// <summary>
        /// The two modes open tabs of the activation page, so their indices alias the tab
        /// constants.
        /// </summary>
        public const int CloudModePage = AccessKeyTabIndex;
        public const int NetworkModePage = NetworkServerTabIndex;
    }

    public ProductSuiteViewModel(MainViewModel mainViewModel, string name, bool localDirectoriesOnly, bool allowResetAndReturn)
    {
        MainViewModel = mainViewModel;
        Name = name;
        AllowResetAndReturn = allowResetAndReturn;
        LicenseService = new LicenseService();
        // One slot, so ProcessPageChange runs one call at a time.
        _processPageChangeGate = new SemaphoreSlim(1, 1);
        // The lock object is created before Initialize runs.
        _syncGate = new object();
        ConfiguredAccessKeys = new ObservableCollection<AccessKeyEntry>();
        ActiveLicenseModes = new ObservableCollection<ModePriorityEntry>();

        // Pages are kept in this order, with the loading page first.
        WizardPages.AddRange([new LoadingPage(), new SetupWizardPage(), new ActivationWithAccessKeyPage(), new ActivationWithNetworkServerPage(),
            new ParallelActivationPage(), new NetworkWizardPage(), new SettingsPage()]);

        RestartApplicationCommand = ReactiveCommand.Create(RestartApplication);
        ActivateCommand = ReactiveCommand.CreateFromTask(Activate);
        CloseCommand = ReactiveCommand.Create(Shutdown);
        ActivateNetworkServerCommand = ReactiveCommand.CreateFromTask(ActivateNetworkServer);
        SelectActivationModeCommand = ReactiveCommand.CreateFromTask(SelectActivationMode);
        RestartActivationCommand = ReactiveCommand.CreateFromTask(NavigateToBeginning);
        ActivateANewLicenseCommand = ReactiveCommand.CreateFromTask(ActivateWithNewAccessKey);
        // A null key becomes empty, and spaces around a pasted key are trimmed.
        InstallCommand = ReactiveCommand.Create(() => InstallLicence(LicenceKey?.Trim() ?? ""));
        ResetCommand = ReactiveCommand.CreateFromTask(Reset);
        // The tab index is clamped into the group list: -1 picks the first group, and 5 with three
        // groups picks the last.
        ResetSelectedLeaseKeyCommand = ReactiveCommand.CreateFromTask(() => RevokeLeaseKey(LeaseKeyGroups[Math.Clamp(SelectedLeaseTabIndex, 0, LeaseKeyGroups.Count - 1)].EntitlementId));
        ForceLeaseSynchronizationCommand = ReactiveCommand.CreateFromTask(SynchronizeAndRefreshLeaseAvailability);
        DisplaySettingsCommand = ReactiveCommand.CreateFromTask(DisplaySettings);
        // Re-applies the current language, which re-raises the translated texts.
        DisplayLanguagesCommand = ReactiveCommand.Create(() => MainViewModel.ChangeLanguage(TranslationManager.Language));
        ActivateLeaseLicenseCommand = ReactiveCommand.CreateFromTask(ActivateSelectedLeaseLicences);
        OpenSoftwareSupportEmailCommand = ReactiveCommand.Create(ContactSupport);
        OpenLicenseSupportCommand = ReactiveCommand.Create(LaunchLicenseSupportWebsite);
        ExitCommand = ReactiveCommand.Create(Shutdown);
        ChangeLanguageCommand = ReactiveCommand.Create<string>(language => MainViewModel.ChangeLanguage(language));
        BackCommand = ReactiveCommand.CreateFromTask(NavigateToPreviousPage);
        AddServerCommand = ReactiveCommand.Create(AddNetworkServer);
        MoveServerUpCommand = ReactiveCommand.Create(MoveServerUp);
        MoveServerDownCommand = ReactiveCommand.Create(MoveServerDown);
        RemoveServerCommand = ReactiveCommand.Create(RemoveServer);
        ChangeCloudKeyCommand = ReactiveCommand.Create(ChangeCloudKey);
        RevokeLeaseKeyCommand = ReactiveCommand.CreateFromTask<string>(RevokeLeaseKey);
        AddAccessKeyCommand = ReactiveCommand.CreateFromTask(AddAccessKey);
        AddActivationEntryCommand = ReactiveCommand.CreateFromTask(AddActivationEntry);
        RemoveAccessKeyCommand = ReactiveCommand.CreateFromTask<AccessKeyEntry>(RemoveAccessKey);
        MoveModeUpCommand = ReactiveCommand.Create(MoveModeUp);
        MoveModeDownCommand = ReactiveCommand.Create(MoveModeDown);
        MoveModeUpForEntryCommand = ReactiveCommand.Create<ModePriorityEntry>(MoveModeUpForEntry);
        MoveModeDownForEntryCommand = ReactiveCommand.Create<ModePriorityEntry>(MoveModeDownForEntry);
        MoveServerUpForEntryCommand = ReactiveCommand.Create<ServerEntry>(MoveServerUpForEntry);
        MoveServerDownForEntryCommand = ReactiveCommand.Create<ServerEntry>(MoveServerDownForEntry);
        RefreshServerForEntryCommand = ReactiveCommand.CreateFromTask<ServerEntry>(RefreshServerForEntryAsync);
        RemoveServerForEntryCommand = ReactiveCommand.Create<ServerEntry>(RemoveServerForEntry);
        // Runs last, after the collections and commands are set.
        Initialize();
    }

    /// <summary>What the last synchronisation poll reported, for the log.</summary>
    public string? LastSyncDiagnostics { get; private set; }

    public bool ShowForceLeaseSynchronization => IsLeaseMode && Entitlements.Count > 0;

    /// <summary>
    /// Runs after every navigation, one at a time: the licence dashboard reloads a configuration
    /// changed on disk and checks the licences it shows.
    /// </summary>
    private async Task ProcessPageChange()
    {
        // A second navigation waits here until the first has finished its checks.
        await _processPageChangeGate.WaitAsync();
        try
        {
            // Only the dashboard page refreshes; other pages pass straight through.
            if (CurrentPage is ParallelActivationPage)
            {
                await RefreshConfigurationIfStaleAsync();
                await RunDisplayPageLicenceChecks();
            }
        }
        finally
        {
            // Released in finally, so a failing check does not leave later navigations waiting
            // forever.
            _processPageChangeGate.Release();
        }
    }

    /// <summary>
    /// The checks the licence dashboard shows: the products' availability, then the cloud and
    /// network results of the active modes (or of the modes asked for).
    /// </summary>
    private async Task RunDisplayPageLicenceChecks(bool checkCloud = false, bool checkNetwork = false)
    {
        // Product availability is checked first, then cloud, then network, each under its own
        // overlay. The network check needs configured servers even when asked for, so checkNetwork
        // true with no servers runs no network check.
        await CheckAvailableProductLicenses();
        if (checkCloud || IsCloudMode)
        {
            await RunCheckWithElapsedOverlay(TranslationManager.Translate("OverlayCheckingCloudLicence"), PopulateCloudResultsForAllLicencesAsync);
        }

        if ((checkNetwork || IsNetworkMode) && HasConfiguredServers)
        {
            await RunCheckWithElapsedOverlay(TranslationManager.Translate("OverlayCheckingNetworkLicence"), PopulateNetworkResultsForAllLicencesAsync);
        }
    }

    /// <summary>
    /// Reconfiguration failures are logged as warnings with the caller's message and are not
    /// rethrown.
    /// </summary>
    private void ReconfigureLicensingQuietly(string errorMessage)
    {
        try
        {
            LicenseService.ConfigureLicensing();
        }
        catch (Exception ex)
        {
            LicenseLogger.LicenseLog.Warning(ex, errorMessage);
        }
    }

    private void RefreshLeaseAccessKeyStatuses()
    {
        // Only entries whose key parses as a GUID are treated as lease entitlement ids. An entry
        // is Activated when any product using that id, compared ignoring case, is available via
        // lease.
        foreach (var entry in ConfiguredAccessKeys.Where(e => Guid.TryParse(e.Key, out _)))
        {
            var available = AllLicences.Any(l => string.Equals(l.SelectedEntitlementId, entry.Key, StringComparison.OrdinalIgnoreCase) && l.IsAvailableViaLease);
            entry.LicenceCheckStatus = TranslationManager.Translate(available ? "Activated" : "ActivationNotPossible");
        }
    }

    private void CleanUpEntitlementAndAccessKey(string entitlementId)
    {
        // Removes the entitlement, then its key from the products' configuration, then its access
        // key entry, and raises the lease key change once at the end.
        RemoveEntitlement(entitlementId);
        LicenseService.LicenseConfiguration?.RemoveKeyFromProducts(entitlementId);
        var entry = ConfiguredAccessKeys.FirstOrDefault(e => string.Equals(e.Key, entitlementId, StringComparison.OrdinalIgnoreCase));
        if (entry != null)
        {
            ConfiguredAccessKeys.Remove(entry);
        }
        NotifyLeaseKeysChanged();
    }

    /// <summary>
    /// Resets each product that uses the entitlement, compared ignoring case.
    /// </summary>
    private void ResetProductLicenceStateForEntitlement(string entitlementId)
    {
        foreach (var product in AllLicences.Where(l => string.Equals(l.SelectedEntitlementId, entitlementId, StringComparison.OrdinalIgnoreCase)))
        {
            ResetProductState(product);
        }
    }

    /// <summary>
    /// Records which product keys of the entitlement the selected products use, then downloads
    /// their leases.
    /// </summary>
    private async Task DownloadAndPersistLeaseForEntitlement(string entitlementId, LicenceInfoViewModel[] selectedProductLicenseViewModels)
    {
        // Products are matched exactly on the entitlement chosen for activation, so each call
        // handles only that entitlement's products.
        var products = selectedProductLicenseViewModels.Where(p => p.SelectedEntitlementIdForActivation == entitlementId).ToArray();
        // The association is awaited before the download of the same product keys begins.
        await AssociateProductKey(entitlementId, products);
        await new LeaseHandler(LicenseService).Download(entitlementId, products.Select(p => p.SelectedProductKeyForActivation).ToArray());
    }

    /// <summary>
    /// The three confirmations share one dialog builder and differ only in their title and message
    /// keys.
    /// </summary>
    private Task<bool> ConfirmActivation() => ConfirmAsync("ActivateLicense", "ActivationConfirmationMessage");

    private Task<bool> ConfirmCustomerStandaloneLeaseReset() => ConfirmAsync("ResetLicense", "ResetLicenseConfirmationMessage");

    private Task<bool> DoYouReallyWantToReset() => ConfirmAsync("ResetLicense", "AreYouSureYouWouldLikeToReset");

    /// <summary>
    /// Asks the user over the main window; with no main window there is nobody to ask, so nothing is confirmed.
    /// </summary>
    private static async Task<bool> ConfirmAsync(string titleKey, string messageKey)
    {
        // Prefers the desktop lifetime's main window and falls back to App.MainWindow.
        var owner = (Avalonia.Application.Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime)?.MainWindow ?? App.MainWindow;
        if (owner == null)
        {
            // No owner means no dialog, and the action is treated as declined.
            return false;
        }

        // The dialog sizes to its content and is centred over the owner; its message wraps at 500
        // pixels.
        var dialog = new Window { Title = TranslationManager.Translate(titleKey), SizeToContent = SizeToContent.WidthAndHeight, WindowStartupLocation = WindowStartupLocation.CenterOwner };
        var ok = new Button { Content = TranslationManager.Translate("OK"), Classes = { "Primary" } };
        var cancel = new Button { Content = TranslationManager.Translate("Cancel"), Classes = { "Secondary" } };
        // Closing with a result makes ShowDialog return it. Closing through the window frame
        // returns false, the default of bool.
        ok.Click += (_, _) => dialog.Close(true);
        cancel.Click += (_, _) => dialog.Close(false);
        dialog.Content = new StackPanel
        {
            Margin = new Avalonia.Thickness(15),
            Children =
            {
                new TextBlock { Text = TranslationManager.Translate(messageKey), MaxWidth = 500, TextWrapping = Avalonia.Media.TextWrapping.Wrap },
                new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right, Children = { ok, cancel } }
            }
        };
        return await dialog.ShowDialog<bool>(owner);
    }

    /// <summary>
    /// Installs a standalone licence key (a licence line) through the licensing client;
    /// a refusal is shown in the information bar.
    /// </summary>
    private void InstallLicence(string key)
    {
        try
        {
            LicenseService.InstallNetworkLicense(key);
            MainViewModel.SetInformationBar(TranslationManager.Translate("KeyEnteredSuccessful"), InformationBarStates.Success);
        }
        catch (LicenseInstallFailureInvalidLockingCodeException)
        {
            // An invalid locking code gets its own message. This handler comes before the general
            // one, which would otherwise take it. Setting ErrorMessage shows the text in the bar
            // as an error.
            MainViewModel.ErrorMessage = TranslationManager.Translate("FailedToInstallNetworkLicenseInvalidLockingCode", key);
        }
        catch (Exception ex)
        {
            // Any other failure shows the key together with the exception's message.
            MainViewModel.ErrorMessage = TranslationManager.Translate("FailedToInstallNetworkLicense", key, ex.Message);
        }
    }

    /// <summary>Starts the licence manager again with the same arguments and closes this one.</summary>
    private void RestartApplication()
    {
        if (Environment.ProcessPath is { } path)
        {
            // Skip(1) drops the program path from the command line, so the new process gets only
            // the arguments. Without a process path no new instance starts, but this one still
            // closes.
            Process.Start(path, Environment.GetCommandLineArgs().Skip(1));
        }
        Shutdown();
    }

    /// <summary>
    /// Does nothing when the application does not run with a classic desktop lifetime.
    /// </summary>
    private static void Shutdown() =>
        (Avalonia.Application.Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime)?.Shutdown();
}
