using System.Globalization;

namespace MELVENIX.Sesam.Wind.Converters.SuperElement.Helpers.FemFile
{
    /// <summary>
    /// Convert double to string with SIN fortmat (8E15.8)
    /// Example: 6.88900164E-06
    /// </summary>
    internal static class ConvertDoubleToString
    {
        public static string ToFitInSinFormat(this double d)
        {
            // Invariant culture keeps the decimal point a dot, and PadLeft(15) right-aligns to the
            // 15-character field; e.g. 6.889E-06 gives " 6.88900000E-06".
            return string.Format(CultureInfo.InvariantCulture, "{0:0.00000000E+00}", d).PadLeft(15);
        }
    }
}
