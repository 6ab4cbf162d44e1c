/*
 * Compare tries each sort description in turn, reading the named property's text through GetText,
 * and returns the first nonzero natural comparison, negated when descending. CompareNatural splits
 * both strings into runs and compares them pairwise.
 */
using System.Collections;
using System.ComponentModel;
using System.Text.RegularExpressions;

namespace GALDALOR.Sesam.Commons.Workbench.UI;

/// <summary>
/// Sorts a grid's items by its sort descriptions in natural order: runs of digits compare as numbers,
/// so "Item 2" comes before "Item 10". Without sort descriptions the items' own text is compared.
/// </summary>
public class NaturalSortDescriptionComparer : IComparer
{
    /// <summary>
    /// Every character falls into one alternating run of digits or non-digits: "Item 10" gives
    /// "Item " and "10".
    /// </summary>
    private static readonly Regex Chunks = new(@"\d+|\D+");

    public SortDescriptionCollection SortDescriptions { get; set; } = new();

    public int Compare(object x, object y)
    {
        if (SortDescriptions.Count == 0)
        {
            return CompareNatural(x?.ToString(), y?.ToString());
        }

        foreach (var sd in SortDescriptions)
        {
            var result = CompareNatural(GetText(x, sd.PropertyName), GetText(y, sd.PropertyName));
            if (result != 0)
            {
                // Later descriptions only break ties, and a descending key flips just this result.
                return sd.Direction == ListSortDirection.Ascending ? result : -result;
            }
        }

        return 0;
    }

    private static string GetText(object item, string propertyName) =>
        item == null ? null : (string.IsNullOrEmpty(propertyName) ? item : TypeDescriptor.GetProperties(item)[propertyName]?.GetValue(item))?.ToString();

    private static int CompareNatural(string a, string b)
    {
        if (a == null || b == null)
        {
            // A null text, such as one from a missing property, sorts before any string.
            return a == null ? (b == null ? 0 : -1) : 1;
        }

        var ca = Chunks.Matches(a);
        var cb = Chunks.Matches(b);
        for (var i = 0; i < ca.Count && i < cb.Count; i++)
        {
            // Digit runs compare by value, so "2" and "10" give 2 < 10. A run too long for decimal
            // falls back to a case-insensitive text comparison.
            var result = char.IsDigit(ca[i].Value[0]) && char.IsDigit(cb[i].Value[0]) && decimal.TryParse(ca[i].Value, out var na) && decimal.TryParse(cb[i].Value, out var nb)
                ? na.CompareTo(nb)
                : string.Compare(ca[i].Value, cb[i].Value, StringComparison.CurrentCultureIgnoreCase);
            if (result != 0)
            {
                return result;
            }
        }

        // When all shared runs are equal, the string with fewer runs sorts first, so "Item 2"
        // comes before "Item 2a".
        return ca.Count.CompareTo(cb.Count);
    }
}
