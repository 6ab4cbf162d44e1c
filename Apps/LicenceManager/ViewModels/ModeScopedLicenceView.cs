/*
 * Presents one LicenceInfoViewModel through the lens of a single licence mode, passing most
 * properties straight through and deriving availability, labels and seat messages from that mode's
 * result. The constructor subscribes to the model's PropertyChanged, and the handler re-raises
 * notifications for the properties this wrapper mirrors, including the dependent IsAvailable and
 * CanDisable whenever Disabled changes. Dispose detaches that handler and may be called more than
 * once. Commands either delegate to the model's own commands or call into the model with this
 * view's mode.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using Avalonia.Media;
using MELVENIX.One.Licensing.Thales.Enums;
using MELVENIX.One.Licensing.Thales.LicenseManager.Services;

namespace MELVENIX.One.Licensing.Thales.LicenseManager.ViewModels
{
    public sealed class ModeScopedLicenceView : ViewModelBase, IDisposable
    {
        private readonly LicenceInfoViewModel _model;
        private readonly LicenseMode _mode;
        private bool _disposed;

        public ModeScopedLicenceView(LicenceInfoViewModel model, LicenseMode mode)
        {
            _model = model;
            _mode = mode;
            _model.PropertyChanged += OnModelPropertyChanged;
        }

        /// <summary>
        /// Only IsBusy, ProgressLevel and Disabled are forwarded; other model properties raise
        /// nothing on this wrapper.
        /// </summary>
        private void OnModelPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(LicenceInfoViewModel.IsBusy):
                    OnPropertyChanged(nameof(IsBusy));
                    break;

                case nameof(LicenceInfoViewModel.ProgressLevel):
                    OnPropertyChanged(nameof(ProgressLevel));
                    break;

                case nameof(LicenceInfoViewModel.Disabled):
                    OnPropertyChanged(nameof(Disabled));
                    OnPropertyChanged(nameof(IsAvailable));
                    OnPropertyChanged(nameof(CanDisable));
                    break;
            }
        }

        /// <summary>
        /// The _disposed flag makes repeated calls harmless, so the handler is removed at most
        /// once.
        /// </summary>
        public void Dispose()
        {
            if (_disposed)
                return;

            _model.PropertyChanged -= OnModelPropertyChanged;
            _disposed = true;
        }

        public LicenceInfoViewModel Model => _model;

        public LicenseMode Mode => _mode;

        /// <summary>
        /// Cloud reads CloudResult; every other mode, Lease included, reads NetworkResult.
        /// </summary>
        private ModeLicenceResult Result =>
            _mode == LicenseMode.Cloud ? _model.CloudResult : _model.NetworkResult;

        public string Name => _model.Name;

        public string DisplayName => _model.DisplayName;

        public IImage? Image => _model.Image;

        public string? IconPath => _model.IconPath;

        public string Version => _model.Version;

        public bool IsExtension => _model.IsExtension;

        public bool IsVisibleInList => _model.IsVisibleInList;

        public int DisplayIndex => _model.DisplayIndex;

        public bool Disabled => _model.Disabled;

        public bool IsBusy => _model.IsBusy;

        public int ProgressLevel => _model.ProgressLevel;

        /// <summary>
        /// A disabled model is never reported as available, whatever the result says, so every
        /// label below treats it as unavailable.
        /// </summary>
        public bool IsAvailable => Result.IsAvailable && !_model.Disabled;

        public bool DisplayConcurrentMessage => true;

        /// <summary>
        /// Besides availability and the model allowing it, only Cloud and Network views may
        /// disable, so a Lease view always returns false.
        /// </summary>
        public bool CanDisable =>
            IsAvailable &&
            !_model.Disabled &&
            _model.CanBeDisabled &&
            (_mode == LicenseMode.Cloud || _mode == LicenseMode.Network);

        /// <summary>
        /// Checks run in priority order: available gives Activated; a version-too-low error gives
        /// its own message; any other checked result gives ActivationNotPossible; no result yet
        /// gives ProductNotCheckedYet.
        /// </summary>
        public string LicenceDurationLabel
        {
            get
            {
                if (IsAvailable)
                    return TranslationManager.Translate("Activated");
                if (Result.ErrorStatusCode == LicensingErrorCode.LicenseVersionNotHighEnough)
                    return TranslationManager.Translate("LicenceDoesNotSupportThisVersion");
                return Result.HasResult
                    ? TranslationManager.Translate("ActivationNotPossible")
                    : TranslationManager.Translate("ProductNotCheckedYet");
            }
        }

        public string ExpirationDateLabel
        {
            get
            {
                if (!IsAvailable)
                    return string.Empty;

                // DateTime.MinValue marks an expiration that does not apply; anything beyond 100
                // years from the current UTC time is shown as perpetual.
                var exp = Result.FullExpiration;
                if (exp == DateTime.MinValue)
                    return TranslationManager.Translate("NotApplicable");
                if (exp > DateTime.UtcNow.AddYears(100))
                    return TranslationManager.Translate("Perpetual");

                // Invariant culture keeps the month abbreviation in English whatever the UI
                // language.
                return exp.ToString("dd-MMM-yyyy", System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        public string SlaExpirationLabel
        {
            get
            {
                if (!IsAvailable)
                    return string.Empty;

                // Follows the same rules as ExpirationDateLabel, applied to the SLA date.
                var sla = Result.SlaExpiration;
                if (sla == DateTime.MinValue)
                    return TranslationManager.Translate("NotApplicable");
                if (sla > DateTime.UtcNow.AddYears(100))
                    return TranslationManager.Translate("Perpetual");

                return sla.ToString("dd-MMM-yyyy", System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        public string ConcurrentUsageMessage
        {
            get
            {
                if (!Result.HasResult)
                    return string.Empty;

                // Zero total seats or an already past full expiration both count as no licences;
                // any mode other than Cloud gets the network wording.
                if (Result.TotalConcurrentLicenses == 0 || Result.FullExpiration < DateTime.UtcNow)
                {
                    return _mode == LicenseMode.Cloud
                        ? TranslationManager.Translate("NoCloudLicensesAvailable")
                        : TranslationManager.Translate("NoNetworkLicensesAvailable");
                }

                // The available count comes first, then the total, so 3 free of 10 passes "3" and
                // "10" to the format.
                return TranslationManager.Translate("SeatsAvailableFormat",
                    Result.ConcurrentLicensesAvailable.ToString(),
                    Result.TotalConcurrentLicenses.ToString());
            }
        }

        /// <summary>
        /// Forwards this view's mode so the features dialog checks only that mode.
        /// </summary>
        public ICommand ShowFeaturesCommand => ReactiveUI.ReactiveCommand.CreateFromTask(
            () => _model.ShowFeaturesAsync(_mode));

        public ICommand DisableLicenseCommand => _model.DisableLicenseCommand;

        public ICommand EnableLicenseCommand => _model.EnableLicenseCommand;
    }
}
