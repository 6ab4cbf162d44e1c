using System.Collections.Generic;
using System.Globalization;

namespace MELVENIX.Sesam.Wind.Helpers.String;

public static class StringToDouble
{
    /// <summary>
    /// Convert string to an array of doubles
    /// </summary>
    /// <param name="s">Input string</param>
    /// <param name="minNoOfValues">Will put default values into array if number of numbers is too few</param>
    /// <param name="defaultValue"></param>
    /// <returns></returns>
    public static double[] Convert(string s, int minNoOfValues = 1, double defaultValue = 0.0)
    {
        var returnValue = new List<double>();
        // An empty input gives minNoOfValues defaults, or null when fewer than one is required.
        if (string.IsNullOrEmpty(s))
        {
            if (minNoOfValues < 1)
            {
                return null;
            }

            for (var i = 0; i < minNoOfValues; i++)
            {
                returnValue.Add(defaultValue);
            }

            return returnValue.ToArray();
        }

        // Values are separated by semicolons, and unparsable entries are dropped before padding.
        // Example: "1;x;2" with minimum 3 gives [1, 2, 0].
        foreach (var item in s.Split(';'))
        {
            if (double.TryParse(item.Trim().Replace(',', '.'), NumberStyles.Any & ~NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out var v))
            {
                returnValue.Add(v);
            }
        }

        if (returnValue.Count < minNoOfValues)
        {
            var missingValues = minNoOfValues - returnValue.Count;
            for (var i = 0; i < missingValues; i++)
            {
                returnValue.Add(defaultValue);
            }
        }

        return returnValue.ToArray();
    }
}
