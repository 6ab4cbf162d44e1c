/*
 * Turns dynamic entitlement product records into seat-lease entries on a licence view model and
 * decides whether any lease seats remain. The first helper adds one LeaseProductViewModel per
 * product Id not yet listed; the second reports when no seats are free and flags a reached usage
 * limit.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive;
using ReactiveUI;

namespace MELVENIX.One.Licensing.Thales.LicenseManager.ViewModels
{
    public partial class ProductSuiteViewModel : ViewModelBase
    {
        internal static void UpdateProductLicenseListWithEntitlementData(IEnumerable<dynamic> entitlementProducts, LicenceInfoViewModel productLicense, string entitlementId)
        {
            foreach (dynamic entitlementProduct in entitlementProducts)
            {
                // Matching Id to ProductKey skips products already listed, so repeated calls add
                // no duplicates.
                if (!productLicense.AvailableLeaseProductViewModels.Any(lp => lp.ProductKey == entitlementProduct.Id))
                {
                    // A null Expiration is treated as never expiring.
                    DateTime expiry = entitlementProduct.Expiration ?? DateTime.MaxValue;
                    LeaseProductViewModel leaseProductViewModel = new LeaseProductViewModel(productLicense)
                    {
                        ProductKey = entitlementProduct.Id,
                        Expiry = expiry,
                        EntitlementId = entitlementId,
                        Name = productLicense.DisplayName,
                        AvailableSeats = entitlementProduct.AvailableQuantity,
                        TotalSeats = entitlementProduct.TotalQuantity,
                    };
                    productLicense.AvailableLeaseProductViewModels.Add(leaseProductViewModel);
                }
            }
        }

        internal static bool AllLeaseLicensesTakenForProduct(IEnumerable<dynamic> entitlementProducts, LicenceInfoViewModel productLicense)
        {
            // For example, available 0 and 0 with totals 5 and 3 sets the flag and returns true;
            // an empty sequence returns true without the flag.
            if (entitlementProducts.All(entitlementProduct => entitlementProduct.AvailableQuantity == 0) || !entitlementProducts.Any())
            {
                if (entitlementProducts.Any(entitlementProduct => entitlementProduct.TotalQuantity > 0))
                {
                    productLicense.NotAvailableDueToUsageLimitReached = true;
                }
                return true;
            }
            return false;
        }
    }
}
