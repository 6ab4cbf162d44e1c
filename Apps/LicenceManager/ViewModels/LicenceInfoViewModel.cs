/*
 * Holds the licence state of one product in a product suite and turns it into the labels, flags
 * and commands that a product row binds to. The state covers availability, device lock by lease,
 * downloadability, the disabled flag, expiry dates and concurrent seats. Most setters re-raise the
 * computed members that read them and call back into the owning suite view model so that
 * suite-wide state stays in step, such as device-lock selectability, the tab header and the
 * activate button. Lease download, lease cancel and re-checks are handed to the suite, which also
 * owns the list of sibling products and the licence service. Selecting a product for activation
 * picks a lease record with free seats. In mutually exclusive mode, selecting one product clears
 * the selection on the other non-extension products. While IsBusy is true, a background loop
 * animates ProgressLevel through the UI dispatcher.
 */
using Avalonia;
using Avalonia.Media;
using Avalonia.Threading;
using MELVENIX.One.Licensing.Thales.Enums;
using MELVENIX.One.Licensing.Thales.LicenseManager.Services;
using MELVENIX.One.Licensing.Thales.LicenseManager.Views;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Threading.Tasks;
using com.sntl.licensing;

namespace MELVENIX.One.Licensing.Thales.LicenseManager.ViewModels
{
    /// <summary>
    /// Most members reach the owning suite through _productSuiteViewModel. Some guard it with ?.,
    /// but IconPath (inside its try), IsSelectableForDownload, the IsSelectedForActivation setter,
    /// ReturnLicence and DownloadLease dereference it directly, so those need a non-null suite.
    /// </summary>
    public class LicenceInfoViewModel : ViewModelBase
    {
        private string _name;
        private string _displayName;
        private string _iconPath;
        private string _version;
        private bool _isAvailable;
        private bool _isAvailableViaLease;
        private bool _isDownloadable;
        /// <summary>
        /// Also set to true as a side effect of assigning IsAvailable or IsDownloadable, so the
        /// "not checked yet" labels show only until the first result arrives.
        /// </summary>
        private bool _hasBeenChecked;
        private readonly ProductSuiteViewModel _productSuiteViewModel;
        private bool _isBusy;
        private int _progress;
        private bool _notAvailableDueToUsageLimitReached;

        // When true, this product has been explicitly selected for activation (via checkbox).
        // Default false — nothing gets activated unless the user explicitly selects it.
        private bool isSelectedForActivation = false;

        // Latest available version and its release date
        private string _latestAvailableVersion;
        /// <summary>
        /// DateTime.MinValue serves as "no date" here and in the expiry members below; the labels
        /// turn it into NotApplicable.
        /// </summary>
        private DateTime _latestAvailableVersionReleaseDate = DateTime.MinValue;

        // Lease product chosen for activation when this product is selected
        private string selectedEntitlementIdForActivation;
        /// <summary>
        /// Guid.Empty means no explicit lease choice, so SelectedProductKeyForActivation then falls
        /// back to SelectedProductKey.
        /// </summary>
        private Guid selectedProductKeyForActivation;

        // Dependent products (e.g. this product can only be activated if one of these
        // products are also activated, currently in lease mode)
        internal ProductSuiteViewModel ParentViewModel => _productSuiteViewModel;
        /// <summary>
        /// Holds product names that IsSelectableForDownload compares, by exact string equality,
        /// with the Name of the suite's other licences.
        /// </summary>
        public List<string> DependentProducts { get; init; } = new();
        public int DisplayIndex { get; init; }

        // Product keys the user is entitled to via the license strings of this product (nessecary for product suites like NAUTICUS where the license strings can contain multiple product keys, and the user can be entitled to some but not all of them)
        // Usually there is only one product key in the license strings, but for suites pr for groups of umbrella products there can be multiple product keys in a license string
        public List<string> IncludedWithTheseKeys { get; set; } = new();

        // SLA expiration ("valid for version release date").
        public DateTime SlaExpiration { get; set; } = DateTime.MinValue;

        // Per-mode results, kept apart for cloud and network licensing.
        public ModeLicenceResult CloudResult { get; } = new ModeLicenceResult();
        public ModeLicenceResult NetworkResult { get; } = new ModeLicenceResult();
        /// <summary>
        /// Wires each command to its handler. ShowLeaseFeaturesCommand passes LicenseMode.Lease as
        /// a filter, while ShowFeaturesCommand passes no filter, which shows every mode.
        /// </summary>
        public LicenceInfoViewModel(ProductSuiteViewModel productSuiteViewModel)
        {
            _productSuiteViewModel = productSuiteViewModel;
            ReturnLicenceCommand = ReactiveCommand.CreateFromTask(ReturnLicence);
            DownloadLeaseCommand = ReactiveCommand.CreateFromTask(DownloadLease);
            DisableLicenseCommand = ReactiveCommand.Create(Disable);
            EnableLicenseCommand = ReactiveCommand.Create(Enable);
            ShowFeaturesCommand = ReactiveCommand.CreateFromTask(() => ShowFeaturesAsync());
            ShowLeaseFeaturesCommand = ReactiveCommand.CreateFromTask(() => ShowFeaturesAsync(LicenseMode.Lease));
        }

        /// <summary>
        /// Returns the entitlement ID to use for activation: the user-selected lease product
        /// if one was chosen, otherwise falls back to SelectedEntitlementId.
        /// </summary>
        public string SelectedEntitlementIdForActivation
        {
            get
            {
                // Null and empty both count as no choice. The IsSelectedForActivation setter
                // clears the field to string.Empty, and that switches this property back to
                // SelectedEntitlementId.
                return !string.IsNullOrEmpty(selectedEntitlementIdForActivation)
                    ? selectedEntitlementIdForActivation
                    : SelectedEntitlementId;
            }
        }

