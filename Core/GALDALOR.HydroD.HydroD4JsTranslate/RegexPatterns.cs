/*
 * Source-generated patterns: one matches a HydroD export header line and captures its version
 * parts and start time, and the other matches paths that begin with a drive letter, such as
 * "C:\data".
 */
using System.Text.RegularExpressions;

namespace GALDALOR.HydroD.HydroD4JsTranslate;

public partial class RegexPatterns
{
    [GeneratedRegex(@"^\/\/\s?Exported using: HydroD ([V|D](\d+)\.(\d{1,2})-(\d{2})) started (\d{2}-[A-Z][a-z]{2}-\d{4} \d{2}:\d{2}:\d{2}|\d{4}-\d{2}-\d{2} \d{2}:\d{2}:\d{2})")]
    internal static partial Regex HydroDHeader();

    [GeneratedRegex(@"^[a-zA-Z]:\\.*")]
    internal static partial Regex FilePath();
}
