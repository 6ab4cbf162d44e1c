/*
 * Holds the key-scoped rows listed under one entitlement key together with that key's label. The
 * visible rows are split into products and extensions, and each split is rebuilt as a new list on
 * every read.
 */
using System.Collections.Generic;
using System.Linq;

namespace MELVENIX.One.Licensing.Thales.LicenseManager.ViewModels
{
    /// <summary>
    /// Groups lease products under one entitlement key.
    /// </summary>
    public class LeaseKeyGroup
    {
        public string EntitlementId { get; init; } = "";

        public string DisplayLabel { get; init; } = "";

        public List<KeyScopedLicenceView> Licences { get; init; } = new();

        public List<KeyScopedLicenceView> ProductLicenses =>
            Licences.Where(l => !l.IsExtension && l.IsVisibleInList).ToList();

        public List<KeyScopedLicenceView> ExtensionLicenses =>
            Licences.Where(l => l.IsExtension && l.IsVisibleInList).ToList();
    }
}
