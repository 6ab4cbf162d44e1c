using System.Globalization;

namespace MELVENIX.Sesam.Wind.Converters.SuperElement.Helpers;

internal static class SerFileWaveHeightReader
{
    public static List<double> GetListOfWaveHeights(string serFile)
    {
        var waveHeights = new List<double>();
        using var sr = new StreamReader(serFile);
        // The header lines must be skipped, or they would be parsed as numbers and fail.
        sr.ReadLine(); sr.ReadLine(); sr.ReadLine(); sr.ReadLine(); // Jump over the first four lines with descriptive texts.
        while (!sr.EndOfStream)
        {
            // Any field that is not a number throws, which stops the whole reading.
            waveHeights.AddRange(SplitLineIntoTenCharacterLongParts(sr.ReadLine()).Select(item => Convert.ToDouble(item, CultureInfo.InvariantCulture)));
        }

        return waveHeights;
    }

    /// <summary>
    /// Splits the line into several ten character long numbers, where the final parts are 'normal' (system) strings. The 'normal' strings can be converted to double since the LC file's doubles are ten characters long. 
    /// </summary>
    private static IEnumerable<string> SplitLineIntoTenCharacterLongParts(string str)
    {
        // Text left after the last full ten character field is dropped.
        return str != null ? Enumerable.Range(0, str.Length / 10).Select(i => str.Substring(i * 10, 10)) : new List<string>();
    }
}
