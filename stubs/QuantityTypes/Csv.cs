// Stand-in for the outside QuantityTypes library (no registry serves it), written from its callers
// (060 Concept.SaveCsv): writes objects as CSV rows.
using System.Reflection;

namespace QuantityTypes.Csv;

public static class Csv
{
    /// <summary>
    /// Writes a header of the public readable properties of <typeparamref name="T"/> (a quantity's
    /// column names its display unit) and one row an item; quantities are written in that unit.
    /// </summary>
    public static void Save<T>(IEnumerable<T> items, TextWriter writer, IFormatProvider provider)
    {
        var properties = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.CanRead && p.GetIndexParameters().Length == 0).ToList();
        var culture = provider as CultureInfo ?? CultureInfo.InvariantCulture;
        var separator = culture.NumberFormat.NumberDecimalSeparator == "," ? ";" : ",";
        var units = properties.Select(p => typeof(IQuantity).IsAssignableFrom(p.PropertyType) && UnitProvider.Default.TryGetDisplayUnit(p.PropertyType, out var unit, out var symbol) ? (unit, symbol) : (null, null)).ToList();
        writer.WriteLine(string.Join(separator, properties.Select((p, i) => units[i].symbol is { Length: > 0 } s ? $"{p.Name} [{s}]" : p.Name)));
        foreach (var item in items)
        {
            writer.WriteLine(string.Join(separator, properties.Select((p, i) => Format(p.GetValue(item), units[i].unit, provider, separator))));
        }
    }

    private static string Format(object value, IQuantity unit, IFormatProvider provider, string separator)
    {
        var text = value switch
        {
            null => string.Empty,
            IQuantity q when unit != null => q.ConvertTo(unit).ToString(provider),
            IFormattable f => f.ToString(null, provider),
            _ => value.ToString(),
        };
        return text.Contains(separator) || text.Contains('"') ? "\"" + text.Replace("\"", "\"\"") + "\"" : text;
    }
}
