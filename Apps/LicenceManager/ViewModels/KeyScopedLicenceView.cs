/*
 * Wraps a shared LicenceInfoViewModel so that one product can be shown under one entitlement key.
 * Values that depend on the key are computed by filtering the model's lease products to this key:
 * lease ownership, seat counts, expiry, locking labels and return visibility. Other values pass
 * straight through to the model. The constructor subscribes to the model's PropertyChanged, and
 * OnModelPropertyChanged re-raises the model's changes as this view's own notifications, including
 * the derived ones; Dispose removes that subscription. Selecting a row writes its entitlement and
 * product key into the model, and the return command works out which product key to hand to the
 * model's ReturnLicence.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Avalonia.Media;
using MELVENIX.One.Licensing.Thales.LicenseManager.Services;
using ReactiveUI;

namespace MELVENIX.One.Licensing.Thales.LicenseManager.ViewModels
{
    /// <summary>
    /// Projects a LicenceInfoViewModel into the context of one specific entitlement key.
    /// Multiple KeyScopedLicenceView wrappers may share the same underlying model;
    /// each wrapper pins all its results to its own entitlement key value.
    /// </summary>
    public sealed class KeyScopedLicenceView : ViewModelBase, IDisposable
    {
        /// <summary>
        /// Shared with every other wrapper built for the same product under other keys. This view
        /// reads it, writes its selection in IsSelectedForActivation, and calls ReturnLicence on
        /// it.
        /// </summary>
        private readonly LicenceInfoViewModel _model;
        /// <summary>
        /// Always compared case-insensitively: against lease product entitlement ids, the model's
        /// SelectedEntitlementId and IncludedWithTheseKeys.
        /// </summary>
        private readonly string _entitlementId;
        private readonly ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> _returnLicenceCommand;
        /// <summary>
        /// Makes Dispose idempotent, so a second call does not detach the handler again.
        /// </summary>
        private bool _disposed;
        /// <summary>
        /// Held per wrapper, so two wrappers over one model keep separate selection states.
        /// </summary>
        private bool _isSelectedForActivation;

        public KeyScopedLicenceView(LicenceInfoViewModel model, string entitlementId)
        {
            _model = model;
            _entitlementId = entitlementId;
            // From here the model holds a reference to this wrapper until Dispose detaches the
            // handler.
            _model.PropertyChanged += OnModelPropertyChanged;
            _returnLicenceCommand = ReactiveCommand.CreateFromTask(ReturnLicence);
            // Logs the state as first seen, before any model change arrives.
            LogLeaseState("created");
        }

        private async Task ReturnLicence()
        {
            // Used only for the log line; the key actually sent comes from
            // ResolveReturnProductKey.
            LeaseProductViewModel currentProduct = GetCurrentLeaseProduct();
            Guid productKey = ResolveReturnProductKey(_model, _entitlementId);
            LicenseLogger.LicenseLog.Information(
                "[Lease Return] Button pressed: product={Product}, entitlement={Entitlement}, modelEntitlement={ModelEntitlement}, modelProductKey={ModelProductKey}, scopedProductKey={ScopedProductKey}, leaseAvailable={LeaseAvailable}, returnVisible={ReturnVisible}",
                _model.Name,
                _entitlementId,
                _model.SelectedEntitlementId,
                _model.SelectedProductKey,
                currentProduct?.ProductKey,
                IsAvailableViaLease,
                IsReturnLicenceVisible);
            // Passes this wrapper's key rather than the model's SelectedEntitlementId, so the
            // return targets the row whose button was pressed even when another key is selected on
            // the shared model.
            await _model.ReturnLicence(_entitlementId, productKey);
        }

        /// <summary>
        /// The model's selected product key wins only when three things hold: the selection is for
        /// this entitlement, the key is non-empty, and it belongs to one of this entitlement's
        /// lease products. Otherwise the only product for this key is used, and zero or several
        /// candidates give Guid.Empty. Example: key K has products A and B and the selection is K
        /// with B, giving B. If the selection is on another key, two candidates remain and the
        /// result is Guid.Empty.
        /// </summary>
        internal static Guid ResolveReturnProductKey(LicenceInfoViewModel model, string entitlementId)
        {
            LeaseProductViewModel[] productsForEntitlement = model.AvailableLeaseProductViewModels
                .Where(product => string.Equals(product.EntitlementId, entitlementId, StringComparison.OrdinalIgnoreCase))
                .ToArray();

            if (string.Equals(model.SelectedEntitlementId, entitlementId, StringComparison.OrdinalIgnoreCase)
                && model.SelectedProductKey != Guid.Empty
                && productsForEntitlement.Any(product => product.ProductKey == model.SelectedProductKey))
            {
                return model.SelectedProductKey;
            }

            // A single candidate is unambiguous even with no matching selection.
            return productsForEntitlement.Length == 1
                ? productsForEntitlement[0].ProductKey
                : Guid.Empty;
        }

        /// <summary>
        /// Maps each model property to the wrapper properties computed from it, so that bindings to
        /// derived labels and flags refresh when their inputs change. A model property with no case
        /// raises nothing here. Any new derived property must therefore be added under every input
        /// it reads.
        /// </summary>
        private void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only lease-related inputs are logged, and the log is written before the
            // notifications go out.
            if (e.PropertyName is nameof(LicenceInfoViewModel.IsAvailable)
                or nameof(LicenceInfoViewModel.IsAvailableViaLeaseResult)
                or nameof(LicenceInfoViewModel.IsDownloadable)
                or nameof(LicenceInfoViewModel.AvailableLeaseProductViewModels)
                or nameof(LicenceInfoViewModel.SelectedProductKey))
            {
                LogLeaseState($"property changed: {e.PropertyName}");
            }

            switch (e.PropertyName)
            {
                // IsReturnLicenceVisible reads the model's IsBusy, so it is raised together with
                // it.
                case nameof(LicenceInfoViewModel.IsBusy):
                    OnPropertyChanged(nameof(IsBusy));
                    OnPropertyChanged(nameof(IsReturnLicenceVisible));
                    break;
                case nameof(LicenceInfoViewModel.ProgressLevel):
                    OnPropertyChanged(nameof(ProgressLevel));
                    break;
                // Availability feeds IsAvailableViaLease and, through it, nearly every key-scoped
                // label and selectability flag.
                case nameof(LicenceInfoViewModel.IsAvailable):
                case nameof(LicenceInfoViewModel.IsAvailableViaLeaseResult):
                    OnPropertyChanged(nameof(IsAvailable));
                    OnPropertyChanged(nameof(IsAvailableViaLease));
                    OnPropertyChanged(nameof(LeaseLicenceDurationLabel));
                    OnPropertyChanged(nameof(ExpirationDateLabel));
                    OnPropertyChanged(nameof(SlaExpirationLabel));
                    OnPropertyChanged(nameof(LeaseExpirationLabel));
                    OnPropertyChanged(nameof(SeatsAvailableLabel));
                    OnPropertyChanged(nameof(IsExplicitDeviceLockSelectable));
                    OnPropertyChanged(nameof(IsSelectableForDownload));
                    OnPropertyChanged(nameof(IsSelectableForLeaseActivation));
                    OnPropertyChanged(nameof(IsAvailableForThisKey));
                    OnPropertyChanged(nameof(IsReturnLicenceVisible));
                    OnPropertyChanged(nameof(NotAvailableAndEnabled));
                    OnPropertyChanged(nameof(IsAvailableAndNotDownloadableOrDownloading));
                    break;
                case nameof(LicenceInfoViewModel.IsDownloadable):
                    OnPropertyChanged(nameof(IsDownloadable));
                    OnPropertyChanged(nameof(IsExplicitDeviceLockSelectable));
                    OnPropertyChanged(nameof(IsSelectableForDownload));
                    OnPropertyChanged(nameof(IsSelectableForLeaseActivation));
                    OnPropertyChanged(nameof(IsAvailableForThisKey));
                    OnPropertyChanged(nameof(IsReturnLicenceVisible));
                    OnPropertyChanged(nameof(IsAvailableAndNotDownloadableOrDownloading));
                    break;
                case nameof(LicenceInfoViewModel.IsReturnLicenceVisible):
                    OnPropertyChanged(nameof(IsReturnLicenceVisible));
                    break;
                case nameof(LicenceInfoViewModel.Disabled):
                    OnPropertyChanged(nameof(Disabled));
                    OnPropertyChanged(nameof(NotAvailableAndEnabled));
                    break;
                case nameof(LicenceInfoViewModel.CanDisable):
                    OnPropertyChanged(nameof(CanDisable));
                    break;
                // Key membership decides IsOwnedByThisKey when the model has no selected
                // entitlement.
                case nameof(LicenceInfoViewModel.IncludedWithTheseKeys):
                    OnPropertyChanged(nameof(IsAvailableViaLease));
                    OnPropertyChanged(nameof(IsExplicitDeviceLockSelectable));
                    OnPropertyChanged(nameof(IsSelectableForDownload));
                    OnPropertyChanged(nameof(IsSelectableForLeaseActivation));
                    OnPropertyChanged(nameof(IsAvailableForThisKey));
                    break;
                // The labels and selectability flags below re-read GetCurrentLeaseProduct or the
                // lease state when the product list or selected key changes.
                case nameof(LicenceInfoViewModel.AvailableLeaseProductViewModels):
                case nameof(LicenceInfoViewModel.SelectedProductKey):
                    OnPropertyChanged(nameof(LeaseLicenceDurationLabel));
                    OnPropertyChanged(nameof(ExpirationDateLabel));
                    OnPropertyChanged(nameof(SlaExpirationLabel));
                    OnPropertyChanged(nameof(LeaseExpirationLabel));
                    OnPropertyChanged(nameof(SeatsAvailableLabel));
                    OnPropertyChanged(nameof(IsExplicitDeviceLockSelectable));
                    OnPropertyChanged(nameof(IsSelectableForDownload));
                    OnPropertyChanged(nameof(IsSelectableForLeaseActivation));
                    OnPropertyChanged(nameof(IsAvailableForThisKey));
                    break;
                // A non-empty selected entitlement decides ownership outright, so every value
                // built on IsAvailableViaLease is refreshed.
                case nameof(LicenceInfoViewModel.SelectedEntitlementId):
                    OnPropertyChanged(nameof(IsAvailableViaLease));
                    OnPropertyChanged(nameof(LeaseLicenceDurationLabel));
                    OnPropertyChanged(nameof(IsExplicitDeviceLockSelectable));
                    OnPropertyChanged(nameof(IsSelectableForDownload));
                    OnPropertyChanged(nameof(IsSelectableForLeaseActivation));
                    OnPropertyChanged(nameof(IsAvailableForThisKey));
                    OnPropertyChanged(nameof(IsReturnLicenceVisible));
                    break;
            }
        }

        /// <summary>
        /// Debug snapshot mixing model-wide values with this key's values. It is called on creation
        /// and for the lease-related property changes filtered in OnModelPropertyChanged.
        /// </summary>
        private void LogLeaseState(string reason)
        {
            LeaseProductViewModel currentProduct = GetCurrentLeaseProduct();
            LicenseLogger.LicenseLog.Debug(
                "[Lease UI] {Reason}: product={Product}, entitlement={Entitlement}, modelAvailable={ModelAvailable}, leaseAvailable={LeaseAvailable}, includedWithKey={IncludedWithKey}, downloadable={Downloadable}, selectedProductKey={SelectedProductKey}, leaseProduct={LeaseProduct}, availableSeats={AvailableSeats}, totalSeats={TotalSeats}, selectable={Selectable}, returnVisible={ReturnVisible}",
                reason,
                _model.Name,
                _entitlementId,
                _model.IsAvailable,
                _model.IsAvailableViaLease,
                _model.IncludedWithTheseKeys.Contains(_entitlementId, StringComparer.OrdinalIgnoreCase),
                _model.IsDownloadable,
                _model.SelectedProductKey,
                currentProduct?.ProductKey,
                currentProduct?.AvailableSeats,
                currentProduct?.TotalSeats,
                IsExplicitDeviceLockSelectable,
                IsReturnLicenceVisible);
        }

        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }

            // After this the shared model can drop this wrapper, and model changes no longer raise
            // notifications here.
            _model.PropertyChanged -= OnModelPropertyChanged;
            _disposed = true;
        }

        public LicenceInfoViewModel Model => _model;

        public string EntitlementId => _entitlementId;

        public string Name => _model.Name;

        public string DisplayName => _model.DisplayName;

        public IImage Image => _model.Image;

        public string IconPath => _model.IconPath;

        public string Version => _model.Version;

        public bool IsExtension => _model.IsExtension;

        public bool IsVisibleInList => _model.IsVisibleInList;

        public int DisplayIndex => _model.DisplayIndex;

        /// <summary>
        /// Checks in order. Leased and owned by this key gives Locked; leased but owned by another
        /// key gives LockedWithAnotherKey. Otherwise, free seats on this key's lease product give
        /// NotLocked, an unchecked model gives ProductNotCheckedYet, and anything else gives
        /// LockingNotPossible. A missing lease product counts as zero seats.
        /// </summary>
        public string LeaseLicenceDurationLabel => IsAvailableViaLease ? TranslationManager.Translate("Locked")
            : _model.IsAvailableViaLease ? TranslationManager.Translate("LockedWithAnotherKey")
            : (GetCurrentLeaseProduct()?.AvailableSeats ?? 0) > 0 ? TranslationManager.Translate("NotLocked")
            : !_model.HasBeenChecked ? TranslationManager.Translate("ProductNotCheckedYet")
            : TranslationManager.Translate("LockingNotPossible");

        public string LicenceDurationLabel => _model.LicenceDurationLabel;

        public string CombinedInfoAndErrorMessage => _model.CombinedInfoAndErrorMessage;

        public string ConcurrentUsageMessage => _model.ConcurrentUsageMessage;

        public bool DisplayConcurrentMessage => _model.DisplayConcurrentMessage;

        public bool IsAvailable => _model.IsAvailable;

        /// <summary>
        /// Narrows the model-wide lease state to this key, so among several wrappers over a leased
        /// product only the owning one reports it.
        /// </summary>
        public bool IsAvailableViaLease => _model.IsAvailableViaLease && IsOwnedByThisKey();

        public bool IsDownloadable => _model.IsDownloadable;

        public bool IsDownloadAllowed => _model.IsDownloadAllowed;

        /// <summary>
        /// True when the product is leased to this key or can still be locked to it.
        /// </summary>
        public bool IsAvailableForThisKey => IsAvailableViaLease || IsExplicitDeviceLockSelectable;

        /// <summary>
        /// False whenever the product is leased under any key. Otherwise it needs at least one free
        /// seat on this key's lease product, and a missing product counts as zero, so false.
        /// </summary>
        public bool IsExplicitDeviceLockSelectable
        {
            get
            {
                if (_model.IsAvailableViaLease)
                {
                    return false;
                }

                return (GetCurrentLeaseProduct()?.AvailableSeats ?? 0) > 0;
            }
        }

        /// <summary>
        /// Whether this key-scoped product row can be explicitly selected for a Device Lock download.
        /// </summary>
        public bool IsSelectableForDownload => IsExplicitDeviceLockSelectable;

        /// <summary>
        /// Whether this key-scoped product row can be explicitly selected for Device Lock activation.
        /// </summary>
        public bool IsSelectableForLeaseActivation => IsExplicitDeviceLockSelectable && !_model.ParentViewModel.ActivatingLeaseLicense;

        /// <summary>
        /// Raised from outside when the parent's ActivatingLeaseLicense changes, since this view
        /// listens only to the model.
        /// </summary>
        internal void RefreshLeaseSelectionState()
        {
            OnPropertyChanged(nameof(IsSelectableForLeaseActivation));
        }

        /// <summary>
        /// First lease product whose entitlement matches this key, ignoring case; null when none,
        /// which callers read as zero seats or empty text.
        /// </summary>
        private LeaseProductViewModel GetCurrentLeaseProduct() =>
            _model.AvailableLeaseProductViewModels.FirstOrDefault(
                lp => string.Equals(lp.EntitlementId, _entitlementId, StringComparison.OrdinalIgnoreCase));

        /// <summary>
        /// A selected entitlement on the model decides ownership alone; membership in
        /// IncludedWithTheseKeys counts only when nothing is selected. Example: with K1 selected,
        /// this key K2 gives false even if K2 is included.
        /// </summary>
        private bool IsOwnedByThisKey()
        {
            if (!string.IsNullOrEmpty(_model.SelectedEntitlementId))
            {
                return string.Equals(_model.SelectedEntitlementId, _entitlementId, StringComparison.OrdinalIgnoreCase);
            }

            return _model.IncludedWithTheseKeys.Contains(_entitlementId, StringComparer.OrdinalIgnoreCase);
        }

        public bool Disabled => _model.Disabled;

        public bool CanDisable => _model.CanDisable;

        public bool NotAvailableAndEnabled => _model.NotAvailableAndEnabled;

        /// <summary>
        /// Needs four things: an idle model, a lease owned by this key, a model that is not
        /// downloadable, and a parent that allows reset and return. The parent flag is not among
        /// the model changes re-raised by OnModelPropertyChanged.
        /// </summary>
        public bool IsReturnLicenceVisible => !_model.IsBusy
            && IsAvailableViaLease
            && !_model.IsDownloadable
            && _model.ParentViewModel.AllowResetAndReturn;

        public bool IsBusy => _model.IsBusy;

        public int ProgressLevel => _model.ProgressLevel;

        public bool ActivatingLeaseLicenseAndDownloadable => _model.ActivatingLeaseLicenseAndDownloadable;

        public bool DownloadNotAllowedAndInStandaloneLeaseMode => _model.DownloadNotAllowedAndInStandaloneLeaseMode;

        public bool IsAvailableAndNotDownloadableOrDownloading => _model.IsAvailableAndNotDownloadableOrDownloading;

        public bool NotAvailableDueToUsageLimitReached => _model.NotAvailableDueToUsageLimitReached;

        public ICommand ShowFeaturesCommand => _model.ShowFeaturesCommand;

        public ICommand ShowLeaseFeaturesCommand => _model.ShowLeaseFeaturesCommand;

        public ICommand ReturnLicenceCommand => _returnLicenceCommand;

        public ICommand DownloadLeaseCommand => _model.DownloadLeaseCommand;

        public ICommand DisableLicenseCommand => _model.DisableLicenseCommand;

        public ICommand EnableLicenseCommand => _model.EnableLicenseCommand;

        public int LongestDisplayNameWidth => _model.LongestDisplayNameWidth;

        public int LongestLicenceDurationLabelWidth => _model.LongestLicenceDurationLabelWidth;

        public int LongestCombinedInfoAndErrorMessageWidth => _model.LongestCombinedInfoAndErrorMessageWidth;

        public int LongestConcurrentUsageMessageWidth => _model.LongestConcurrentUsageMessageWidth;

        public bool AnyConcurrentMessagesDisplayed => _model.AnyConcurrentMessagesDisplayed;

        /// <summary>
        /// Tracks whether this specific product is selected for activation in the activate license UI.
        /// Provides UI radio button behavior for product selection while maintaining backend compatibility.
        /// </summary>
        public bool IsSelectedForActivation
        {
            get => _isSelectedForActivation;
            set
            {
                // Repeated sets of the same value skip the model write and the parent refreshes.
                if (_isSelectedForActivation != value)
                {
                    _isSelectedForActivation = value;
                    OnPropertyChanged(nameof(IsSelectedForActivation));

                    // Mirror KeyScopedLicenceView's selection into the underlying model's
                    // selected entitlement and product key.
                    if (value)
                    {
                        // Deselecting leaves the model's selection untouched. Selecting when no
                        // lease product exists for this key changes only the local flag, though
                        // the parent is still refreshed.
                        LeaseProductViewModel currentProduct = GetCurrentLeaseProduct();
                        if (currentProduct != null)
                        {
                            _model.SelectedEntitlementId = _entitlementId;
                            _model.SelectedProductKey = currentProduct.ProductKey;
                        }
                    }

                    // Keep the Activate button enabled state in sync whenever selection changes.
                    _model.ParentViewModel?.RefreshActivateButton();

                    // Also refresh the header Select-all checkbox state.
                    _model.ParentViewModel?.RefreshLeaseSelectAllState();
                }
            }
        }

        /// <summary>
        /// Per-product expiry taken from LeaseProductViewModel. Empty if there is no lease product for this key.
        /// </summary>
        public string ExpirationDateLabel
        {
            get
            {
                LeaseProductViewModel currentProduct = GetCurrentLeaseProduct();
                if (currentProduct != null)
                {
                    // DateTime.MinValue marks an expiry that does not apply.
                    if (currentProduct.Expiry == DateTime.MinValue)
                    {
                        return TranslationManager.Translate("NotApplicable");
                    }
                    // MaxValue, or any date more than 100 years past the current UTC time, counts
                    // as perpetual.
                    if (currentProduct.Expiry == DateTime.MaxValue || currentProduct.Expiry > DateTime.UtcNow.AddYears(100))
                    {
                        return TranslationManager.Translate("Perpetual");
                    }
                    // Invariant culture keeps the month abbreviation in English whatever the UI
                    // culture is.
                    return currentProduct.Expiry.ToString("dd-MMM-yyyy", CultureInfo.InvariantCulture);
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Gets the expiration date label for the device-locked mode; same as ExpirationDateLabel.
        /// </summary>
        public string DeviceLockedExpirationDateLabel => ExpirationDateLabel;

        public string SlaExpirationLabel => _model.SlaExpirationLabel;

        public string LeaseExpirationLabel => _model.LeaseExpirationLabel;

        public string SeatsAvailableLabel
        {
            get
            {
                LeaseProductViewModel currentProduct = GetCurrentLeaseProduct();
                // A seat total of zero or less gives empty text. Example: 3 free of 10 passes "3"
                // and "10" to the SeatsAvailableFormat translation.
                if (currentProduct != null && currentProduct.TotalSeats > 0)
                {
                    return TranslationManager.Translate("SeatsAvailableFormat", currentProduct.AvailableSeats.ToString(), currentProduct.TotalSeats.ToString());
                }

                return string.Empty;
            }
        }
    }
}
