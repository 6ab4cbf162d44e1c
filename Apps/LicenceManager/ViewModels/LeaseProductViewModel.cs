/*
 * Describes one leasable product under one entitlement key, with its seat counts and expiry. It
 * acts as a radio-style row inside its owning LicenceInfoViewModel, where selecting it drives the
 * model's selected entitlement and product key.
 */
using MELVENIX.One.Licensing.Thales.LicenseManager.Services;
using System;
using System.Linq;

namespace MELVENIX.One.Licensing.Thales.LicenseManager.ViewModels
{
    public class LeaseProductViewModel : ViewModelBase
    {
        public LicenceInfoViewModel LicenceInfo { get; private set; }

        public Guid ProductKey { get; set; }

        public DateTime Expiry { get; set; }

        public string EntitlementId { get; set; } = "";
        public string Name { get; set; } = "";
        public int AvailableSeats { get; set; }
        public int TotalSeats { get; set; }

        /// <summary>
        /// MinValue and MaxValue both show as perpetual; other dates are formatted with the current
        /// culture.
        /// </summary>
        public string ExpiryDurationLabel =>
            Expiry == DateTime.MaxValue || Expiry == DateTime.MinValue
                ? TranslationManager.Translate("Perpetual")
                : Expiry.ToString("dd-MMM-yyyy");

        public LeaseProductViewModel(LicenceInfoViewModel licenceInfo)
        {
            LicenceInfo = licenceInfo;
        }

        private bool isSelected = false;

        /// <summary>
        /// Indicates if this product is selected for download.
        /// Setting it sets the backend SelectedEntitlementId and SelectedProductKey in LicenceInfo.
        /// </summary>
        public bool IsSelected
        {
            get => isSelected;
            // Every set, whether true or false, writes this product's entitlement and key into the
            // owning model and clears all other products there. It then recomputes the model's
            // IsSelectedForActivation from the flags that remain.
            set
            {
                isSelected = value;

                // Update the parent LicenceInfoViewModel's selection state.
                LicenceInfo.SelectedEntitlementId = EntitlementId;
                LicenceInfo.SelectedProductKey = ProductKey;

                // Reset the product list selection in LicenceInfo.
                foreach (var prod in LicenceInfo.AvailableLeaseProductViewModels.Where(lp => lp != this))
                {
                    // SetUnselected changes only the flag and its notification, so clearing the
                    // other products does not re-enter this setter or overwrite the model
                    // selection.
                    prod.SetUnselected();
                }

                // Update `IsSelectedForActivation` in LicenceInfo.
                LicenceInfo.IsSelectedForActivation = LicenceInfo.AvailableLeaseProductViewModels.Any(lp => lp.IsSelected);

                OnPropertyChanged(nameof(IsSelected));
            }
        }

        public void SetUnselected()
        {
            isSelected = false;
            OnPropertyChanged(nameof(IsSelected));
        }
    }
}
