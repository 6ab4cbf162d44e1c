namespace GALDALOR.Sesam.Commons.Core
{
    using System;
    using System.Linq;
    using System.Reflection;

    /// <summary>
    /// Defines a license checker.
    /// </summary>
    public interface ILicenseChecker
    {
        /// <summary>
        /// Check weither the license corresponding to the given key has been acquired.
        /// </summary>
        /// <param name="licenseKey">
        /// The key identifying the license.
        /// </param>
        /// <returns>
        /// <c>true</c> if the license has been acquired, otherwise <c>false</c>.
        /// </returns>
        bool Check(Enum licenseKey);
    }

    /// <summary>
    /// The well known license keys as known by the Core.
    /// </summary>
    public static class HydroLicenceKeys
    {
        /// <summary>
        /// The license key for HydroD.
        /// </summary>
        public const string HydroD = "HydroD";

        /// <summary>
        /// The license key for Postresp.
        /// </summary>
        public const string Postresp = "POSTRESP";

        /// <summary>
        /// The license key for Sestra.
        /// </summary>
        public const string Sestra = "SESTRA";

        /// <summary>
        /// The license key for Stability.
        /// </summary>
        public const string Stability = "HydroD__STAB";
        
        /// <summary>
        /// The license key for Wadam.
        /// </summary>
        public const string Wadam = "WADAM";

        /// <summary>
        /// The license key for Wadam Lite.
        /// </summary>
        public const string WadamLite = "Wadam_lite";

        /// <summary>
        /// The license key for Wasim.
        /// </summary>
        public const string Wasim = "WASIM";

        /// <summary>
        /// The license key for Waveship.
        /// </summary>
        public const string Waveship = "WAVESHIP";

        /// <summary>
        /// The license key for Xtract.
        /// </summary>
        public const string Xtract = "XTRACT";
        
        /// <summary>
        /// The license key for anything that requires the base "Wind" license.
        /// </summary>
        public const string Wind = "WIND";
    }

    /// <summary>
    /// Proxy to licence checking.
    /// </summary>
    public static class License
    {
        /// <summary>
        /// Computed once from the assembly that defines License; every checker must come from an
        /// assembly signed with this same key.
        /// </summary>
        private static readonly string ValidPublicKeyToken = GetPublicKeyToken(typeof(License).GetTypeInfo().Assembly);

        /// <summary>
        /// Gets or sets the <see cref="ILicenseChecker"/> used to check that licensed features are available.
        /// </summary>
        public static ILicenseChecker Checker { get; set; }

        /// <summary>
        /// Checks that the license key is present.
        /// </summary>
        /// <param name="licenseKey">
        /// The license key.
        /// </param>
        /// <exception cref="LicenseException">
        /// If the license is not available.
        /// </exception>
        public static void Check(Enum licenseKey)
        {
            // With no checker set, every feature is refused rather than allowed.
            if (Checker == null)
            {
                throw new LicenseException("No license checker available");
            }

            // Compares tokens as uppercase hex strings, e.g. bytes 0x0A 0xFF become "0AFF"; two
            // unsigned assemblies both give "" and so pass this check.
            if (GetPublicKeyToken(Checker.GetType().GetTypeInfo().Assembly) != ValidPublicKeyToken)
            {
                throw new LicenseException("Invalid assembly.");
            }

            // Reached only after the checker's assembly has been accepted, so the key is never
            // passed to a checker from a differently signed assembly.
            if (!Checker.Check(licenseKey))
            {
                // The enum is formatted by name, e.g. "License for HydrostaticAnalysis missing.",
                // or by number when the value has no name.
                throw new LicenseException(string.Format("License for {0} missing.", licenseKey));
            }
        }

        /// <summary>
        /// Returns an empty string for an unsigned assembly, since its public key token is empty.
        /// </summary>
        private static string GetPublicKeyToken(Assembly assembly)
        {
            var assemplyName = new AssemblyName(assembly.FullName);
            // Each byte becomes two uppercase hex digits, so an 8-byte token gives a 16-character
            // string.
            return string.Join(
                string.Empty,
                assemplyName.GetPublicKeyToken().Select(x => x.ToString("X2")).ToArray());
        }
    }

    /// <summary>
    /// Wrap license exception.
    /// </summary>
    public class LicenseException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LicenseException"/> class.
        /// </summary>
        /// <param name="message">
        /// The message describing the error.
        /// </param>
        /// <param name="inner">
        /// The exception that is the cause of this exception.
        /// </param>
        public LicenseException(string message, Exception inner = null)
            : base(message, inner)
        {
        }
    }
}
