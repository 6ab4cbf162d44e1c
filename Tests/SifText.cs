using System.Globalization;

namespace Tests;

/// <summary>
/// The SIF text cards of the model and load files the tests make: the card name in 8 columns, then four values a
/// line in 16 columns each (E7, so a blank always parts two values), continuation lines indented by 8; each card ends
/// with a line break.
/// </summary>
internal static class SifText
{
    public static string Card(string name, params double[] values) =>
        name.PadRight(8) + string.Join("\n" + new string(' ', 8), values.Chunk(4).Select(line =>
            string.Concat(line.Select(v => v.ToString("E7", CultureInfo.InvariantCulture).PadLeft(16))))) + "\n";
}
