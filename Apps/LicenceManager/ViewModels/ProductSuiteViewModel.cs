/*
 * Holds the state behind the product-suite activation screen. This includes which activation
 * routes are allowed, the entitlement or lease keys entered, the licence list and its selection
 * checkboxes, and column widths measured from the licence texts. Most members are computed
 * properties that read the licence list, the lease key groups or the configured licence modes, so
 * setters raise change events for every dependent property to keep bindings current. With several
 * lease keys, selection works per tab: tab-aware members clamp SelectedLeaseTabIndex into
 * LeaseKeyGroups. Otherwise they act on the whole licence list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Avalonia.Media;
using MELVENIX.One.Licensing.Thales.Enums;
using MELVENIX.One.Licensing.Thales.LicenseManager.Pages;
using MELVENIX.One.Licensing.Thales.LicenseManager.Services;
using MELVENIX.One.Licensing.Thales.LicenseManager.Views;
using ReactiveUI;
using Trace = System.Diagnostics.Trace;

namespace MELVENIX.One.Licensing.Thales.LicenseManager.ViewModels
{
    public partial class ProductSuiteViewModel : ViewModelBase
    {
        private EMSLicenseApi _emsLicenseApi = new EMSLicenseApi();
        private LicenseMode _licenceMode;
        /// <summary>
        /// Fixed tab positions for the two activation routes: access key at 0 and network server at
        /// 1.
        /// </summary>
        private const int AccessKeyTabIndex = 0;
        private const int NetworkServerTabIndex = 1;
        private List<LicenceInfoViewModel> _licences = [];

        private WizardPageBase? _currentPage;
        private string _licenceKey = "";

        private bool allSelectedForActivation;
        private bool allProductsSelectedForActivation;
        private bool allExtensionsSelectedForActivation;
        private bool updatingConfiguration;
        private string? networkServerAddress;
        private string? _lastSuccessfulCloudCheckKey;
        private DateTime _configurationLastLoadedUtc;
        private DateTime _configurationFileLastModifiedUtc;
        private NetworkLicenceWorkflow? _networkLicenceWorkflow;
        /// <summary>
        /// These readonly gates have no initializer, so construction must assign them before they
        /// are used.
        /// </summary>
        private readonly SemaphoreSlim _processPageChangeGate;
        private readonly object _syncGate;
        /// <summary>
        /// The running sync task is kept together with the entitlement id and feature-names key it
        /// was started for, so the three fields describe one sync at a time.
        /// </summary>
        private Task<bool>? _activeSyncTask;
        private string? _activeSyncExpectedEntitlementId;
        private string? _activeSyncExpectedFeatureNamesKey;
        public bool _isLicenceKeyValid;

        private bool _activatingLicense;
        public string Name { get; set; }

        private string description;
        /// <summary>
        /// Equal values return early. A change also notifies ActivateText, because that text is
        /// built from Description.
        /// </summary>
        public string Description
        {
            get => description;
            set
            {
                if (description == value)
                {
                    return;
                }

                description = value;
                OnPropertyChanged(nameof(Description));
                OnPropertyChanged(nameof(ActivateText));
            }
        }

        public MainViewModel MainViewModel { get; init; }

        /// <summary>
        /// Picks one of five translation keys. An empty description gives the bare text. Otherwise
        /// the version label and the version date (formatted as dd-MMM-yyyy) are added when set.
        /// For example, description "Suite" with only a label set uses
        /// ActivateTextDescriptionVersionLabel with "Suite" and the label.
        /// </summary>
        public string ActivateText
        {
            get
            {
                if (string.IsNullOrEmpty(Description))
                {
                    return TranslationManager.Translate("ActivateTextOnly");
                }

                if (VersionDateIsSet && VersionLabelIsSet)
                {
                    return TranslationManager.Translate("ActivateTextDescriptionVersionLabelVersionDate", Description, VersionLabel, VersionAsDate.ToString("dd-MMM-yyyy"));
                }

                if (VersionDateIsSet)
                {
                    return TranslationManager.Translate("ActivateTextDescriptionVersionDate", Description, VersionAsDate.ToString("dd-MMM-yyyy"));
                }

                if (VersionLabelIsSet)
                {
                    return TranslationManager.Translate("ActivateTextDescriptionVersionLabel", Description, VersionLabel);
                }

                return TranslationManager.Translate("ActivateTextDescription", Description);
            }
        }

        public bool AllowResetAndReturn { get; set; }

        /// <summary>
        /// Reads the single LicenceMode, unlike IsLeaseMode below, which checks whether Lease is
        /// among all configured modes.
        /// </summary>
        public bool IsStandaloneLeaseMode => LicenceMode == LicenseMode.Lease;


        /// <summary>
        /// Hidden only when access-key activation is allowed and network-server activation is not.
        /// Every other combination shows the back button.
        /// </summary>
        public bool BackButtonVisible => !AllowActivationUsingAccessKey || AllowActivationUsingNetworkServer;


        private bool allowActivationUsingNetworkServer ;
        /// <summary>
        /// Unlike Description, this setter notifies even when the value is unchanged.
        /// </summary>
        public bool AllowActivationUsingNetworkServer
        {
            get => allowActivationUsingNetworkServer;
            set
            {
                allowActivationUsingNetworkServer = value;
                OnPropertyChanged(nameof(AllowActivationUsingNetworkServer));
            }
        }

        private bool allowActivationUsingAccessKey;
        public bool AllowActivationUsingAccessKey
        {
            get => allowActivationUsingAccessKey;
            set
            {
                allowActivationUsingAccessKey = value;
                OnPropertyChanged(nameof(AllowActivationUsingAccessKey));
            }
        }

        private ObservableCollection<string> _entitlementIds = new ObservableCollection<string>();

        /// <summary>
        /// Entitlements and ActivatedLeaseKeys expose the same collection, so adding a key through
        /// either shows up in both.
        /// </summary>
        public ObservableCollection<string> Entitlements => _entitlementIds!;

        public ObservableCollection<string> ActivatedLeaseKeys => _entitlementIds!;

        /// <summary>
        /// Both counts also require Lease among the configured modes, so outside lease mode neither
        /// is true whatever the collection holds.
        /// </summary>
        public bool HasActivatedLeaseKeys => _entitlementIds!.Count > 0 && IsLeaseMode;

        public bool HasMultipleLeaseKeys => _entitlementIds!.Count > 1 && IsLeaseMode;
        
        /// <summary>
        /// These two are always opposite. With zero or one lease key, or outside lease mode, the
        /// combined view is shown.
        /// </summary>
        public bool ShowCombinedLeaseView => !HasMultipleLeaseKeys;
        public bool ShowTabbedLeaseView => HasMultipleLeaseKeys;
        /// <summary>
        /// Shown only in lease mode when at least one lease key group has licences.
        /// </summary>
        public bool ShowDeviceLockedResultsSection => IsLeaseMode &&
                                                      LeaseKeyGroups.Any(group => group.Licences.Count > 0);

        public List<LeaseKeyGroup> LeaseKeyGroups { get; private set; } = [];

        private int _selectedLeaseTabIndex;
        /// <summary>
        /// The per-tab selection properties read this index, so each of them is renotified when the
        /// tab changes.
        /// </summary>
        public int SelectedLeaseTabIndex 
        { 
            get => _selectedLeaseTabIndex;
            set
            {
                this.RaiseAndSetIfChanged(ref _selectedLeaseTabIndex, value);
                OnPropertyChanged(nameof(AnyLicensesExplicitDeviceLockSelectableForCurrentTab));
                OnPropertyChanged(nameof(AnyLicensesSelectedForActivationForCurrentTab));
                OnPropertyChanged(nameof(AnyLicensesAvailableForActivationOrSelected));
                OnPropertyChanged(nameof(ShowLeaseSelectAll));
                OnPropertyChanged(nameof(AllSelectedForActivation));
            }
        }

        private int _selectedTabIndex; 
        public int SelectedTabIndex
        {
            get => _selectedTabIndex;
            set => this.RaiseAndSetIfChanged(ref _selectedTabIndex, value);
        }

        private string? activationEntryText;
        public string? ActivationEntryText
        {
            get => activationEntryText;
            set
            {
                this.RaiseAndSetIfChanged(ref activationEntryText, value);
                OnPropertyChanged(nameof(ActivationEntryText));
            }
        }

        private string? _activationEntryDescription;
        public string? ActivationEntryDescription
        {
            get => _activationEntryDescription;
            set
            {
                this.RaiseAndSetIfChanged(ref _activationEntryDescription, value);
                OnPropertyChanged(nameof(ActivationEntryDescription));
            }
        }

        /// <summary>
        /// These check membership in the set of configured modes, so more than one of them can be
        /// true at once.
        /// </summary>
        public bool IsCloudMode => LicenseService.LicenseModes.Contains(LicenseMode.Cloud);

        public bool IsLeaseMode => LicenseService.LicenseModes.Contains(LicenseMode.Lease);

        public bool IsNetworkMode => LicenseService.LicenseModes.Contains(LicenseMode.Network);

        /// <summary>
        /// True when either Cloud or Lease is configured, since both activate with a typed key.
        /// </summary>
        public bool IsAccessKeyMode => IsCloudMode || IsLeaseMode;

        /// <summary>
        /// Reads through the NetworkLicenceWorkflow property, not the backing field, so the list
        /// comes from the workflow object.
        /// </summary>
        public ObservableCollection<ServerEntry> ConfiguredNetworkServers => NetworkLicenceWorkflow.ConfiguredServers;

        public ObservableCollection<AccessKeyEntry> ConfiguredAccessKeys { get; }
        public bool HasConfiguredAccessKeys => ConfiguredAccessKeys.Count > 0;

        public ObservableCollection<ModePriorityEntry> ActiveLicenseModes { get; }

        private int _selectedResultTabIndex;
        public int SelectedResultTabIndex
        {
            get => _selectedResultTabIndex;
            set => this.RaiseAndSetIfChanged(ref _selectedResultTabIndex, value);
        }

        /// <summary>
        /// -1 means no mode is selected, which disables both move buttons.
        /// </summary>
        private int _selectedModeIndex = -1;
        public int SelectedModeIndex
        {
            get => _selectedModeIndex;
            set
            {
                this.RaiseAndSetIfChanged(ref _selectedModeIndex, value);
                OnPropertyChanged(nameof(CanMoveModeUp));
                OnPropertyChanged(nameof(CanMoveModeDown));
            }
        }

        public bool HasMultipleModes => ActiveLicenseModes.Count > 1;

        public bool ShowModePriority => HasMultipleModes;

        private bool _allowChangeModePriority;
        public bool AllowChangeModePriority 
        { 
            get => _allowChangeModePriority;
            set {
                this.RaiseAndSetIfChanged(ref _allowChangeModePriority, value);
                OnPropertyChanged(nameof(AllowChangeModePriority));
            }
        }

        public bool CanMoveModeUp => SelectedModeIndex > 0;
        /// <summary>
        /// With 3 modes, index 0 allows only down, index 2 allows only up, and index 1 allows both.
        /// Index -1 allows neither.
        /// </summary>
        public bool CanMoveModeDown => SelectedModeIndex >= 0 && SelectedModeIndex < ActiveLicenseModes.Count - 1;

        private int _selectedServerIndex = -1;
        public int SelectedServerIndex
        {
            get => _selectedServerIndex;
            set
            {
                this.RaiseAndSetIfChanged(ref _selectedServerIndex, value);
                OnPropertyChanged(nameof(CanMoveServerUp));
                OnPropertyChanged(nameof(CanMoveServerDown));
                OnPropertyChanged(nameof(CanRemoveServer));
            }
        }

        public bool CanMoveServerUp => SelectedServerIndex > 0;
        public bool CanMoveServerDown => SelectedServerIndex >= 0 && SelectedServerIndex < ConfiguredNetworkServers.Count - 1;
        /// <summary>
        /// Removal needs an index inside the current list. An index left over after the list shrank
        /// therefore disables it until the selection is updated.
        /// </summary>
        public bool CanRemoveServer => SelectedServerIndex >= 0 && SelectedServerIndex < ConfiguredNetworkServers.Count;

        public bool HasConfiguredServers => ConfiguredNetworkServers.Count > 0;


        private string? _currentCloudKey;
        public string? CurrentCloudKey
        {
            // When nothing is cached and the mode is Cloud, the getter reads the registration
            // token from the config file and caches it without raising a change. Read errors are
            // swallowed, leaving null. An empty result is not cached, so the file is read again on
            // each get until a token is found.
            get
            {
                if (string.IsNullOrEmpty(_currentCloudKey) && LicenceMode == LicenseMode.Cloud)
                {
                    try
                    {
                        string? scriptKey = ScpConfigFileUtils.GetCloudConnectRegistrationToken();

                        if (!string.IsNullOrEmpty(scriptKey))
                        {
                            _currentCloudKey = scriptKey;
                        }
                    }
                    catch { }
                }
                return _currentCloudKey;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _currentCloudKey, value);
                OnPropertyChanged(nameof(HasActiveCloudKey)); 
            }
        }

        public bool HasActiveCloudKey => !string.IsNullOrEmpty(CurrentCloudKey);

        /// <summary>
        /// Measures the text in the embedded Gantari font, SemiBold at size 14, and adds 10 units
        /// of padding. An empty string returns 0, not the padding.
        /// </summary>
        private double MeasureTextWidth(string text)
        {
            if (string.IsNullOrEmpty(text)) return 0;

            var formattedText = new FormattedText(
                text,
                System.Globalization.CultureInfo.CurrentCulture,
                FlowDirection.LeftToRight,
                new Typeface("avares://MELVENIX.One.Licensing.Thales.LicenceManager/Assets/Fonts/Gantari-VariableFont_wght.ttf#Gantari", FontStyle.Normal, FontWeight.SemiBold),
                14,
                Brushes.Black);

            return formattedText.Width + 10;  // Add some padding
        }


        /// <summary>
        /// The column is at least as wide as its translated "ProductName" header, even with no
        /// licences. The widest value is truncated to an int.
        /// </summary>
        public int LongestDisplayNameWidth
        {
            get
            {
                double maxLicenceName = Licences.Any() ? Licences.Max(l => MeasureTextWidth(l.DisplayName)) : 0;
                double minProductNameWidth = MeasureTextWidth(TranslationManager.Translate("ProductName"));
                return (int)Math.Max(maxLicenceName, minProductNameWidth);
            }
        }

        public int LongestLicenceDurationLabelWidth
        {
            get
            {
                // A null licence or a null label is measured as an empty string, contributing 0.
                double maxInformation = Licences.Any() ? Licences.Max(l => MeasureTextWidth(l?.LicenceDurationLabel ?? "")) : 0;
                double minInformationWidth = MeasureTextWidth(TranslationManager.Translate("Information"));

                double informationWidth = Math.Max(maxInformation, minInformationWidth);

                // Falls back to the width of the "Perpetual" text only when both the widest label
                // and the header measure 0.
                return informationWidth <= 0 ? (int)MeasureTextWidth(TranslationManager.Translate("Perpetual")) : (int)informationWidth;
            }
        }

        public int LongestCombinedInfoAndErrorMessageWidth
        {
            get
            {
                // With no licences the column gets a fixed 50.
                if (!Licences.Any()) return 50;


                double maxCombinedMessage = Licences.Max(l => MeasureTextWidth(l?.CombinedInfoAndErrorMessage ?? ""));
                double minCombinedWidth = MeasureTextWidth(TranslationManager.Translate("Message"));
                double combinedWidth = Math.Max(maxCombinedMessage, minCombinedWidth);

                // A zero combined width also falls back to 50.
                return combinedWidth <= 0 ? 50 : (int)combinedWidth;
            }
        }

        /// <summary>
        /// Considers only licences that display a concurrent-usage message. The value is 100 when
        /// there are none, but 50 when their texts and the header all measure 0.
        /// </summary>
        public int LongestConcurrentUsageMessageWidth
        {
            get
            {
                var inventoryLicences = Licences.Where(l => l.DisplayConcurrentMessage);

                if (!inventoryLicences.Any()) return 100;

                double maxMessageWidth = inventoryLicences.Max(l => MeasureTextWidth(l?.ConcurrentUsageMessage ?? ""));
                double minMessageWidth = MeasureTextWidth(TranslationManager.Translate("SeatsAvailable"));
                double effectiveWidth = Math.Max(maxMessageWidth, minMessageWidth);
                return effectiveWidth <= 0 ? 50 : (int)effectiveWidth;
            }
        }

        /// <summary>
        /// Uses the single current mode: only Cloud or Network can show seat messages, and every
        /// other mode gives false.
        /// </summary>
        public bool AnyConcurrentMessagesDisplayed
        {
            get
            {
                if(LicenseService.LicenseMode == LicenseMode.Cloud || LicenseService.LicenseMode == LicenseMode.Network)
                {
                    return Licences.Any(l => l.DisplayConcurrentMessage);
                }

                return false;
            }
        }

        /// <summary>
        /// Computed from the licences, not from the backing field. The field only carries the value
        /// the setter pushes out.
        /// </summary>
        public bool AllSelectedForActivation
        {

            get
            {
                // In tabbed view only the current tab counts. For example, index 5 with 3 groups
                // clamps to group 2. A tab with no selectable licences reads as not all selected.
                if (ShowTabbedLeaseView && LeaseKeyGroups.Count > 0)
                {
                    var tabIndex = Math.Clamp(SelectedLeaseTabIndex, 0, LeaseKeyGroups.Count - 1);
                    var selectable = LeaseKeyGroups[tabIndex].Licences.Where(l => l.IsExplicitDeviceLockSelectable).ToList();
                    return selectable.Count > 0 &&
                           selectable.All(l => l.IsSelectedForActivation);
                }

                var visibleSelectableLicences = Licences.Where(l => l.IsExplicitDeviceLockSelectable).ToList();
                return visibleSelectableLicences.Count > 0 && visibleSelectableLicences.All(l => l.IsSelectedForActivation);
            }

            // Stores the value, notifies the binding, then copies it onto each
            // device-lock-selectable licence of the current tab. Outside tabbed view it copies it
            // onto every such licence in the list.
            set
            {
                allSelectedForActivation = value;
                OnPropertyChanged(nameof(AllSelectedForActivation));

                if (ShowTabbedLeaseView && LeaseKeyGroups.Count > 0)
                {
                    var tabIndex = Math.Clamp(SelectedLeaseTabIndex, 0, LeaseKeyGroups.Count - 1);

                    foreach (var licence in LeaseKeyGroups[tabIndex].Licences.Where(l => l.IsExplicitDeviceLockSelectable))
                    {
                        licence.IsSelectedForActivation = allSelectedForActivation;
                    }
                }
                else
                {
                    foreach (LicenceInfoViewModel licence in Licences.Where(l => l.IsExplicitDeviceLockSelectable))
                    {
                        licence.IsSelectedForActivation = allSelectedForActivation;
                    }
                }
            }
        }

        /// <summary>
        /// Re-evaluates the select-all checkbox after a single licence's selection changes, since
        /// the getter derives its value from the licences.
        /// </summary>
        internal void RefreshLeaseSelectAllState()
        {
            OnPropertyChanged(nameof(AllSelectedForActivation));
        }

        /// <summary>
        /// Applies only to non-extension licences selectable for download. The setter raises no
        /// change notification.
        /// </summary>
        public bool AllProductsSelectedForActivation
        {
            get => allProductsSelectedForActivation;
            set
            {
                allProductsSelectedForActivation = value;
                foreach (LicenceInfoViewModel licence in Licences.Where(l => !l.IsExtension && l.IsSelectableForDownload))
                {
                    licence.IsSelectedForActivation = allProductsSelectedForActivation;
                }
            }
        }

        /// <summary>
        /// For extensions that have lease products, the first lease product is also set to the same
        /// value, so selecting an extension picks its first lease option.
        /// </summary>
        public bool AllExtensionsSelectedForActivation
        {
            get => allExtensionsSelectedForActivation;
            set
            {
                allExtensionsSelectedForActivation = value;
                foreach (LicenceInfoViewModel licence in Licences.Where(l => l.IsExtension && l.IsSelectableForDownload))
                {
                    licence.IsSelectedForActivation = allExtensionsSelectedForActivation;

                    if (licence.AvailableLeaseProductViewModels.Count > 0)
                    {
                        licence.IsSelectedForActivation = allExtensionsSelectedForActivation;
                        licence.AvailableLeaseProductViewModels.First().IsSelected = allExtensionsSelectedForActivation;
                    }
                }
            }
        }

        public bool ShowAllExtensionsSelectedForActivation => Licences.Any(l => l.IsExtension && l.IsDownloadable);

        /// <summary>
        /// Reading this also writes the support URL onto MainViewModel, using an empty string when
        /// the service or configuration is missing. Only a non-empty URL makes the link visible.
        /// </summary>
        public bool DisplayLicenseSupport
        {
            get
            {
                MainViewModel.MyMelvenixSoftwareLicenseSupportUrl = LicenseService?.LicenseConfiguration?.MyMELVENIXSoftwareLicenseSupport ?? "";

                return !string.IsNullOrEmpty(MainViewModel.MyMelvenixSoftwareLicenseSupportUrl);
            }
        }

        /// <summary>
        /// A missing service or configuration counts as not hidden.
        /// </summary>
        public bool HideAdvancedView => LicenseService?.LicenseConfiguration?.HideAdvancedView == true;

        private bool activateUsingKey;
        public bool ActivateUsingKey
        {
            get => activateUsingKey;
            set => this.RaiseAndSetIfChanged(ref activateUsingKey, value);
        }

        private bool activateUsingNetworkServer;

        public bool ActivateUsingNetworkServer
        {
            get => activateUsingNetworkServer;
            set => this.RaiseAndSetIfChanged(ref activateUsingNetworkServer, value);
        }

        /// <summary>
        /// True only while the configuration is being updated. It checks the file system on every
        /// read, so bindings see a new result only when notified.
        /// </summary>
        public bool AppIsAvailableAndLicenced => UpdatingConfiguration && File.Exists(ApplicationBeingLicenced) && Licences.Any(l => l.IsAvailable);

        /// <summary>
        /// Unchanged values return early. Otherwise every activation-dependent property is
        /// renotified, and each licence recomputes its lease selection state.
        /// </summary>
        public bool ActivatingLicense
        {
            get => _activatingLicense;
            set
            {
                if (_activatingLicense == value)
                {
                    return;
                }

                _activatingLicense = value;
                OnPropertyChanged(nameof(ActivatingLicense));
                OnPropertyChanged(nameof(AppIsAvailableAndLicenced));
                OnPropertyChanged(nameof(ActivatingLicenseAndAppIsAvailableAndLicenced));
                OnPropertyChanged(nameof(ActivatingLeaseLicense));
                RefreshLeaseSelectionState();
                OnPropertyChanged(nameof(ActivatingLeaseLicenseAndLicenseAvailable));
            }
        }

        /// <summary>
        /// Covers both the flat licence list and the per-key group entries, since the tabbed view
        /// shows the group entries.
        /// </summary>
        private void RefreshLeaseSelectionState()
        {
            foreach (var licence in AllLicences)
            {
                licence.RefreshLeaseSelectionState();
            }

            foreach (var keyView in LeaseKeyGroups.SelectMany(group => group.Licences))
            {
                keyView.RefreshLeaseSelectionState();
            }
        }

        /// <summary>
        /// Requires the single current mode to be Lease, not just Lease being among the configured
        /// modes.
        /// </summary>
        public bool ActivatingLeaseLicense => ActivatingLicense && LicenceMode == LicenseMode.Lease;

        public bool ActivatingLeaseLicenseAndLicenseAvailable => ActivatingLeaseLicense && Licences.Any(l => l.IsDownloadable);
        

        public bool ActivatingLicenseAndAppIsAvailableAndLicenced => ActivatingLicense && Licences.Any(l => l.IsAvailable);


        public bool AnyLicensesAvailableForActivation => Licences.Any(l => l.IsDownloadable);

        public bool AnyLicensesExplicitDeviceLockSelectable => Licences.Any(l => l.IsExplicitDeviceLockSelectable);

        /// <summary>
        /// Uses the clamped current tab in tabbed view and the whole list otherwise, matching
        /// AllSelectedForActivation.
        /// </summary>
        public bool AnyLicensesExplicitDeviceLockSelectableForCurrentTab =>
            ShowTabbedLeaseView && LeaseKeyGroups.Count > 0
                ? LeaseKeyGroups[Math.Clamp(SelectedLeaseTabIndex, 0, LeaseKeyGroups.Count - 1)].Licences.Any(l => l.IsExplicitDeviceLockSelectable)
                : AnyLicensesExplicitDeviceLockSelectable;

        /// <summary>
        /// Hidden when the configuration shows products and extensions separately or makes product
        /// choice mutually exclusive. A missing configuration does not hide it.
        /// </summary>
        public bool ShowLeaseSelectAll =>
            AnyLicensesExplicitDeviceLockSelectableForCurrentTab &&
            LicenseService?.LicenseConfiguration?.DisplayProductsAndExtensions != true &&
            LicenseService?.LicenseConfiguration?.MutuallyExclusiveProductSelection != true;

        /// <summary>
        /// In tabbed view a licence counts when it is selectable or already selected. Otherwise
        /// downloadable licences count, and already-selected ones keep it true after nothing is
        /// left to download.
        /// </summary>
        public bool AnyLicensesAvailableForActivationOrSelected
        {
            get
            {
                if (ShowTabbedLeaseView && LeaseKeyGroups.Count > 0)
                {
                    var tabIndex = Math.Clamp(SelectedLeaseTabIndex, 0, LeaseKeyGroups.Count - 1);
                    return LeaseKeyGroups[tabIndex].Licences.Any(l => l.IsExplicitDeviceLockSelectable || l.IsSelectedForActivation);
                }

                return AnyLicensesAvailableForActivation ? true : Licences.Any(l => l.IsSelectedForActivation);
            }
        }

        /// <summary>
        /// Also true when the configuration lists all available products, even if none can be
        /// downloaded now.
        /// </summary>
        public bool AnyLicensesAvailableForActivationOrFromConfigMode => Licences.Any(l => l.IsDownloadable) ||
                                                                LicenseService?.LicenseConfiguration?.PopulateProductListMethod ==
                                                                PopulateProductListMethod.AllAvailable;

        /// <summary>
        /// True when something can be downloaded and no licence is available yet.
        /// </summary>
        public bool AnyLicensesAvailableForActivationAndNoneActive => Licences.Any(l => l.IsDownloadable) && !Licences.Any(l => l.IsAvailable);
    }
}