        /// <summary>
        /// Returns the product key to use for activation: the user-selected lease product's
        /// product key if one was chosen, otherwise falls back to SelectedProductKey.
        /// </summary>
        public Guid SelectedProductKeyForActivation
        {
            get
            {
                // Same fallback rule as the entitlement ID; the two choice fields are set and
                // cleared together in the IsSelectedForActivation setter.
                return selectedProductKeyForActivation != Guid.Empty
                    ? selectedProductKeyForActivation
                    : SelectedProductKey;
            }
        }

        /// <summary>
        /// Maps the current error code to a translated message; NoError and any code not listed
        /// give an empty string. The version error receives two dates in dd-MMM-yyyy form, the
        /// suite's version date and SlaExpiration, and its first argument is null when there is no
        /// suite. ErrorStatusCode raises no change notification, so a binding sees a new message
        /// only when something else raises it.
        /// </summary>
        public string ErrorStatusMessage => ErrorStatusCode switch
        {
            LicensingErrorCode.NoError => string.Empty,
            LicensingErrorCode.FeatureNotAvailable => TranslationManager.Translate("FeatureNotAvailable", DisplayName),
            LicensingErrorCode.LicenseVersionNotHighEnough => TranslationManager.Translate("LicenseVersionNotHighEnough", _productSuiteViewModel?.VersionAsDate.ToString("dd-MMM-yyyy"), SlaExpiration.ToString("dd-MMM-yyyy")),
            LicensingErrorCode.LicenseExpired => TranslationManager.Translate("LicenseExpired"),
            LicensingErrorCode.ThalesError => TranslationManager.Translate("ThalesError", ThalesErrorCode.ToString()),
            LicensingErrorCode.CloudLicenseError => TranslationManager.Translate("CloudLicenseError"),
            LicensingErrorCode.InvalidThalesErrorXml => TranslationManager.Translate("InvalidThalesErrorXml"),
            LicensingErrorCode.UsageLimitReached => TranslationManager.Translate("UsageLimitReached"),
            LicensingErrorCode.LicenseModeNotSet => TranslationManager.Translate("LicenseModeNotSet"),
            LicensingErrorCode.FileError => TranslationManager.Translate("FileError"),
            LicensingErrorCode.NetworkServerUnreachable => TranslationManager.Translate("NetworkServerUnreachable"),
            _ => string.Empty
        };

        public LicensingErrorCode ErrorStatusCode { get; set; }

        /// <summary>
        /// -1 stands for "mode not set yet". It matches none of the Cloud, Network or Lease
        /// comparisons, so CanDisable and DisplayConcurrentMessage are false until a mode is
        /// assigned.
        /// </summary>
        private LicenseMode _licenseMode = (LicenseMode)(-1);
        public LicenseMode LicenseType
        {
            get { return _licenseMode; }
            // Raises only LicenseType and IsAvailableViaLease. Other members that read the mode,
            // such as CanDisable, DisplayConcurrentMessage and
            // DownloadNotAllowedAndInStandaloneLeaseMode, show the new mode only when another
            // setter or Refresh raises them.
            set
            {
                _licenseMode = value;
                OnPropertyChanged(nameof(LicenseType));
                OnPropertyChanged(nameof(IsAvailableViaLease));
            }
        }

        public bool IsAvailableViaLease
        {
            // The lease result is masked by Disabled, so a disabled product never reports itself
            // as locked. IsAvailableViaLeaseResult exposes the unmasked value.
            get => _isAvailableViaLease && !Disabled;
        }

        /// <summary>
        /// True when this product's features are already satisfied by a lease on
        /// another product in the same product entry, so this product doesn't need
        /// to acquire a seat of its own.
        /// </summary>
        public bool IsAvailableViaAnotherLeaseProduct
        {
            // Lease availability without a product key of its own is read as coming from another
            // product's lease. Example: raw result true and SelectedProductKey Guid.Empty give
            // true; the same result with a key set gives false, meaning the lease is this
            // product's own.
            get => IsAvailableViaLease && SelectedProductKey == Guid.Empty;
        }

        /// <summary>
        /// True when locking is actionable — there are available seats to lock
        /// against and this product can still lock one itself.
        /// </summary>
        public bool CanBeExplicitlyLocked
        {
            // Example: one lease record with 2 free seats. Not leased gives true. Leased through
            // another product also gives true, since this product still needs its own seat. Leased
            // with its own key gives false. With no record that has free seats, the result is
            // always false.
            get => AvailableLeaseProductViewModels.Any(lp => lp.AvailableSeats > 0)
                   && (!IsAvailableViaLease || IsAvailableViaAnotherLeaseProduct); // available via another way, but this one needs a lease for it's own purpose
        }

        /// <summary>
        /// True when the user can explicitly select this product's lease product for
        /// device locking.
        /// </summary>
        public bool IsExplicitDeviceLockSelectable => CanBeExplicitlyLocked;

        /// <summary>
        /// True when this product can be selected for lease activation: it can be
        /// explicitly locked and no lease activation is in progress.
        /// </summary>
        public bool IsSelectableForLeaseActivation
        {
            // A missing suite counts as "not activating", so selectability then depends only on
            // CanBeExplicitlyLocked.
            get => IsExplicitDeviceLockSelectable && !(_productSuiteViewModel?.ActivatingLeaseLicense ?? false);
        }

