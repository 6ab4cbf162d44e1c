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

    /// <summary>
    /// The model file of two 4-node shells (FQUS) side by side on the nodes 1-2-3 over 4-5-6, <paramref name="spacing"/>
    /// apart, 20 mm thick, of steel (E 2.1e11 Pa, ν 0.3, yield 355 MPa).
    /// </summary>
    public static string TwoShellModel(double spacing)
    {
        var cards = new List<string> { Card("IDENT", 1, 1, 3, 0), Card("UNITS", 6, 1, 1, 1, 1, 1) };
        for (var node = 1; node <= 6; node++)
        {
            cards.Add(Card("GNODE", node, node, 6, 123456));
            cards.Add(Card("GCOORD", node, (node - 1) % 3 * spacing, (node - 1) / 3 * spacing, 0));
        }
        cards.Add(Card("GELMNT1", 1, 1, 24, 0, 1, 2, 5, 4));
        cards.Add(Card("GELMNT1", 2, 2, 24, 0, 2, 3, 6, 5));
        foreach (var element in new[] { 1, 2 })
            cards.Add(Card("GELREF1", element, 1, 0, 0, 0, 0, 0, 0, 1, 0, 0, 0));
        cards.Add(Card("GELTH", 1, 0.02, 5, 0));
        cards.Add(Card("MISOSEL", 1, 2.1e11, 0.3, 7850, 0, 1.2e-5, 0, 3.55e8));
        return string.Concat(cards);
    }
}
