/*
 * Backs a dialog that lists a product's features and shows whether each one is licensed.
 * LoadFeaturesAsync sets the heading texts, fills Features with placeholder items marked as
 * checking, and then, when a licence service is given, checks each feature in turn and writes the
 * outcome back into its item. IsLoading is raised for the duration of a load that has features. If
 * no service is passed, the items keep their checking state and only IsLoading is reset.
 * CloseCommand is created with an empty action.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using MELVENIX.One.Licensing.Thales.LicenseManager.Services;
using ReactiveUI;
using MELVENIX.One.Licensing.Thales.Enums;

namespace MELVENIX.One.Licensing.Thales.LicenseManager.ViewModels
{
    public class ProductFeaturesDialogViewModel : ViewModelBase
    {
        private bool _isLoading;
        private string _productName = string.Empty;
        private string _featureAvailabilityText = string.Empty;

        public ObservableCollection<FeatureViewModel> Features { get; } = new();

        public ProductFeaturesDialogViewModel()
        {
            CloseCommand = ReactiveCommand.Create(() => { });
        }

        public string FeatureAvailabilityText
        {
            get => _featureAvailabilityText;
            private set
            {
                _featureAvailabilityText = value;
                OnPropertyChanged(nameof(FeatureAvailabilityText));
            }
        }

        public string ProductName
        {
            get => _productName;
            set
            {
                _productName = value;
                OnPropertyChanged(nameof(ProductName));
            }
        }

        public bool IsLoading
        {
            get => _isLoading;
            set
            {
                _isLoading = value;
                OnPropertyChanged(nameof(IsLoading));
            }
        }

        public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> CloseCommand { get; }

        public async Task LoadFeaturesAsync(LicenceInfoViewModel licenceInfo,
            ILicenseService? licenseService, string version, LicenseMode? modeFilter = null)
        {
            // With no feature names the method returns before touching anything, so previous
            // contents stay and IsLoading is never set.
            if (licenceInfo.FeatureNames == null || licenceInfo.FeatureNames.Length == 0)
                return;

            ProductName = licenceInfo.DisplayName;
            // A null filter, or a mode without its own text, falls to the generic heading.
            FeatureAvailabilityText = modeFilter switch
            {
                LicenseMode.Network => TranslationManager.Translate("FeatureAvailabilityNetwork"),
                LicenseMode.Cloud => TranslationManager.Translate("FeatureAvailabilityCloud"),
                LicenseMode.Lease => TranslationManager.Translate("FeatureAvailabilityDeviceLocked"),
                _ => TranslationManager.Translate("FeatureAvailability")
            };
            IsLoading = true;
            // Clearing first stops repeated loads from appending duplicates.
            Features.Clear();

            foreach (var featureName in licenceInfo.FeatureNames)
            {
                var featureVm = new FeatureViewModel
                {
                    Name = featureName,
                    IsChecking = true
                };
                Features.Add(featureVm);
            }

            if (licenseService != null)
            {
                // Features are awaited one after another, so results fill in sequentially;
                // Task.Run moves each check off the calling thread.
                foreach (var featureVm in Features)
                {
                    try
                    {
                        var (checkResult, featureInfo) = await Task.Run(() =>
                        {
                            // A filter picks the mode-specific check; without one, or for an
                            // unlisted mode, the general check is used.
                            if (modeFilter.HasValue)
                            {
                                return modeFilter.Value switch
                                {
                                    LicenseMode.Cloud => licenseService.CheckForLicenseAvailabilityForCloudMode(featureVm.Name, version),
                                    LicenseMode.Lease => licenseService.CheckForLicenseAvailabilityForLeaseMode(featureVm.Name, version),
                                    LicenseMode.Network => licenseService.CheckForLicenseAvailabilityForNetworkMode(featureVm.Name, version),
                                    _ => licenseService.CheckForLicenseAvailability(featureVm.Name, version)
                                };
                            }

                            return licenseService.CheckForLicenseAvailability(featureVm.Name, version);
                        });

                        LicenseLogger.LicenseLog.Debug(
                            "[Lease UI] Feature dialog check: product={Product}, feature={Feature}, requestedMode={Mode}, result={Result}, reportedMode={ReportedMode}, entitlement={EntitlementId}, errorCode={ErrorCode}, thalesErrorCode={ThalesErrorCode}",
                            licenceInfo.Name,
                            featureVm.Name,
                            modeFilter,
                            checkResult,
                            featureInfo?.LicenseType,
                            featureInfo?.EntitlementId,
                            featureInfo?.ErrorStatusCode,
                            featureInfo?.ThalesErrorCode);

                        // Only LicenseCheckResult.Available counts as available; the status
                        // message is empty when no info or message comes back.
                        featureVm.IsAvailable = checkResult == LicenseCheckResult.Available;
                        featureVm.StatusMessage = featureInfo?.ErrorStatusMessage ?? string.Empty;

                        // The mode name is taken from the license type that was reported, not from
                        // the requested filter, and is set only for available features.
                        if (checkResult == LicenseCheckResult.Available && featureInfo != null)
                        {
                            featureVm.LicenseModeName = featureInfo.LicenseType.GetDisplayName();
                        }
                    }
                    catch
                    {
                        // Any exception from the check or the logging marks the feature
                        // unavailable with a fixed message instead of stopping the remaining
                        // checks.
                        featureVm.IsAvailable = false;
                        featureVm.StatusMessage = "Error checking availability";
                    }
                    finally
                    {
                        // Runs on success and failure alike, so no item stays in the checking
                        // state after its check ends.
                        featureVm.IsChecking = false;
                    }
                }
            }

            // Reached once every feature has been checked, or at once when no service was given.
            IsLoading = false;
        }
    }
}
