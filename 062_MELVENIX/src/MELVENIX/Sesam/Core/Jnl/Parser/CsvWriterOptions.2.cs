using System.Globalization;
using System.Runtime.CompilerServices;

namespace MELVENIX.Sesam.Core.Jnl.Parser;

/// <summary>
/// Static csv writer options.
/// </summary>
public static class CsvWriterOptions
{
    /// <summary>
    /// Gets or sets a value indicating whether to write to csv.
    /// </summary>
    /// <value>
    ///   <c>true</c> if [write to CSV]; otherwise, <c>false</c>.
    /// </value>
    public static bool WriteToCsv { get; set; } = true;

    /// <summary>
    /// Gets or sets the CSV separator.
    /// </summary>
    /// <value>
    /// The CSV separator.
    /// </value>
    public static char CsvSeparator { get; set; } = ';';

    /// <summary>
    /// Gets or sets the culture.
    /// </summary>
    /// <value>
    /// The culture.
    /// </value>
    public static CultureInfo Culture { get; set; } = CultureInfo.InvariantCulture;

    /// <summary>
    /// Sets the write to CSV and is used to overwrite the default by jcli option --savecsv.
    /// </summary>
    /// <param name="option">The option.</param>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void SetWriteToCsv(string option)
    {
        // Only overwrite the value if it has been set on command line (other values are default or config-file options).
        if (option == "Always")
        {
            // Only the exact, case-sensitive strings "Always" and "Never" change the flag; any
            // other value, null included, leaves the current setting in place.
            WriteToCsv = true;
        }
        else if (option == "Never")
        {
            WriteToCsv = false;
        }
    }
}