        /// <summary>
        /// The value depends on the suite's ActivatingLeaseLicense flag, which this object cannot
        /// observe, so the suite uses this method to re-raise it.
        /// </summary>
        internal void RefreshLeaseSelectionState()
        {
            OnPropertyChanged(nameof(IsSelectableForLeaseActivation));
        }

        /// <summary>
        /// Dims the padlock when the product's features come through another
        /// device-locked product.
        /// </summary>
        public double LeasePadlockOpacity
        {
            get
            {
                if (IsAvailableViaAnotherLeaseProduct) return 0.45;
                return 1.0;
            }
        }

        public string LeasePadlockToolTip
        {
            get
            {
                if (IsAvailableViaAnotherLeaseProduct) return "All product features are available through another device-locked product.";
                return "This product is locked to this device.";
            }
        }

        public string LeaseLicenceDurationLabel
        {
            get
            {
                // The checks run in priority order: locked beats free seats, free seats beat
                // not-checked. Example: a product not yet checked but with a lease record holding
                // free seats shows NotLocked, not ProductNotCheckedYet.
                if (IsAvailableViaLease)
                {
                    return TranslationManager.Translate("Locked");
                }
                if (AvailableLeaseProductViewModels.Any(lp => lp.AvailableSeats > 0))
                {
                    return TranslationManager.Translate("NotLocked");
                }
                if (!HasBeenChecked)
                {
                    return TranslationManager.Translate("ProductNotCheckedYet");
                }
                return TranslationManager.Translate("LockingNotPossible");
            }
        }


        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        public bool IsAvailableViaLeaseResult
        {
            get => _isAvailableViaLease;
            // The equality guard stops repeated notifications and repeated suite refreshes when
            // the same result is written again. A real change re-raises every lease-derived member
            // and asks the suite to recompute device-lock selectability and its tab header.
            internal set
            {
                if (_isAvailableViaLease == value) return;

                _isAvailableViaLease = value;
                OnPropertyChanged(nameof(IsAvailableViaLeaseResult));
                OnPropertyChanged(nameof(IsAvailableViaLease));
                OnPropertyChanged(nameof(IsAvailableViaAnotherLeaseProduct));
                OnPropertyChanged(nameof(CanBeExplicitlyLocked));
                OnPropertyChanged(nameof(IsExplicitDeviceLockSelectable));
                OnPropertyChanged(nameof(IsSelectableForLeaseActivation));
                OnPropertyChanged(nameof(LeasePadlockOpacity));
                OnPropertyChanged(nameof(LeasePadlockToolTip));
                OnPropertyChanged(nameof(LeaseLicenceDurationLabel));
                OnPropertyChanged(nameof(DeviceLockedExpirationDateLabel));
                _productSuiteViewModel?.RefreshSelectableDeviceLockState();
                _productSuiteViewModel?.NotifyDeviceLockedLicenceTabHeaderChanged();
            }
        }

        public string[] FeatureNames { get; set; }

        public string DisplayName
        {
            get { return _displayName; }
            set
            {
                _displayName = value;
                OnPropertyChanged(nameof(DisplayName));
            }
        }

        private bool disabled;
        /// <summary>
        /// Disabled masks both IsAvailable and IsAvailableViaLease. The setter raises IsAvailable
        /// and the members built on it, but not IsAvailableViaLease or the lease labels, which
        /// update on their next notification.
        /// </summary>
        public bool Disabled
        {
            get
            {
                return disabled;
            }
            set
            {
                // The value is not compared with the old one, so every assignment notifies and
                // refreshes the suite's tab header, even when nothing changed.
                disabled = value;
                OnPropertyChanged(nameof(Disabled));
                OnPropertyChanged(nameof(IsAvailable));
                OnPropertyChanged(nameof(NotAvailableAndEnabled));
                OnPropertyChanged(nameof(CanDisable));
                _productSuiteViewModel?.NotifyDeviceLockedLicenceTabHeaderChanged();
            }
        }

        /// <summary>
        /// Only replacing the whole list raises notifications; adding to or removing from the
        /// existing list leaves bindings unchanged until another notification.
        /// </summary>
        private List<LeaseProductViewModel> availableLeaseProductViewModels = new();
        public List<LeaseProductViewModel> AvailableLeaseProductViewModels
        {
            get
            {
                return availableLeaseProductViewModels;
            }
            set
            {
                availableLeaseProductViewModels = value;
                OnPropertyChanged(nameof(AvailableLeaseProductViewModels));
                OnPropertyChanged(nameof(CanBeExplicitlyLocked));
                OnPropertyChanged(nameof(IsDownloadAllowed));
                OnPropertyChanged(nameof(IsExplicitDeviceLockSelectable));
                OnPropertyChanged(nameof(IsSelectableForLeaseActivation));
                OnPropertyChanged(nameof(IsSelectableForDownload));
                _productSuiteViewModel?.RefreshSelectableDeviceLockState();
                OnPropertyChanged(nameof(LeaseLicenceDurationLabel));
            }
        }

        /// <summary>
        /// Offers a choice between lease records only in Lease mode, only when more than one record
        /// exists and only while the product is not yet available.
        /// </summary>
        public bool DisplayMultipleProductOptions =>
            AvailableLeaseProductViewModels.Count > 1 && LicenseType == LicenseMode.Lease && !IsAvailable;

