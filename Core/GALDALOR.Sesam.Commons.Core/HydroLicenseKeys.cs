/*
 * Holds license key strings as compile-time constants, one per product, so callers use a named
 * field instead of repeating the literal text.
 */
namespace GALDALOR.Sesam.Commons.Core {
    /// <summary>
    /// Product license keys.
    /// </summary>
    public static class HydroLicenseKeys {
        public const string HydroD = "HydroD";
        public const string Postresp = "POSTRESP";
        public const string Sestra = "SESTRA";
        public const string Stability = "HydroD__STAB";
        public const string Wadam = "WADAM";
        /// <summary>
        /// Casing varies between values, as with "Wadam_lite" against "WADAM", so each key must be
        /// used exactly as written.
        /// </summary>
        public const string WadamLite = "Wadam_lite";
        public const string Wasim = "WASIM";
        public const string Waveship = "WAVESHIP";
        public const string Xtract = "XTRACT";
    }
}
