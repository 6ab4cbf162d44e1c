using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel;
using MELVENIX.One.Licensing.Thales.Enums;

namespace MELVENIX.One.Licensing.Thales.LicenseManager.ViewModels
{
    public partial class ProductSuiteViewModel : ViewModelBase
    {
        private async Task UpdateProductLicencesFromEntitlement(string entitlementId, List<object> activeProductKeys)
        {
            // Shared by every product handled in this call, so a feature name is checked with the
            // service at most once per entitlement pass.
            var checkedFeatures = new ConcurrentDictionary<string, (LicenseCheckResult result, FeatureInfo featureInfo)>();

            // Only consider products in the active entitlement keys list
            IEnumerable<(LicenceInfoViewModel productLicense, IEnumerable<dynamic> entitlementProducts)> relevantProducts =
                Licences
                    .Select(p =>
                        (productLicense: p,
                         entitlementProducts: activeProductKeys.Where(ep => ((dynamic)ep).ProductName.ToLower().Equals(p.Name.ToLower()))))
                    .Where(x => x.entitlementProducts.Any());

            // relevantProducts and each entitlementProducts are lazy and are re-evaluated against
            // activeProductKeys when enumerated. Product names are matched case-insensitively, and
            // products with no matching key are skipped.
            foreach ((LicenceInfoViewModel productLicense, IEnumerable<dynamic> entitlementProducts) in relevantProducts)
            {
                // Recorded before the ownership checks, so IncludedWithTheseKeys lists every key
                // that provides the product, including keys that do not own it.
                TrackKeyAssociation(productLicense, entitlementId);
                // Awaited one product at a time, so a feature stored in the shared cache by one
                // product is reused by the next instead of being checked again.
                await ProcessEntitlementForProduct(productLicense, entitlementId, entitlementProducts, checkedFeatures);
            }
        }

        private async Task ProcessEntitlementForProduct(
            LicenceInfoViewModel productLicense,
            string entitlementId,
            IEnumerable<dynamic> entitlementProducts,
            ConcurrentDictionary<string, (LicenseCheckResult result, FeatureInfo featureInfo)> checkedFeatures)
        {
            if (productLicense.IsAvailable)
            {
                if (!string.IsNullOrEmpty(productLicense.SelectedEntitlementId))
                {
                    // Known owner — populate lease product list for this entitlement
                    UpdateProductLicenseListWithEntitlementData(entitlementProducts, productLicense, entitlementId);
                }
                else
                {
                    ResolveUnattributedActivatedProduct(productLicense, entitlementId, entitlementProducts);
                }
            }
            else
            {
                // Provisional; ApplyLeaseAvailabilityToProduct clears it if the lease check
                // succeeds.
                productLicense.IsDownloadable = true;
            }

            // Always populate the lease product list for every entitlement key that provides this product
            UpdateProductLicenseListWithEntitlementData(entitlementProducts, productLicense, entitlementId);

            // Always poll the Thales server for this product, regardless of fallback mode.
            // Lease mode is a superset of local mode — a product might have both local and lease seats available.
            LicenseLogger.LicenseLog.Debug("[*** Lease ***] Checking '{ProductName}' independently of fallback mode; IsAvailable={IsAvailable}", productLicense.Name, productLicense.IsAvailable);
            // Runs for unavailable products too; a successful lease check can set IsAvailable and
            // clear the IsDownloadable flag set above.
            await CheckLeaseAvailabilityForProduct(productLicense, entitlementId, checkedFeatures);
        }