        /// <summary>
        /// Stored as text and parsed on every read; anything that does not parse reads as
        /// Guid.Empty. The setter always writes a Guid's own string form, so values set through it
        /// round-trip.
        /// </summary>
        private string selectedProductKey = Guid.Empty.ToString();
        public Guid SelectedProductKey
        {
            get
            {
                return Guid.TryParse(selectedProductKey, out var value) ? value : Guid.Empty;
            }
            // Changing the key can flip IsAvailableViaAnotherLeaseProduct, so the setter re-raises
            // that member and everything built on it, then refreshes the suite's device-lock
            // state.
            set
            {
                selectedProductKey = value.ToString();
                OnPropertyChanged(nameof(SelectedProductKey));
                OnPropertyChanged(nameof(IsAvailableViaAnotherLeaseProduct));
                OnPropertyChanged(nameof(CanBeExplicitlyLocked));
                OnPropertyChanged(nameof(IsExplicitDeviceLockSelectable));
                OnPropertyChanged(nameof(IsSelectableForLeaseActivation));
                OnPropertyChanged(nameof(LeasePadlockOpacity));
                OnPropertyChanged(nameof(LeasePadlockToolTip));
                OnPropertyChanged(nameof(LeaseLicenceDurationLabel));
                _productSuiteViewModel?.RefreshSelectableDeviceLockState();
            }
        }

        private string selectedEntitlementId;
        public string SelectedEntitlementId
        {
            get
            {
                return selectedEntitlementId;
            }
            set
            {
                selectedEntitlementId = value;
                OnPropertyChanged(nameof(SelectedEntitlementId));
            }
        }

        public bool CanBeDisabled { get; set; }

        public bool CanDisable
        {
            get
            {
                // All four conditions must hold. Only Cloud and Network modes can be disabled;
                // Lease mode and the unset mode (-1) never can.
                return IsAvailable && !Disabled && (_licenseMode == LicenseMode.Cloud || _licenseMode == LicenseMode.Network) && CanBeDisabled;
            }
        }

        public bool NotAvailableAndEnabled
        {
            get
            {
                return !IsAvailable && !Disabled;
            }
        }

        public string LicenceDurationLabel
        {
            get
            {
                // The branches run in priority order: activated, then licence too old for this
                // version, then downloadable, then not yet checked, and otherwise activation is
                // not possible.
                if (IsAvailable)
                {
                    return TranslationManager.Translate("Activated");
                }
                if (ErrorStatusCode == LicensingErrorCode.LicenseVersionNotHighEnough)
                {
                    return TranslationManager.Translate("LicenceDoesNotSupportThisVersion");
                }
                if (IsDownloadable)
                {
                    return TranslationManager.Translate("NotActivated");
                }
                if (!HasBeenChecked)
                {
                    return TranslationManager.Translate("ProductNotCheckedYet");
                }
                return TranslationManager.Translate("ActivationNotPossible");
            }
        }

        /// <summary>
        /// The date uses the invariant culture, so month abbreviations stay the same whatever the
        /// UI culture is.
        /// </summary>
        public string LicenseVersionInfoMessage => TranslationManager.Translate("LicenceSlaValid", FullExpiration.ToString("dd-MMM-yyyy", System.Globalization.CultureInfo.InvariantCulture), DisplayName);

        public string ExpirationDateLabel
        {
            get
            {
                if (IsAvailable)
                {
                    if (FullExpiration == DateTime.MinValue)
                    {
                        return TranslationManager.Translate("NotApplicable");
                    }
                    // Any expiry more than 100 years after the current UTC time shows as Perpetual
                    // rather than as a date.
                    if (FullExpiration > DateTime.UtcNow.AddYears(100))
                    {
                        return TranslationManager.Translate("Perpetual");
                    }
                    return FullExpiration.ToString("dd-MMM-yyyy", System.Globalization.CultureInfo.InvariantCulture);
                }
                // When the product is not available, the label shows the lease record with the
                // latest expiry instead. An empty list gives an empty string.
                var lease = AvailableLeaseProductViewModels.OrderByDescending(lp => lp.Expiry).FirstOrDefault();
                if (lease != null)
                {
                    if (lease.Expiry == DateTime.MinValue)
                    {
                        return TranslationManager.Translate("NotApplicable");
                    }
                    if (lease.Expiry > DateTime.UtcNow.AddYears(100))
                    {
                        return TranslationManager.Translate("Perpetual");
                    }
                    return lease.Expiry.ToString("dd-MMM-yyyy", System.Globalization.CultureInfo.InvariantCulture);
                }
                return string.Empty;
            }
        }

