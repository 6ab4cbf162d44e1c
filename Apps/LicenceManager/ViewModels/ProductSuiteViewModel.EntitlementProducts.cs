/*
 * Builds licence entries from the active product keys of an entitlement.
 * GetActiveProductKeysFromEntitlement projects each active key into an anonymous object, handled
 * as dynamic, and logs the products and their features. UpdateLicencesWithProductsFromEntitlement
 * takes that list and passes each product through AddNewProductToListIfNotAlreadyThere, which
 * shares a set of lower-cased names with it. Each accepted product is added to both the licence
 * configuration and the licences list. Feature names are then corrected, the configuration saved
 * and every dependent view property re-notified.
 */
using System.Collections.Concurrent;
#pragma warning disable CA1848
#pragma warning disable CA1873

using System.Linq;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Threading;
using MELVENIX.One.Licensing.Thales.LicenseManager.ViewModels;
using Serilog;
using ReactiveUI;
using Avalonia.ReactiveUI;
using MELVENIX.One.Licensing.Thales.DTO;

namespace MELVENIX.One.Licensing.Thales.LicenseManager.ViewModels
{
    public partial class ProductSuiteViewModel : ViewModelBase
    {
        // ── Entitlement-based product activation ──────────────────────────────

        /// <summary>
        /// Creates product objects from active product keys in the entitlement.
        /// Returns a flat list of active products.
        /// </summary>
        internal static List<dynamic> GetActiveProductKeysFromEntitlement(
            MELVENIX.One.Licensing.Thales.DTO.Entitlement entitlement)
        {
            // Null comes back when the entitlement or its key chain is null, or when the
            // projection throws.
            var activeProducts = CreateProductsFromEntitlement(entitlement);

            // On null nothing is logged and the null is passed on to the caller.
            if (activeProducts is not null)
            {
                // ProductName is cast to string so string.Join gets text, e.g. "A, B" for two
                // products.
                var summary = string.Join(", ", activeProducts.Select(p => (string)p.ProductName));
                LicenseLogger.LicenseLog.Debug(
                    $"[*** Lease ***] {activeProducts?.Count ?? 0} active product(s) for customer '{entitlement?.Customer?.Name}': {summary}");

                foreach (var product in activeProducts)
                {
                    // An empty feature array is treated like a missing one, so both log "No
                    // features".
                    var features = product.Features is not null && product.Features.Length > 0
                        ? product.Features
                        : null;

                    // Each feature is read dynamically for its Name; a null name is shown as
                    // "N/A".
                    var featureNames = features is not null
                        ? string.Join(", ", ((object[])features).Select(f => (string)((dynamic)f).Name ?? "N/A"))
                        : "No features";

                    LicenseLogger.LicenseLog.Debug(
                        $"[*** Lease ***] '{product.ProductName}'\n\t{featureNames}");
                }
            }

            return activeProducts;
        }

        private static List<dynamic>? CreateProductsFromEntitlement(MELVENIX.One.Licensing.Thales.DTO.Entitlement entitlement)
        {
            try
            {
                // Projection comes before the Active filter. The anonymous objects are read
                // through dynamic, which works here because their type is internal to this
                // assembly.
                return entitlement?.ProductKeys?.ProductKey?
                    .Select(p => new
                    {
                        p.Active,
                        p.ProductId,
                        p.ProductName,
                        p.ProductVersionId,
                        p.Features,
                        p.Expires
                    })
                    .Where(p => p.Active)
                    .ToList<dynamic>();
            }
            catch (Exception ex)
            {
                // Any exception is logged and turned into a null result rather than thrown.
                LicenseLogger.LicenseLog.Error(ex, "[*** FromEMS Mode ***] Failed to create products from entitlement.");
                return null;
            }
        }