        /// <summary>
        /// Product is available but has no entitlement attributed yet.
        /// Attempt attribution: first via the licence configuration, then via direct ProductKey match.
        /// </summary>
        private void ResolveUnattributedActivatedProduct(
            LicenceInfoViewModel productLicense,
            string entitlementId,
            IEnumerable<dynamic> entitlementProducts)
        {
            // Product names are matched case-sensitively here, while entitlement ids are compared
            // case-insensitively.
            string? associatedEntitlement = LicenseService.LicenseConfiguration?.Products?
                .FirstOrDefault(p => p.Name == productLicense.Name)?.AssociatedEntitlementId;

            // Always populate the lease product list before attribution so that any
            // post-attribution fallbacks (e.g. lease-score) can find the stored key.
            UpdateProductLicenseListWithEntitlementData(entitlementProducts, productLicense, entitlementId);

            // Path 1: the licence configuration already tracks which entitlement owns this product
            if (!string.IsNullOrEmpty(associatedEntitlement) &&
                string.Equals(associatedEntitlement, entitlementId, StringComparison.OrdinalIgnoreCase))
            {
                // Path 1 does not write to the configuration, since it already holds this
                // association.
                productLicense.SelectedEntitlementId = entitlementId;
                productLicense.IsDownloadable = false;
                return;
            }

            // Path 2: Direct ProductKey match for unowned products
            bool hasMatchingProductKey = string.IsNullOrEmpty(associatedEntitlement) &&
                productLicense.SelectedProductKey != Guid.Empty &&
                entitlementProducts.Any(p => (Guid)p.Id == productLicense.SelectedProductKey);

            // Path 2 needs the product to have no association at all; a product associated with
            // some other entitlement is attributed by neither path.
            if (hasMatchingProductKey)
            {
                productLicense.SelectedEntitlementId = entitlementId;
                productLicense.IsDownloadable = false;
                // Persisting the association means later passes take Path 1 for this product.
                LicenseService.LicenseConfiguration?.StoreAssociatedEntitlementId(productLicense.Name, entitlementId);
            }
        }

        /// <summary>
        /// Polls the licence service for lease availability for a single product.
        /// Iterates the product's features when CheckAllFeaturesForProductAvailability is enabled.
        /// </summary>
        private async Task CheckLeaseAvailabilityForProduct(
            LicenceInfoViewModel productLicense,
            string entitlementId,
            ConcurrentDictionary<string, (LicenseCheckResult result, FeatureInfo featureInfo)> checkedFeatures)
        {
            (LicenseCheckResult result, FeatureInfo featureInfo) =
                await CheckLeaseFeatureAvailabilityAsync(productLicense, checkedFeatures);

            // Any result other than FeatureAvailable leaves the product's flags and ownership
            // unchanged.
            if (result != LicenseCheckResult.Available)
                return;

            ApplyLeaseAvailabilityToProduct(productLicense, entitlementId, featureInfo);
        }

        /// <summary>
        /// Determines how many feature checks to run based on the configuration flag:
        /// <list type="bullet">
        ///   <item><c>true</c> — checks every feature in <see cref="LicenceInfoViewModel.FeatureNames"/> and stops
        ///   at the first that is not available.</item>
        ///   <item><c>false</c> (default) — checks only the first feature and caches the result.</item>
        /// </list>
        /// </summary>
        /// <param name="productLicense">The product license view model to check.</param>
        /// <param name="checkedFeatures">Cache of already-checked features.</param>
        /// <returns>A tuple of <see cref="LicenseCheckResult"/> and <see cref="FeatureInfo"/>.</returns>
        private async Task<(LicenseCheckResult result, FeatureInfo featureInfo)> CheckLeaseFeatureAvailabilityAsync(
            LicenceInfoViewModel productLicense,
            ConcurrentDictionary<string, (LicenseCheckResult result, FeatureInfo featureInfo)> checkedFeatures)
        {
            if (!(LicenseService?.LicenseConfiguration?.CheckAllFeaturesForProductAvailability ?? false))
            {
                // FeatureNames must hold at least one name; First() throws on an empty list. A
                // missing configuration also takes this single-feature path.
                return await CheckSingleLeaseFeatureAsync(productLicense.FeatureNames.First(), checkedFeatures);
            }

            return await CheckAllLeaseFeatures(productLicense, checkedFeatures);
        }

