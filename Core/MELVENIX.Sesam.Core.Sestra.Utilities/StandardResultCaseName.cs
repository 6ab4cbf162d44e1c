using MELVENIX.Sesam.SifApi.DataTypes;

namespace MELVENIX.Sesam.Core.Sestra.Utilities
{
    /// <summary>
    /// Naming of result cases needs to be identical for SESTRA across multiple runs.
    /// Use of this class will help ensuring consistent naming of the same result cases
    /// </summary>
    public static class StandardResultCaseName
    {
        /// <summary>
        /// The one true name of all the result cases.  Always lower case, never leading or trailing whitespace since
        /// SESTRA does not like CASENAME with trailing whitespace
        /// </summary>
        /// <param name="original">The original name of the result case</param>
        /// <returns>A standard version of the name used for result cases</returns>
        public static string GetStandard(string original)
        {
            // Standard: lower, no leading or trailing whitespace
            return original.ToLowerInvariant().Trim();
        }
    }
}
