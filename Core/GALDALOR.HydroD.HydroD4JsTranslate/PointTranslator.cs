/*
 * Turns "Point(x, y, z)" text into its three coordinate strings, then into numbers taken from each
 * coordinate's leading token, dropping any unit.
 */
using System.Text.RegularExpressions;

namespace GALDALOR.HydroD.HydroD4JsTranslate;

public static class PointTranslator
{
    public static (string X, string Y, string Z) Parse(string point)
    {
        var pointRegex = new Regex(@"Point\((.*)\)");

        var match = pointRegex.Match(point);

        if (!match.Success)
        {
            throw new ArgumentException("Invalid point format", nameof(point));
        }

        // Coordinates are split on every comma, so "Point(1 m, 2 m, 0 m)" gives "1 m", "2 m" and
        // "0 m"; more or fewer parts throw.
        var coordinates = match.Groups[1].Value.Split(",");

        if (coordinates.Length != 3)
        {
            throw new ArgumentException("Point must have exactly three coordinates", nameof(point));
        }

        var x = coordinates[0].Trim();
        var y = coordinates[1].Trim();
        var z = coordinates[2].Trim();

        return (x, y, z);
    }

    public static (double X, double Y, double Z) ToDouble(this (string X, string Y, string Z) point)
    {
        static double ParseValue(string valueWithUnit)
        {
            // Only the part before the first space counts, so "2.5 m" gives 2.5; a leading space
            // leaves an empty first part and throws.
            var parts = valueWithUnit.Split(' ');

            if (parts.Length == 0 ||
                !double.TryParse(parts[0], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var numeric))
            {
                throw new ArgumentException("Invalid coordinate format: " + valueWithUnit);
            }

            return numeric;
        }

        var x = ParseValue(point.X);
        var y = ParseValue(point.Y);
        var z = ParseValue(point.Z);

        return (x, y, z);
    }
}