        /// <summary>
        /// Checks a single feature for lease availability, using the cache where possible.
        /// </summary>
        /// <param name="featureName">The SLM feature name to check.</param>
        /// <param name="checkedFeatures">Cache of already-checked features.</param>
        /// <returns>A tuple of <see cref="LicenseCheckResult"/> and <see cref="FeatureInfo"/>.</returns>
        private async Task<(LicenseCheckResult result, FeatureInfo featureInfo)> CheckSingleLeaseFeatureAsync(
            string featureName,
            ConcurrentDictionary<string, (LicenseCheckResult result, FeatureInfo featureInfo)> checkedFeatures)
        {
            // The key is the feature name alone, so products that share a feature name get the
            // same result and FeatureInfo within one pass.
            if (checkedFeatures.TryGetValue(featureName, out var cached))
            {
                return cached;
            }

            // The service call is synchronous, so it is moved to the thread pool to keep the UI
            // thread free.
            var result = await Task.Run(() => LicenseService.CheckForLicenseAvailabilityForLeaseMode(featureName, Version));
            // TryAdd keeps the first stored result if the same name was already added.
            checkedFeatures.TryAdd(featureName, result);
            return result;
        }

        /// <summary>
        /// Checks every feature in <see cref="LicenceInfoViewModel.FeatureNames"/> and stops early
        /// at the first that does not report availability.
        /// </summary>
        /// <param name="productLicense">The product license view model to check.</param>
        /// <param name="checkedFeatures">Cache of already-checked features.</param>
        /// <returns>A tuple of <see cref="LicenseCheckResult"/> and <see cref="FeatureInfo"/>.</returns>
        private async Task<(LicenseCheckResult result, FeatureInfo featureInfo)> CheckAllLeaseFeatures(
            LicenceInfoViewModel productLicense,
            ConcurrentDictionary<string, (LicenseCheckResult result, FeatureInfo featureInfo)> checkedFeatures)
        {
            var result = LicenseCheckResult.NotAvailable;
            FeatureInfo? featureInfo = null;

            foreach (var featureName in productLicense.FeatureNames)
            {
                (result, featureInfo) = await CheckSingleLeaseFeatureAsync(featureName, checkedFeatures);

                if (result != LicenseCheckResult.Available)
                {
                    LogUnavailableLeaseFeature(featureName, productLicense.Name, result);
                    break;
                }
            }

            // featureInfo is null only when FeatureNames is empty; the result is then
            // FeatureUnavailable, so the caller returns before using it. When every feature is
            // available, the last feature's info is returned.
            return (result, featureInfo!);
        }

        /// <summary>
        /// Logs diagnostics when a feature in the fallback loop does not report availability.
        /// </summary>
        /// <param name="featureName">The feature that was checked.</param>
        /// <param name="productName">The product to which the feature belongs.</param>
        /// <param name="result">The check result that disqualified the feature.</param>
        private static void LogUnavailableLeaseFeature(string featureName, string productName, LicenseCheckResult result)
        {
            LicenseLogger.LicenseLog.Debug($"Lease check: feature '{featureName}' for product '{productName}' is not available (result: {result})");
        }

        /// <summary>
        /// Applies lease availability results to the product, resolving product ownership
        /// and computing the product key.
        /// </summary>
        private void ApplyLeaseAvailabilityToProduct(
            LicenceInfoViewModel productLicense,
            string entitlementId,
            FeatureInfo featureInfo)
        {
            string? associatedEntitlement = GetAssociatedEntitlementForProduct(productLicense.Name);

            // Another entitlement owns this product, so its lease state is left as that key set
            // it.
            if (IsOwnedByDifferentKey(associatedEntitlement, entitlementId))
            {
                return;
            }

            SetLeaseAvailabilityProperties(productLicense, featureInfo);

            if (!string.IsNullOrEmpty(associatedEntitlement))
            {
                // Here the association is non-empty and matches entitlementId case-insensitively,
                // so this keeps the product on its configured owner.
                productLicense.SelectedEntitlementId = entitlementId;
            }
            else if (!string.IsNullOrEmpty(featureInfo.EntitlementId))
            {
                // No association yet — attribute to the entitlement reported by the lease check.
                productLicense.SelectedEntitlementId = featureInfo.EntitlementId;
                // The entitlement reported by the lease check becomes the stored owner, so later
                // passes treat it as already associated.
                LicenseService.LicenseConfiguration?.StoreAssociatedEntitlementId(productLicense.Name, featureInfo.EntitlementId);
            }

            // Choose the owning key's own lease product when it is unambiguous.
            string? owningEntitlementId = productLicense.SelectedEntitlementId;
            PopulateUnambiguousProductKey(productLicense, owningEntitlementId);

            // Only a non-empty key that belongs to the owning entitlement is persisted.
            if (productLicense.SelectedProductKey != Guid.Empty &&
                productLicense.AvailableLeaseProductViewModels.Any(product =>
                    string.Equals(product.EntitlementId, owningEntitlementId, StringComparison.OrdinalIgnoreCase) &&
                    product.ProductKey == productLicense.SelectedProductKey))
            {
                LicenseService.LicenseConfiguration?.StoreAssociatedProductKey(productLicense.Name, productLicense.SelectedProductKey.ToString());
            }
        }