        public string DeviceLockedExpirationDateLabel
        {
            get
            {
                var lease = AvailableLeaseProductViewModels.OrderByDescending(lp => lp.Expiry).FirstOrDefault();
                if (lease == null)
                {
                    return string.Empty;
                }

                if (lease.Expiry == DateTime.MinValue)
                {
                    return TranslationManager.Translate("NotApplicable");
                }
                // Unlike ExpirationDateLabel, only exactly DateTime.MaxValue counts as perpetual
                // here; a far-future date that is not MaxValue prints as a date.
                if (lease.Expiry == DateTime.MaxValue)
                {
                    return TranslationManager.Translate("Perpetual");
                }
                return lease.Expiry.ToString("dd-MMM-yyyy", System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Uses the same rules as ExpirationDateLabel: MinValue is not applicable, more than 100
        /// years ahead is perpetual, and anything else prints as an invariant dd-MMM-yyyy date.
        /// </summary>
        public string SlaExpirationLabel =>
            SlaExpiration == DateTime.MinValue ? TranslationManager.Translate("NotApplicable") :
            SlaExpiration > DateTime.UtcNow.AddYears(100) ? TranslationManager.Translate("Perpetual") :
            SlaExpiration.ToString("dd-MMM-yyyy", System.Globalization.CultureInfo.InvariantCulture);

        public string LeaseExpirationLabel => LeaseExpiration == DateTime.MinValue ? TranslationManager.Translate("NotApplicable") :
            LeaseExpiration > DateTime.UtcNow.AddYears(100) ? TranslationManager.Translate("Perpetual") :
            LeaseExpiration.ToString("dd-MMM-yyyy", System.Globalization.CultureInfo.InvariantCulture);

        // "x of y free" for the lease record with the latest expiry; blank once activated
        // or when no lease record with seats exists.
        public string SeatsAvailableLabel
        {
            get
            {
                // Once the product is available, the seat count is hidden.
                if (IsAvailable) return string.Empty;

                var lease = AvailableLeaseProductViewModels.OrderByDescending(lp => lp.Expiry).FirstOrDefault();

                // A record with TotalSeats 0 gives a blank label. Example: the latest-expiring
                // record has 3 free seats out of 5, so the format receives "3" and "5".
                if (lease != null && lease.TotalSeats > 0)
                {
                    return TranslationManager.Translate("SeatsAvailableFormat",
                        lease.AvailableSeats.ToString(), lease.TotalSeats.ToString());
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Differs from LicenceDurationLabel in two ways: a downloadable product gives a blank
        /// message, and there is no branch for the version error.
        /// </summary>
        public string CombinedInfoAndErrorMessage
        {
            get
            {
                if (IsAvailable)
                {
                    return TranslationManager.Translate("Activated");
                }

                if (IsDownloadable)
                {
                    return string.Empty;
                }

                if (!HasBeenChecked)
                {
                    return TranslationManager.Translate("ProductNotCheckedYet");
                }

                return TranslationManager.Translate("ActivationNotPossible");
            }
        }

        // Column widths shared across the product suite
        public int LongestDisplayNameWidth => _productSuiteViewModel?.LongestDisplayNameWidth ?? 0;

        /// <summary>
        /// These column widths come from the suite; without a suite they fall back to 0.
        /// </summary>
        public int LongestLicenceDurationLabelWidth => _productSuiteViewModel?.LongestLicenceDurationLabelWidth ?? 0;

        public int LongestCombinedInfoAndErrorMessageWidth => _productSuiteViewModel?.LongestCombinedInfoAndErrorMessageWidth ?? 0;

        public int LongestConcurrentUsageMessageWidth => _productSuiteViewModel?.LongestConcurrentUsageMessageWidth ?? 0;

        // Whether any concurrent-usage message is displayed in the suite
        public bool AnyConcurrentMessagesDisplayed => _productSuiteViewModel?.AnyConcurrentMessagesDisplayed ?? false;

        public bool IsExtension { get; init; }

        public int TotalConcurrentLicenses { get; set; }
        public int TotalConcurrentLicensesInUse { get; set; }
        public int ConcurrentLicensesAvailable
        {
            get
            {
                // Example: 10 total and 4 in use give 6. No bound is applied to the result.
                return TotalConcurrentLicenses - TotalConcurrentLicensesInUse;
            }
        }
        public string ConcurrentUsageMessage
        {
            get
            {
                // No total seats, or a FullExpiration in the past, gives a "none available" text
                // for Cloud and Network. An unset FullExpiration (MinValue) always counts as past.
                // Other modes skip this block and get the seats format, for example "0 of 0".
                if (TotalConcurrentLicenses == 0 || FullExpiration < DateTime.UtcNow)
                {
                    if (LicenseType == LicenseMode.Cloud)
                    {
                        return TranslationManager.Translate("NoCloudLicensesAvailable");
                    }
                    if (LicenseType == LicenseMode.Network)
                    {
                        return TranslationManager.Translate("NoNetworkLicensesAvailable");
                    }
                }
                return TranslationManager.Translate("SeatsAvailableFormat", ConcurrentLicensesAvailable.ToString(), TotalConcurrentLicenses.ToString());
            }
        }

        public bool DisplayConcurrentMessage => LicenseType == LicenseMode.Cloud || LicenseType == LicenseMode.Network;

        /// <summary>
        /// Hides only the entry whose Name equals this exact string; the comparison is
        /// case-sensitive.
        /// </summary>
        public bool IsVisibleInList => Name != "ACTIVATION_VALIDATION";

        public IImage Image { get; private set; }
        public string IconPath
        {
            get
            {
                return _iconPath;
            }
            // Loads the icon from the application's assets under a folder named after the suite.
            // Any exception, including a missing asset or a null suite, falls back to a default
            // bundled icon. An empty path leaves Image unchanged. Image itself raises no
            // notification; only IconPath is raised.
            set
            {
                _iconPath = value;
                if (!string.IsNullOrEmpty(IconPath))
                {
                    try
                    {
                        var product = _productSuiteViewModel.Name;
                        var imageUri = new Uri($"avares://MELVENIX.One.Licensing.Thales.LicenceManager/Assets/{product}/{_iconPath}");
                        Image = new Avalonia.Media.Imaging.Bitmap(Avalonia.Platform.AssetLoader.Open(imageUri));
                    }
                    catch (Exception)
                    {
                        var defaultUri = new Uri("avares://MELVENIX.One.Licensing.Thales.LicenceManager/Assets/MELVENIX32.png");
                        Image = new Avalonia.Media.Imaging.Bitmap(Avalonia.Platform.AssetLoader.Open(defaultUri));
                    }
                }
                OnPropertyChanged(nameof(IconPath));
            }
        }

        public string Version
        {
            get
            {
                return _version;
            }
            set
            {
                _version = value;
                OnPropertyChanged(nameof(Version));
            }
        }

        private bool downloadDisabledDueToMutuallyExclusiveProduct = false;
        public bool DownloadDisabledDueToMutuallyExclusiveProduct
        {
            get
            {
                return downloadDisabledDueToMutuallyExclusiveProduct;
            }
            // A plain setter with no notification. IsDownloadAllowed shows a new value only when
            // IsDownloadable, AvailableLeaseProductViewModels or Refresh raises it.
            set
            {
                downloadDisabledDueToMutuallyExclusiveProduct = value;
            }
        }

        public bool IsDownloadAllowed
        {
            get
            {
                return IsDownloadable && !DownloadDisabledDueToMutuallyExclusiveProduct;
            }
        }

        /// <summary>
        /// True only in Lease mode, when download is not allowed or while an operation is busy.
        /// </summary>
        public bool DownloadNotAllowedAndInStandaloneLeaseMode => 
            (!IsDownloadAllowed && _licenseMode == LicenseMode.Lease)
            || (IsBusy && _licenseMode == LicenseMode.Lease);

        public bool IsDownloadable
        {
            get
            {
                return _isDownloadable;
            }
            set
            {
                // Writing either value also marks the product as checked, without raising
                // HasBeenChecked itself; LicenceDurationLabel, which reads the flag, is raised
                // below.
                _isDownloadable = value;
                _hasBeenChecked = true;
                OnPropertyChanged(nameof(IsDownloadable));
                OnPropertyChanged(nameof(IsDownloadAllowed));
                OnPropertyChanged(nameof(IsExplicitDeviceLockSelectable));
                OnPropertyChanged(nameof(IsSelectableForLeaseActivation));
                OnPropertyChanged(nameof(ActivatingLeaseLicenseAndDownloadable));
                OnPropertyChanged(nameof(IsReturnLicenceVisible));
                OnPropertyChanged(nameof(LicenceDurationLabel));
                _productSuiteViewModel?.RefreshSelectableDeviceLockState();
            }
        }

        public bool IsSelectableForDownload
        {
            get
            {
                // Lockable products and products without dependencies are always selectable.
                // Otherwise at least one dependent product in the suite must be available, or
                // downloadable and selected. Example: with DependentProducts ["A"], a downloadable
                // and selected A gives true, while a downloadable but unselected A gives false.
                if (CanBeExplicitlyLocked || DependentProducts.Count == 0)
                {
                    return true;
                }
                // If we depend on one or more products being activated, we can not be activated if they are not available
                return DependentProducts.Any(dp => _productSuiteViewModel.Licences.Any(l => l.Name == dp && ((l.IsDownloadable && l.IsSelectedForActivation) || l.IsAvailable)));
            }
        }

        public bool IsAvailable
        {
            get
            {
                return _isAvailable && !Disabled;
            }
            set
            {
                // The raw result is stored here; the getter masks it with Disabled, so a disabled
                // product reads as unavailable whatever was set.
                _isAvailable = value;
                _hasBeenChecked = true;
                OnPropertyChanged(nameof(IsAvailable));
                OnPropertyChanged(nameof(IsAvailableViaLease));
                OnPropertyChanged(nameof(IsAvailableViaAnotherLeaseProduct));
                OnPropertyChanged(nameof(CanBeExplicitlyLocked));
                OnPropertyChanged(nameof(IsExplicitDeviceLockSelectable));
                OnPropertyChanged(nameof(LeasePadlockOpacity));
                OnPropertyChanged(nameof(LeasePadlockToolTip));
                OnPropertyChanged(nameof(LeaseLicenceDurationLabel));
                OnPropertyChanged(nameof(IsReturnLicenceVisible));
                OnPropertyChanged(nameof(NotAvailableAndEnabled));
                OnPropertyChanged(nameof(CanDisable));
                OnPropertyChanged(nameof(LicenceDurationLabel));
                _productSuiteViewModel?.RefreshSelectableDeviceLockState();
            }
        }

        public bool HasBeenChecked
        {
            get
            {
                return _hasBeenChecked;
            }
            set
            {
                // Only this explicit setter raises HasBeenChecked. The side effects in IsAvailable
                // and IsDownloadable update the field silently.
                _hasBeenChecked = value;
                OnPropertyChanged(nameof(HasBeenChecked));
                OnPropertyChanged(nameof(LicenceDurationLabel));
            }
        }

        public bool IsAvailableAndNotDownloadableOrDownloading
        {
            get
            {
                return IsAvailable && !IsBusy && !IsDownloadable;
            }
        }

        public bool NotAvailableDueToUsageLimitReached
        {
            get
            {
                return _notAvailableDueToUsageLimitReached;
            }
            set
            {
                _notAvailableDueToUsageLimitReached = value;
                OnPropertyChanged(nameof(NotAvailableDueToUsageLimitReached));
            }
        }

        public bool IsReturnLicenceVisible
        {
            get
            {
                // The return button needs all four: no operation running, a lease active on this
                // device (not disabled), nothing waiting for download, and a suite that allows
                // reset and return.
                return !IsBusy
                    && IsAvailableViaLease
                    && !IsDownloadable
                    && (_productSuiteViewModel?.AllowResetAndReturn ?? false);
            }
        }

        public bool IsBusy
        {
            get
            {
                return _isBusy;
            }
            set
            {
                // Every assignment of true starts a new SimulateBusy loop. Notifications go
                // through the UI dispatcher so that background tasks can set the flag.
                _isBusy = value;
                if (_isBusy)
                {
                    SimulateBusy();
                }
                Avalonia.Threading.Dispatcher.UIThread.Post(() =>
                {
                    OnPropertyChanged(nameof(IsBusy));
                    OnPropertyChanged(nameof(IsReturnLicenceVisible));
                });
            }
        }

        public int ProgressLevel
        {
            get
            {
                return _progress;
            }
            set
            {
                _progress = value;
                OnPropertyChanged(nameof(ProgressLevel));
            }
        }
        
        public string PrivateVendorInformation { get; set; }
        public string PublicVendorInformation { get; set; }
        public DateTime LeaseExpiration { get; set; }

        // A product that has held a lease keeps its lease expiry.
        public bool WasLeased => LeaseExpiration != DateTime.MinValue;
        public DateTime FullExpiration { get; set; }
        public string EntitlementId { get; set; }

        public LoginSession LoginSession { get; set; }

        public bool IsSelectedForActivation
        {
            get => isSelectedForActivation;
            // Runs in this order: store the flag, choose or clear the lease record, refresh the
            // activate button, apply mutual exclusion, refresh all licences, then raise
            // notifications. The suite's RefreshAllLicenses runs on every assignment.
            internal set
            {
                isSelectedForActivation = value;

                if (value && CanBeExplicitlyLocked && AvailableLeaseProductViewModels.Count > 0)
                {
                    // Only records with free seats qualify, and the latest expiry wins. Example:
                    // record A with 0 free seats and the latest expiry, and record B with 3 free
                    // seats: A is filtered out, so B's entitlement and key are chosen.
                    var selectable = AvailableLeaseProductViewModels.Where(lp => lp.AvailableSeats > 0);
                    var lease = selectable.OrderByDescending(lp => lp.Expiry).FirstOrDefault();
                    if (lease != null)
                    {
                        selectedEntitlementIdForActivation = lease.EntitlementId;
                        selectedProductKeyForActivation = lease.ProductKey;
                    }
                }
                else if (!value)
                {
                    // Clear the selection when unselected so the next selection re-evaluates fresh
                    selectedEntitlementIdForActivation = string.Empty;
                    selectedProductKeyForActivation = Guid.Empty;
                }
                _productSuiteViewModel.RefreshActivateButton();
                // With mutually exclusive product selection only one product can be selected:
                // selecting this one deselects the others. Extension products are exempt.
                if ((_productSuiteViewModel.LicenseService.LicenseConfiguration?.MutuallyExclusiveProductSelection ?? false) && !IsExtension)
                {
                    if (value)
                    {
                        // Each other product is set to false through its own setter. There it
                        // clears its lease choice, unselects its lease records and refreshes the
                        // suite, but starts no further exclusion because its value is false.
                        foreach (var otherLicence in _productSuiteViewModel.Licences.Where(l => !l.IsExtension))
                        {
                            if (otherLicence != this)
                            {
                                otherLicence.IsSelectedForActivation = false;
                            }
                        }
                    }
                    if (!value)
                    {
                        // Deselecting in exclusive mode also resets the selection state of every
                        // lease record of this product.
                        foreach (var leaseProduct in AvailableLeaseProductViewModels)
                        {
                            leaseProduct.SetUnselected();
                        }
                    }
                }
                _productSuiteViewModel.RefreshAllLicenses();
                OnPropertyChanged(nameof(IsSelectedForActivation));
                OnPropertyChanged(nameof(IsSelectableForDownload));
                _productSuiteViewModel.RefreshLeaseSelectAllState();
            }
        }

        public bool ActivatingLeaseLicenseAndDownloadable
        {
            get
            {
                // True only while the suite is activating a lease licence and this product is
                // still downloadable; a missing suite gives false.
                return _productSuiteViewModel?.ActivatingLeaseLicense == true && IsDownloadable;
            }
        }

        public int ThalesErrorCode { get; internal set; }

        public void SimulateBusy()
        {
            // Runs on a thread-pool thread and posts values 0 through 98 to the UI thread every 50
            // ms, about 5 seconds per sweep. At 99 it wraps back to 0, so the loop stops only when
            // IsBusy turns false.
            Task.Run(() =>
            {
                int progress = 0;
                while (progress < 100 && IsBusy)
                {
                    if (progress >= 99)
                    {
                        progress = 0;
                        Dispatcher.UIThread.Post(() =>
                        {
                            ProgressLevel = 0;
                        });
                    }
                    // Copies the counter into a local so that each posted lambda captures the
                    // value current at posting, not the value when it later runs.
                    var value = progress;
                    Dispatcher.UIThread.Post(() =>
                    {
                        ProgressLevel = value;
                    });
                    System.Threading.Thread.Sleep(50);
                    progress++;
                }
            });
        }

        public ReactiveCommand<Unit, Unit> ActivateCommand { get; }
        public ReactiveCommand<Unit, Unit> ReturnLicenceCommand { get; }
        public ReactiveCommand<Unit, Unit> DownloadLeaseCommand { get; }
        public ReactiveCommand<Unit, Unit> DisableLicenseCommand { get; }
        public ReactiveCommand<Unit, Unit> EnableLicenseCommand { get; }
        public ReactiveCommand<Unit, Unit> ShowFeaturesCommand { get; }
        public ReactiveCommand<Unit, Unit> ShowLeaseFeaturesCommand { get; }

        //Method to enable a product
        public void Enable()
        {
            // Does nothing without a configuration. Otherwise it records the product as enabled,
            // clears Disabled, asks the suite to re-check this product's licence and marks the
            // suite as updating its configuration.
            var configuration = _productSuiteViewModel?.LicenseService?.LicenseConfiguration;
            if (configuration != null)
            {
                configuration.EnableProduct(Name);
                Disabled = false;
                if (_productSuiteViewModel != null)
                {
                    //Kick off a re-check process to see if we now have a valid license for this object again
                    _productSuiteViewModel.CheckAvailableProductLicense(this);
                    _productSuiteViewModel.UpdatingConfiguration = true;
                }
            }
        }

        //Method to disable a product
        public void Disable()
        {
            // Same guard as Enable but with no re-check: the product is marked disabled, and
            // IsAvailable immediately reads false through the Disabled mask.
            var configuration = _productSuiteViewModel?.LicenseService?.LicenseConfiguration;
            if (configuration != null)
            {
                configuration.DisableProduct(Name);
                Disabled = true;
                if (_productSuiteViewModel != null)
                {
                    _productSuiteViewModel.UpdatingConfiguration = true;
                }
            }
        }

        //Return the current licence back to the server
        public Task ReturnLicence()
        {
            // Returns the lease identified by SelectedEntitlementId and SelectedProductKey, not by
            // the ForActivation variants.
            return ReturnLicence(SelectedEntitlementId, SelectedProductKey);
        }

        public async Task ReturnLicence(string entitlementId, Guid productKey)
        {
            LicenseLogger.LicenseLog.Information(
                "[Lease Return] Product return started: product={Product}, entitlement={Entitlement}, productKey={ProductKey}, leaseAvailable={LeaseAvailable}, busy={Busy}",
                Name, entitlementId, productKey, IsAvailableViaLease, IsBusy);

            // IsBusy is set before the await and cleared in finally, so the busy state also ends
            // when cancelling throws. The exception is logged and rethrown so that
            // ReturnLicenceCommand can surface it.
            IsBusy = true;
            try
            {
                bool cancelled = await _productSuiteViewModel.CancelLease(this, entitlementId, productKey);

                LicenseLogger.LicenseLog.Information(
                    "[Lease Return] Product return completed: product={Product}, cancelled={Cancelled}",
                    Name, cancelled);

                // Lease key groups are refreshed only when the cancel call completes without
                // throwing.
                _productSuiteViewModel.RefreshLeaseKeyGroups();
            }
            catch (Exception ex)
            {
                LicenseLogger.LicenseLog.Error(ex,
                    "[Lease Return] Product return failed: product={Product}",
                    Name);
                throw;
            }
            finally { IsBusy = false; }
        }

        public async Task DownloadLease()
        {
            // Cleared before the await, so the UI stops offering the download at once; this also
            // marks the product as checked.
            IsDownloadable = false;
            await _productSuiteViewModel.DownloadLeaseLicense(this);
        }

        public void Refresh()
        {
            // Re-raises the computed members that depend on suite or sibling state, which cannot
            // notify this object themselves.
            OnPropertyChanged(nameof(IsAvailable));
            OnPropertyChanged(nameof(IsReturnLicenceVisible));
            OnPropertyChanged(nameof(NotAvailableAndEnabled));
            OnPropertyChanged(nameof(CanDisable));
            OnPropertyChanged(nameof(DisplayMultipleProductOptions));
            OnPropertyChanged(nameof(IsDownloadAllowed));
            OnPropertyChanged(nameof(IsDownloadable));
            OnPropertyChanged(nameof(IsSelectableForDownload));
            OnPropertyChanged(nameof(DownloadNotAllowedAndInStandaloneLeaseMode));
            OnPropertyChanged(nameof(SeatsAvailableLabel));
            OnPropertyChanged(nameof(LicenceDurationLabel));

            // The forced deselection writes the backing field directly. This skips the setter's
            // suite refresh, its exclusion handling and the clearing of the remembered lease
            // choice; only the lease records are unselected.
            if (!IsSelectableForDownload)
            {
                isSelectedForActivation = false;
                OnPropertyChanged(nameof(IsSelectedForActivation));
                foreach (var leaseProduct in AvailableLeaseProductViewModels)
                {
                    leaseProduct.SetUnselected();
                }
            }
        }

        /// <summary>
        /// Loads and displays features for this product.
        /// </summary>
        public async Task ShowFeaturesAsync(LicenseMode? modeFilter = null)
        {
            var dialog = new ProductFeaturesDialog();
            var viewModel = new ProductFeaturesDialogViewModel();
            dialog.DataContext = viewModel;

            var licenseService = _productSuiteViewModel?.LicenseService;
            var productVersion = _productSuiteViewModel?.Version ?? string.Empty;
            // The load is not awaited, so the dialog opens at once and fills in as the features
            // arrive.
            viewModel.LoadFeaturesAsync(this, licenseService, productVersion, modeFilter);

            // Opens modally over the main window in a classic desktop lifetime that has a main
            // window; otherwise the dialog opens non-modally and the method returns without
            // waiting.
            if (Avalonia.Application.Current?.ApplicationLifetime is Avalonia.Controls.ApplicationLifetimes.IClassicDesktopStyleApplicationLifetime desktop
                && desktop.MainWindow is { } owner)
            {
                await dialog.ShowDialog(owner);
            }
            else
            {
                dialog.Show();
            }
        }
    }
}
