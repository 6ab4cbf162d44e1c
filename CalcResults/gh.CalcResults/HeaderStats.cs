using System.Linq;

namespace gh.CalcResults
{
    /// <summary>
    /// Enumeration of options for whether to include, in a CalcResults data file, the calculated values from analyses for each variable present in the CalcResults header file
    /// </summary>
    public enum HeaderStats
    {
        /// <summary>
        /// Include is 0 and therefore the default.
        /// </summary>
        Include,
        DontInclude
    };
}