        /// <summary>
        /// Keeps the current SelectedProductKey if the owning entitlement offers it; otherwise
        /// picks that entitlement's only lease product, or clears to Guid.Empty when it has none or
        /// several. For example, if the owning key offers products A and B and C is selected, the
        /// result is Guid.Empty; if it offers only A, the result is A.
        /// </summary>
        internal static void PopulateUnambiguousProductKey(LicenceInfoViewModel productLicense, string? owningEntitlementId)
        {
            if (string.IsNullOrEmpty(owningEntitlementId))
            {
                return;
            }

            IEnumerable<LeaseProductViewModel> ownedLeaseProducts = productLicense.AvailableLeaseProductViewModels
                .Where(product => string.Equals(product.EntitlementId, owningEntitlementId, StringComparison.OrdinalIgnoreCase));
            if (ownedLeaseProducts.Any(product => product.ProductKey == productLicense.SelectedProductKey))
            {
                return;
            }

            // Two elements are enough to tell "exactly one" from "several" without enumerating the
            // whole list.
            LeaseProductViewModel[] ownedLeaseProductArray = ownedLeaseProducts.Take(2).ToArray();
            productLicense.SelectedProductKey =
                ownedLeaseProductArray.Length == 1 ? ownedLeaseProductArray[0].ProductKey : Guid.Empty;
        }

        /// <summary>
        /// Looks up the entitlement that currently owns a given product name.
        /// </summary>
        private string? GetAssociatedEntitlementForProduct(string productName)
        {
            return LicenseService.LicenseConfiguration?.Products?
                .FirstOrDefault(p => p.Name == productName)?.AssociatedEntitlementId;
        }

