/*
 * Checks number format strings of one shape: "0." followed by any number of '#' characters and an
 * optional exponent suffix. From a matching string it reads a decimal-place count and whether
 * scientific notation is used. Strings with '0' after the point, such as "0.00", do not match.
 */
using System.Text.RegularExpressions;

namespace GALDALOR.Sesam.Commons.Workbench.UI
{
  public static class NumberFormatUtils
  {
    private static readonly Regex FormatStringPattern = new("^0\\.(?<DecimalDigits>\\#*)(?<Exponential>(E\\+0+|e\\+0+|E\\-0+|e\\-0+|E0+|e0+|E|e)?)$");

    public static bool IsValid(string format)
    {
      if (string.IsNullOrWhiteSpace(format))
      {
        return false;
      }

      return FormatStringPattern.IsMatch(format);
    }

    public static bool TryParse(string format, out int decimalPlaces, out bool isScientific)
    {
      decimalPlaces = 0;
      isScientific = false;

      if (string.IsNullOrWhiteSpace(format))
      {
        return false;
      }

      var match = FormatStringPattern.Match(format);
      if (match.Success)
      {
        var decimalDigits = match.Groups["DecimalDigits"].Value;
        var exponential = match.Groups["Exponential"].Value;

        // Only '#' characters are counted. "0.###E+00" gives 3 places and scientific notation;
        // "0." gives 0 places and no exponent.
        decimalPlaces = decimalDigits.Length;
        isScientific = !string.IsNullOrWhiteSpace(exponential);

        return true;
      }

      return false;
    }
  }
}
