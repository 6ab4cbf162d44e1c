/*
 * Holds the licence manager view model's licence state, and derives from it the filtered and
 * sorted lists, mode-specific views, result-tab visibility and tab headers that the pages bind to.
 * Setters for the licence list, the licence mode and the licence key push their changes outward:
 * they update the licences, raise change notifications for every dependent property, and fix the
 * result-tab selection. Wizard navigation swaps CurrentPage among the registered WizardPages,
 * remembers the previous page for going back, and then runs the page-change processing. A
 * stale-configuration check compares the configuration file's write time with the last load time
 * and reloads licensing when the file is newer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Styling;
using MELVENIX.One.Licensing.Thales.Enums;
using MELVENIX.One.Licensing.Thales.LicenceManager.Services;
using MELVENIX.One.Licensing.Thales.LicenseManager.Pages;
using MELVENIX.One.Licensing.Thales.LicenseManager.Services;
using ReactiveUI;

namespace MELVENIX.One.Licensing.Thales.LicenseManager.ViewModels;
public partial class ProductSuiteViewModel : ViewModelBase
{
    public bool HasAnyProducts
    {
        // Licences already hides entries that are not visible in the list, so hidden products do
        // not count here.
        get { return Licences.Any(); }
    }

    public bool AnyLicensesSelectedForActivation
    {
        get { return GetSelectedProductsForLeaseActivation().Length != 0; }
    }

    public bool AnyLicensesSelectedForActivationForCurrentTab
    {
        get
        {
            // Without tabs, or with no lease key groups, the answer falls back to the selection
            // across all licences.
            if (!ShowTabbedLeaseView || LeaseKeyGroups.Count == 0)
            {
                return AnyLicensesSelectedForActivation;
            }

            // Clamping keeps a stale tab index usable: with 3 groups, an index of 5 becomes 2 and
            // an index of -1 becomes 0.
            int tabOrderIndex = Math.Clamp(SelectedLeaseTabIndex, 0, LeaseKeyGroups.Count - 1);
            return LeaseKeyGroups[tabOrderIndex].Licences.Any(l => l.IsSelectedForActivation);
        }
    }

    public bool ActivatedALeaseLicense { get; set; }
    
    public LicenseService LicenseService { get; }
    
    /// <summary>
    /// Created on first access and cached in the backing field, so every later use shares one
    /// workflow built on the same LicenseService.
    /// </summary>
    private NetworkLicenceWorkflow NetworkLicenceWorkflow => _networkLicenceWorkflow ??= new NetworkLicenceWorkflow(LicenseService);
    
    public string? Fingerprint { get; set; }
    public string? ApplicationBeingLicenced { get; set; }
    public string? Version { get; set; }

    public string? VersionLabel { get; set; }

    public DateTime VersionAsDate => DateUtils.ParseDate(Version);

    /// <summary>
    /// A Version that DateUtils.ParseDate turns into DateTime.MinValue counts as having no date.
    /// </summary>
    public bool VersionDateIsSet => VersionAsDate != DateTime.MinValue;

    public bool VersionLabelIsSet => !string.IsNullOrEmpty(VersionLabel);

    public Guid CustomerId { get; set; }
    
    public string? LicenseFilePath { get; set; }

    /// <summary>
    /// List of Wizard Pages
    /// </summary>
    public List<WizardPageBase> WizardPages { get; } = new List<WizardPageBase>();

    public bool IsLicenceKeyValid
    {
        get { return _isLicenceKeyValid; }
        set
        {
            _isLicenceKeyValid = value;
            // Raised on every assignment, even when the value is unchanged.
            OnPropertyChanged(nameof(IsLicenceKeyValid));
        }
    }

    public string? LicenceKey
    {
        get => _licenceKey;
        set
        {
            // An empty or null key counts as valid so that a cleared field shows no warning;
            // anything else must match one of the key formats that GetLicenceModeFromKey
            // recognises.
            IsLicenceKeyValid = string.IsNullOrEmpty(value) || GetLicenceModeFromKey(value) != LicenseMode.Unknown;
            if (!IsLicenceKeyValid)
            {
                // The information bar is shown before the new key is stored, and it is shown on
                // each invalid assignment, including repeats of the same value.
                MainViewModel.SetInformationBar(
                    TranslationService.Translate("ActivationWithAccessKeyInformationMessage"),
                    InformationBarStates.Information,
                    true);
            }

            this.RaiseAndSetIfChanged(ref _licenceKey, value);
        }
    }

    public string? NetworkServerAddress
    {
        get => networkServerAddress;
        set => this.RaiseAndSetIfChanged(ref networkServerAddress, value);
    }

    /// <summary>
    /// The checks run in a fixed order and the first match wins, so a long key that is valid base64
    /// is reported as Cloud even if it would also pass the standalone check. For example, a
    /// 36-character GUID gives Lease, a 120-character base64 string gives Cloud, and an
    /// 80-character base64 string gives Unknown.
    /// </summary>
    public static LicenseMode GetLicenceModeFromKey(string? licenceKey)
    {
        if (string.IsNullOrEmpty(licenceKey))
        {
            return LicenseMode.Unknown;
        }
        
        if (Guid.TryParse(licenceKey, out _))
        {
            return LicenseMode.Lease;
        }
        
        LicenseMode licenseMode =
            licenceKey.Length > 90 && licenceKey.IsValidBase64()
                ? LicenseMode.Cloud
                : licenceKey.Length > 100 && licenceKey.IsStandaloneLicenseKey()
                    ? LicenseMode.AccessKey
                    : LicenseMode.Unknown;
        
        return licenseMode;
    }

    private void EnsureVisibleResultTabSelected()
    {
        // Tab indices map 0 to device-locked, 1 to network and 2 to cloud results; any other index
        // counts as not visible.
        bool selectedTabVisible = SelectedResultTabIndex switch
        {
            0 => ShowDeviceLockedResultsSection,
            1 => ShowNetworkResultsSection,
            2 => ShowCloudResultsSection,
            _ => false
        };

        if (selectedTabVisible)
        {
            return;
        }

        // Picks the first visible tab in that same order. If the current tab is 2 and cloud is
        // hidden, while network is shown and device-locked is not, the selection moves to 1.
        int firstVisibleTabIndex =
            ShowDeviceLockedResultsSection ? 0 :
            ShowNetworkResultsSection ? 1 :
            ShowCloudResultsSection ? 2 : -1;

        // When no section is visible, the selection is left as it was.
        if (firstVisibleTabIndex >= 0)
        {
            SelectedResultTabIndex = firstVisibleTabIndex;
        }
    }
    
    public LicenseMode LicenceMode
    {
        get
        {
            return _licenceMode;
        }
        set
        {
            _licenceMode = value;
            
            if (Licences == null)
            {
                return;
            }
            
            // The mode goes to every licence in the unfiltered list, including hidden ones, so
            // that they are already correct if they later become visible.
            foreach (LicenceInfoViewModel licence in AllLicences)
            {
                licence.LicenseType = value;
            }
            
            OnPropertyChanged(nameof(LicenceMode));
            OnPropertyChanged(nameof(IsCloudMode));
            OnPropertyChanged(nameof(IsLeaseMode));
            OnPropertyChanged(nameof(IsNetworkMode));
            OnPropertyChanged(nameof(IsAccessKeyMode));
            OnPropertyChanged(nameof(HasActiveCloudKey));
            OnPropertyChanged(nameof(CurrentCloudKey));
            OnPropertyChanged(nameof(HasActivatedLeaseKeys));
            OnPropertyChanged(nameof(ShowDeviceLockedResultsSection));
            OnPropertyChanged(nameof(ShowCloudResultsSection));
            OnPropertyChanged(nameof(ShowNetworkResultsSection));
            OnPropertyChanged(nameof(ShowAnyResultsSection));
            // Runs after the notifications because the result sections that are visible depend on
            // the mode just set, and the selected tab may now point at a hidden section.
            EnsureVisibleResultTabSelected();
        }
    }

    // *** Gets the complete unfiltered list of licence views. ***

    private List<LicenceInfoViewModel> AllLicences => _licences ?? new List<LicenceInfoViewModel>();

    /// <summary>
    /// Each read builds a new list, so changes made to the returned list are not kept; assign a
    /// whole list to change the contents.
    /// </summary>
    public List<LicenceInfoViewModel> Licences
    {
        get
        {
            if (_licences == null)
            {
                return new List<LicenceInfoViewModel>();
            }

                                            // Shows visible licences only: those available by
                                            // lease come first, then other available ones, then
                                            // the rest, with ties ordered by display name or by
                                            // DisplayIndex depending on the configuration flag. A
                                            // missing service or configuration means DisplayIndex
                                            // order.
                                            return LicenseService?.LicenseConfiguration?.SortProductListByName == true ? 
                                                        _licences.Where(l => l.IsVisibleInList)
                                                        .OrderByDescending(l => l.IsAvailableViaLease)
                                                        .ThenByDescending(l => l.IsAvailable)
                                                        .ThenBy(l => l.DisplayName).ToList() : 
                                                        _licences.Where(l => l.IsVisibleInList)
                                                        .OrderByDescending(l => l.IsAvailableViaLease)
                                                        .ThenByDescending(l => l.IsAvailable).ThenBy(l => l.DisplayIndex).ToList();
        }
        set
        {
            // Everything derived from the licence list is notified here, and the column widths are
            // recalculated, so bindings do not show stale counts or layout.
            _licences = value;
            OnPropertyChanged(nameof(Licences));
            OnPropertyChanged(nameof(AnyLicensesAvailableForActivation));
            OnPropertyChanged(nameof(AnyLicensesAvailableForActivationOrSelected));
            OnPropertyChanged(nameof(AnyLicensesExplicitDeviceLockSelectable));
            OnPropertyChanged(nameof(AnyLicensesExplicitDeviceLockSelectableForCurrentTab));
            OnPropertyChanged(nameof(ShowLeaseSelectAll));
            OnPropertyChanged(nameof(AnyLicensesAvailableForActivationOrFromConfigMode));
            OnPropertyChanged(nameof(AnyLicensesAvailableForActivationAndNoneActive));
            OnPropertyChanged(nameof(HasAnyProducts));
            RefreshColumnWidths();
        }
    }

    // *** Gets the list of extension license views available for activation or use.  ***
    public List<LicenceInfoViewModel> ExtensionLicenses
    {
        get
        {
            // The availability tiebreak used by Licences is dropped here; extensions are reordered
            // only by lease availability and then by name or index.
            return LicenseService?.LicenseConfiguration?.SortProductListByName == true ? Licences.Where(l => l.IsExtension && l.IsVisibleInList).
                        OrderByDescending(l => l.IsAvailableViaLease)
                        .ThenBy(l => l.DisplayName).ToList() : Licences.Where(l => l.IsExtension && l.IsVisibleInList)
                        .OrderByDescending(l => l.IsAvailableViaLease)
                        .ThenBy(l => l.DisplayIndex).ToList();
        }
    }

    // *** Gets the list of product license views available for activation or use.  ***
    public List<LicenceInfoViewModel> ProductLicenses
    {
        get
        {
            // Without name sorting this keeps the order produced by Licences.
            return LicenseService?.LicenseConfiguration?.SortProductListByName == true ? Licences.Where(l => !l.IsExtension && l.IsVisibleInList)
                        .OrderBy(l => l.DisplayName).ToList() : Licences.Where(l => !l.IsExtension && l.IsVisibleInList).ToList();
        }
    }

    /// <summary>Cloud-mode view: same products breakdown.</summary>
    public List<ModeScopedLicenceView> CloudLicences =>
        Licences.Where(l => l.IsVisibleInList).Select(l => new ModeScopedLicenceView(l, LicenseMode.Cloud)).ToList();

    /// <summary>
    /// Each read wraps the licences in new views, so derived lists do not share view instances
    /// between calls.
    /// </summary>
    public List<ModeScopedLicenceView> CloudProductLicenses => CloudLicences.Where(v => !v.IsExtension).ToList();

    public List<ModeScopedLicenceView> CloudExtensionLicenses => CloudLicences.Where(v => v.IsExtension).ToList();

    /// <summary>Network-mode view: same products breakdown.</summary>
    public List<ModeScopedLicenceView> NetworkLicences =>
        Licences.Where(l => l.IsVisibleInList).Select(l => new ModeScopedLicenceView(l, LicenseMode.Network)).ToList();

    public List<ModeScopedLicenceView> NetworkProductLicenses => NetworkLicences.Where(v => !v.IsExtension).ToList();

    public List<ModeScopedLicenceView> NetworkExtensionLicenses => NetworkLicences.Where(v => v.IsExtension).ToList();

    /// <summary>
    /// Shown only in cloud mode with the advanced view enabled, and only when at least one visible
    /// licence has a cloud result.
    /// </summary>
    public bool ShowCloudResultsSection => IsCloudMode && !HideAdvancedView && Licences.Any(licence => licence.IsVisibleInList && licence.CloudResult.HasResult);

    public bool ShowNetworkResultsSection => IsNetworkMode && !HideAdvancedView && Licences.Any(licence => licence.IsVisibleInList && licence.NetworkResult.HasResult);

    public bool ShowAnyResultsSection => ShowDeviceLockedResultsSection || ShowNetworkResultsSection || ShowCloudResultsSection;

    /// <summary>
    /// Produces "label (available/visible)": with 5 visible licences, 3 of which are
    /// cloud-available and not disabled, the count reads (3/5).
    /// </summary>
    public string? CloudLicenceTabHeader => GetModeLicenceTabHeader("CloudLicenceTabLabel", Licences, licence => licence.CloudResult.IsAvailable && !licence.Disabled);

    public string? NetworkLicenceTabHeader => GetModeLicenceTabHeader("NetworkLicenceTabLabel", Licences, licence => licence.NetworkResult.IsAvailable && !licence.Disabled);

    public string? DeviceLockedLicenceTabHeader => GetDeviceLockedLicenceTabHeader();

    /// <summary>
    /// All three headers are raised together because any licence change can alter every count.
    /// </summary>
    internal void NotifyDeviceLockedLicenceTabHeaderChanged()
    {
        OnPropertyChanged(nameof(DeviceLockedLicenceTabHeader));
        OnPropertyChanged(nameof(CloudLicenceTabHeader));
        OnPropertyChanged(nameof(NetworkLicenceTabHeader));
    }

    private string? GetDeviceLockedLicenceTabHeader()
    {
        // Counts across all lease key groups, so a licence that appears in two groups is counted
        // once for each group.
        List<LicenceInfoViewModel> visibleLicenses = LeaseKeyGroups
            .SelectMany(group => group.Licences)
            .Where(licence => licence.IsVisibleInList)
            .Select(licence => licence.Model)
            .ToList();
        int availableCount = visibleLicenses.Count(licence => licence.IsAvailableViaLease);
        return $"{TranslationManager.Translate("DeviceLockedListLabel")} ({availableCount}/{visibleLicenses.Count})";
    }

    private static string GetModeLicenceTabHeader(string translationKey, IEnumerable<LicenceInfoViewModel> licences, Func<LicenceInfoViewModel, bool> isAvailable)
    {
        var visibleLicenses = licences.Where(licence => licence.IsVisibleInList).ToList();
        var availableCount = visibleLicenses.Count(isAvailable);
        return $"{TranslationManager.Translate(translationKey)} ({availableCount}/{visibleLicenses.Count})";
    }

    public WizardPageBase? CurrentPage
    {
        get { return _currentPage; }
        set
        {
            _currentPage = value;
            this.RaiseAndSetIfChanged(ref _currentPage, value);
            OnPropertyChanged(nameof(CurrentPage));
            OnPropertyChanged(nameof(IsNotOnSettingsPage));
        }
    }

    /// <summary>
    /// Also true when no page is current.
    /// </summary>
    public bool IsNotOnSettingsPage => CurrentPage?.GetType() != typeof(SettingsPage);

    private bool IsConfigurationStaleOnDisk()
    {
        try
        {
            var terminalName = Name;
            // The file name is built from Name, so without a name there is nothing to check and
            // the configuration is treated as fresh.
            if (string.IsNullOrEmpty(terminalName)) return false;

            var configFileName = "LicenceManagerConfiguration" + terminalName + ".xml";

            // Searched in this order, and the first existing file is the one whose write time is
            // used.
            var candidatePaths = new[]
            {
                Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                    "MELVENIX", "Thales", "Licensing", configFileName),
                Path.Combine(AppDomain.CurrentDomain.BaseDirectory, configFileName),
                Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LicenseManager", configFileName)
            };

            string? filePath = candidatePaths.FirstOrDefault(File.Exists);

            if (string.IsNullOrEmpty(filePath))
            {
                return false; // file missing
            }

            var fileInfo = new FileInfo(filePath);
            DateTime lastWriteUtc = fileInfo.LastWriteTimeUtc;

            // If we never recorded a load OR the on-disk version is newer, mark as stale
            bool isStale = lastWriteUtc > _configurationLastLoadedUtc;
            if (isStale)
                LicenseLogger.LicenseLog.Debug($"Configuration file is stale. Last modified: {lastWriteUtc:O}, Last loaded: {_configurationLastLoadedUtc:O}");
            return isStale;
        }
        catch (Exception ex)
        {
            LicenseLogger.LicenseLog.Warning(ex, "Error checking if configuration is stale");
            // Any I/O or permission error counts as not stale, so a failed check never triggers a
            // reload.
            return false; // Don't refresh on error
        }
    }

    /// <summary>
    /// All work is synchronous; the returned task is always already completed, and errors are
    /// logged rather than rethrown.
    /// </summary>
    internal Task RefreshConfigurationIfStaleAsync()
    {
        try
        {
            if (!IsConfigurationStaleOnDisk())
            {
                return Task.CompletedTask;
            }
            
            LicenseLogger.LicenseLog.Information("Configuration is stale. Reloading from disk...");
            // Re-migrate just in case something changed
            LicenseService?.LicenseConfiguration?.Upgrade();

            // Mark as freshly loaded
            _configurationLastLoadedUtc = DateTime.UtcNow;

            LicenseService?.ConfigureLicensing();
            LicenseLogger.LicenseLog.Information("Configuration refresh completed successfully; server checks and synchronization deferred to display-page initialization");
        }
        catch (Exception ex)
        {
            LicenseLogger.LicenseLog.Error(ex, "Error refreshing stale configuration");

        }

        return Task.CompletedTask;
    }

    private async Task NavigateToPreviousPage()
    {
        MainViewModel.ErrorMessage = "";
        // Because NavigateToPage records the current page as the previous one, pressing back twice
        // returns to the starting page.
        await NavigateToPage(PreviousWizardPage!.GetType());
    }

    private async Task NavigateToPage<T>() where T : WizardPageBase
    {
        await NavigateToPage(typeof(T));
    }

    private async Task NavigateToPage(Type t)
    {
        PreviousWizardPage = CurrentPage;
        // Matches the exact runtime type and throws if no registered page has that type;
        // PreviousWizardPage is already overwritten by then.
        CurrentPage = WizardPages!.First(p => p.GetType() == t);
        // The page-change processing runs only after CurrentPage has been updated.
        await ProcessPageChange();
    }

    private async Task NavigateToActivationPage(int tabIndex = AccessKeyTabIndex)
    {
        // The tab index is set before navigating so that the activation page opens on the
        // requested tab.
        SelectedTabIndex = tabIndex;
        await NavigateToPage<ParallelActivationPage>();
    }

    /// <summary>
    /// These properties are get-only, so each command must be assigned during construction. The
    /// generic parameter is what the view passes: a string for language changes and lease key
    /// revocation, and a row entry for the per-entry server, mode and access-key commands.
    /// </summary>
    public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> RestartApplicationCommand { get; }
    public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> ActivateCommand { get; }
    public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> CloseCommand { get; }
    public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> ActivateNetworkServerCommand { get; }
    public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> SelectActivationModeCommand { get; }
    public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> RestartActivationCommand { get; }
    public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> ActivateANewLicenseCommand { get; }
    public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> InstallCommand { get; }
    public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> ResetCommand { get; }
    public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> ResetSelectedLeaseKeyCommand { get; }
    public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> ForceLeaseSynchronizationCommand { get; }
    public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> DisplaySettingsCommand { get; }
    public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> DisplayLanguagesCommand { get; }
    public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> ActivateLeaseLicenseCommand { get; }
    public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> OpenSoftwareSupportEmailCommand { get; }
    public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> OpenLicenseSupportCommand { get; }
    public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> ExitCommand { get; }
    public ReactiveCommand<string, System.Reactive.Unit> ChangeLanguageCommand { get; }
    public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> BackCommand { get; }
    public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> AddServerCommand { get; }
    public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> MoveServerUpCommand { get; }
    public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> MoveServerDownCommand { get; }
    public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> RemoveServerCommand { get; }
    public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> ChangeCloudKeyCommand { get; }
    public ReactiveCommand<string, System.Reactive.Unit> RevokeLeaseKeyCommand { get; }
    public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> AddAccessKeyCommand { get; }
    public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> AddActivationEntryCommand { get; }
    public ReactiveCommand<AccessKeyEntry, System.Reactive.Unit> RemoveAccessKeyCommand { get; }
    public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> MoveModeUpCommand { get; }
    public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> MoveModeDownCommand { get; }
    public ReactiveCommand<ModePriorityEntry, System.Reactive.Unit> MoveModeUpForEntryCommand { get; }
    public ReactiveCommand<ModePriorityEntry, System.Reactive.Unit> MoveModeDownForEntryCommand { get; }
    public ReactiveCommand<ServerEntry, System.Reactive.Unit> MoveServerUpForEntryCommand { get; }
    public ReactiveCommand<ServerEntry, System.Reactive.Unit> MoveServerDownForEntryCommand { get; }
    public ReactiveCommand<ServerEntry, System.Reactive.Unit> RefreshServerForEntryCommand { get; }
    public ReactiveCommand<ServerEntry, System.Reactive.Unit> RemoveServerForEntryCommand { get; }
}