        /// <summary>
        /// Returns true when a different entitlement already owns this product.
        /// </summary>
        private static bool IsOwnedByDifferentKey(string? associatedEntitlement, string entitlementId)
        {
            // A null or empty association means no owner, so any entitlement may claim the
            // product.
            return !string.IsNullOrEmpty(associatedEntitlement) &&
                !string.Equals(associatedEntitlement, entitlementId, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Sets lease availability flags and expiration dates on the product.
        /// </summary>
        private static void SetLeaseAvailabilityProperties(
            LicenceInfoViewModel productLicense,
            FeatureInfo featureInfo)
        {
            productLicense.IsAvailable = true;
            productLicense.IsAvailableViaLeaseResult = true;
            productLicense.LicenseType = LicenseMode.Lease;
            productLicense.IsDownloadable = false;
            productLicense.LeaseExpiration = featureInfo.LeaseExpirationDate;
            productLicense.FullExpiration = featureInfo.FullExpirationDate;
            productLicense.SlaExpiration = featureInfo.SlaExpirationDate;
        }

        /// <summary>
        /// Tracks key association for a product from an entitlement.
        /// Adds the entitlement to the product's IncludedWithTheseKeys list
        /// if not already present.
        /// </summary>
        private void TrackKeyAssociation(LicenceInfoViewModel productLicense, string entitlementId)
        {
            // Duplicates differing only in case are ignored; the first spelling stays.
            if (!productLicense.IncludedWithTheseKeys.Contains(entitlementId, StringComparer.OrdinalIgnoreCase))
            {
                productLicense.IncludedWithTheseKeys.Add(entitlementId);
            }

            // Also update the config object
            var product = LicenseService.LicenseConfiguration?.Products.FirstOrDefault(p => p.Name == productLicense.Name);
            // Keeps the configuration's key list in step with the view model's list.
            if (product != null && !product.IncludedWithTheseKeys.Contains(entitlementId, StringComparer.OrdinalIgnoreCase))
            {
                product.IncludedWithTheseKeys.Add(entitlementId);
            }
        }

        /// <summary>
        /// Automatically selects the best available lease product key for products
        /// that are not currently available and have available lease keys.
        /// "Best" is determined by the lease product with the latest expiry.
        /// </summary>
        private void AutoSelectBestProductKeys()
        {
            foreach (LicenceInfoViewModel p in Licences)
            {
                // Count > 0 guarantees First() below has an element. Only products that are not
                // yet available get an automatic choice.
                if (!p.IsAvailable && p.AvailableLeaseProductViewModels.Count > 0)
                {
                    // OrderByDescending is stable, so among entries with equal Expiry the first in
                    // list order wins.
                    var bestLeaseProduct = p.AvailableLeaseProductViewModels
                        .OrderByDescending(lp => lp.Expiry)
                        .First();

                    p.SelectedEntitlementId = bestLeaseProduct.EntitlementId;
                    // This choice is not written to the licence configuration, unlike the
                    // attribution paths.
                    p.SelectedProductKey = bestLeaseProduct.ProductKey;
                }
            }
        }

        /// <summary>
        /// Attributes lease-available products without an entitlement ID to the
        /// entitlement where this product has consumed seats.
        /// </summary>
        private void AttributeUnattributedLeaseProducts()
        {
            foreach (LicenceInfoViewModel p in Licences)
            {
                if (p.IsAvailable && string.IsNullOrEmpty(p.SelectedEntitlementId))
                {
                    if (p.AvailableLeaseProductViewModels.Count == 0)
                    {
                        LicenseLogger.LicenseLog.Debug("[Lease Attribution] '{ProductName}' is available but has no lease product entries - cannot attribute", p.Name);
                    }
                    else
                    {
                        TryAttributeProductToConsumedEntitlement(p);
                    }
                }
            }
        }

        private void TryAttributeProductToConsumedEntitlement(LicenceInfoViewModel productLicense)
        {
            // A consumed entry has seats and at least one in use, e.g. A=3/T=5. The first such
            // entry in list order wins, even when several entitlements show consumption.
            var consumedProduct = productLicense.AvailableLeaseProductViewModels
                .FirstOrDefault(lp => lp.TotalSeats > 0 && lp.AvailableSeats < lp.TotalSeats);

            if (consumedProduct != null)
            {
                LicenseLogger.LicenseLog.Debug("[Lease Attribution] '{ProductName}' attributed to entitlement '{EntitlementId}' (AvailableSeats={Available}, TotalSeats={Total})",
                    productLicense.Name,
                    consumedProduct.EntitlementId,
                    consumedProduct.AvailableSeats,
                    consumedProduct.TotalSeats);
                productLicense.SelectedEntitlementId = consumedProduct.EntitlementId;
                productLicense.SelectedProductKey = consumedProduct.ProductKey;
                LicenseService.LicenseConfiguration?.StoreAssociatedEntitlementId(productLicense.Name, consumedProduct.EntitlementId);
                // Storing both values lets later passes attribute the product through the
                // configuration.
                LicenseService.LicenseConfiguration?.StoreAssociatedProductKey(productLicense.Name, consumedProduct.ProductKey.ToString());
            }
            else
            {
                LicenseLogger.LicenseLog.Debug("[Lease Attribution] '{ProductName}' has {Count} lease entries but none show consumed seats: {Details}",
                    productLicense.Name,
                    productLicense.AvailableLeaseProductViewModels.Count,
                    string.Join(", ", productLicense.AvailableLeaseProductViewModels.Select(lp => $"{lp.EntitlementId.Substring(0, 8)}:A={lp.AvailableSeats}/T={lp.TotalSeats}")));
            }
        }

        /// <summary>
        /// Removes a single entitlement from the licence configuration and the in-memory list.
        /// </summary>
        private void RemoveEntitlement(string entitlementId)
        {
            LicenseService.LicenseConfiguration?.RemoveEntitlementId(entitlementId);
            // The matches are copied first so removal does not change _entitlementIds while the
            // filter is still enumerating it; every case-insensitive match is removed.
            foreach (string id in _entitlementIds.Where(id =>
                string.Equals(id, entitlementId, StringComparison.OrdinalIgnoreCase)).ToArray())
                _entitlementIds.Remove(id);
        }
    }
}