        internal void UpdateLicencesWithProductsFromEntitlement(
            List<dynamic> activeProductKeysFromEntitlement,
            List<LicenceInfoViewModel> licences,
            string iconName = "sesam.png")
        {
            LicenseLogger.LicenseLog.Information(
                $"[*** FromEMS Mode ***] Updating licences from entitlement products. Found {activeProductKeysFromEntitlement?.Count ?? 0} active products.");

            // Returning here leaves the configuration, the licences and the bound properties
            // untouched.
            if (activeProductKeysFromEntitlement is null || !activeProductKeysFromEntitlement.Any())
            {
                LicenseLogger.LicenseLog.Warning("[*** FromEMS Mode ***] No active products found in entitlement.");
                return;
            }

            // Names are lower-cased so the duplicate check ignores case.
            var existingProductNames = new HashSet<string>(licences.Select(l => l.Name.ToLower()));
            var productsToAdd = new List<(string Name, string CleanName, List<string> Features)>();

            // The helper fills productsToAdd and also grows existingProductNames, so later
            // products in the same loop see earlier ones.
            foreach (var product in activeProductKeysFromEntitlement)
                AddNewProductToListIfNotAlreadyThere(product, existingProductNames, productsToAdd);

            // Each product goes to the configuration and to licences in the same order. The
            // builders receive licences before the current entry is appended.
            foreach (var (productName, cleanName, featureNames) in productsToAdd)
            {
                LicenseService.LicenseConfiguration.Products.Add(
                    NewProduct(licences, productName, cleanName, featureNames, iconName));

                licences.Add(
                    NewLicenceInfoViewModel(licences, productName, cleanName, featureNames, iconName));
            }

            LicenseLogger.LicenseLog.Information(
                $"[*** FromEMS Mode ***] Added {productsToAdd.Count} new product(s) to configuration and licences.");

            // The correction runs after the additions, so it covers new and existing licences
            // alike.
            CorrectStaleFeatureNamesFromEntitlement(activeProductKeysFromEntitlement, licences);
            // Saving comes last so both the added products and the corrected feature names are
            // persisted.
            LicenseService.LicenseConfiguration?.SaveConfiguration("");

            // The backing field is replaced without a notification of its own, so each dependent
            // property is raised explicitly so bindings re-read it.
            _licences = licences;
            OnPropertyChanged(nameof(Licences));
            OnPropertyChanged(nameof(ProductLicenses));
            OnPropertyChanged(nameof(ExtensionLicenses));
            OnPropertyChanged(nameof(CloudLicences));
            OnPropertyChanged(nameof(NetworkLicences));
            OnPropertyChanged(nameof(DeviceLockedLicenceTabHeader));
            OnPropertyChanged(nameof(CloudLicenceTabHeader));
            OnPropertyChanged(nameof(NetworkLicenceTabHeader));
            OnPropertyChanged(nameof(ShowCloudResultsSection));
            OnPropertyChanged(nameof(ShowAnyResultsSection));
            OnPropertyChanged(nameof(ShowNetworkResultsSection));
            // Tab selection is checked after the visibility flags change, since a selected tab may
            // have just been hidden.
            EnsureVisibleResultTabSelected();

            RefreshColumnWidths();

            LicenseLogger.LicenseLog.Information(
                $"[*** FromEMS Mode ***] Finished updating licences. Total licences: {licences.Count}");
        }

        internal static void AddNewProductToListIfNotAlreadyThere(
            dynamic product,
            HashSet<string> existingProductNames,
            List<(string Name, string CleanName, List<string> Features)> productsToAdd)
        {
            // The dynamic value is converted to string at runtime.
            string productName = product.ProductName;

            if (string.IsNullOrEmpty(productName))
            {
                LicenseLogger.LicenseLog.Warning("[*** FromEMS Mode ***] Skipping product with empty name.");
                return;
            }

            // Matching ignores case, e.g. "Sesam" is skipped when "SESAM" already exists.
            if (existingProductNames.Contains(productName.ToLower()))
            {
                LicenseLogger.LicenseLog.Debug(
                    $"[*** FromEMS Mode ***] Product '{productName}' already exists in Licences. Skipping.");
                return;
            }

            List<string> featureNames = GetFeatureNamesFromProduct(product);

            // A product with no feature names is never added.
            if (!featureNames.Any())
            {
                LicenseLogger.LicenseLog.Warning($"[*** FromEMS Mode ***] Product '{productName}' has no features. Skipping.");
                return;
            }

            productsToAdd.Add((productName, CleanProductName(productName), featureNames));
            // Recording the name here makes a second key with the same name in the same
            // entitlement count as a duplicate.
            existingProductNames.Add(productName.ToLower());

            LicenseLogger.LicenseLog.Information(
                $"[*** FromEMS Mode ***] Prepared product '{productName}' with {featureNames.Count} feature(s): {string.Join(", ", featureNames)}");
        }

        private void CorrectStaleFeatureNamesFromEntitlement(
            IEnumerable<dynamic> activeProductKeysFromEntitlement,
            List<LicenceInfoViewModel> licences)
        {
            var config = LicenseService.LicenseConfiguration;
            // Without a configuration no feature names are corrected.
            if (config is null) return;

            foreach (var product in activeProductKeysFromEntitlement)
                ProcessProductFeatureCorrection(product, config, licences);
        }
    }
}
