using System.Globalization;


namespace MELVENIX.Sesam.Wind.Helpers.FEMFile
{
    /// <summary>
    /// Formats a double so that it fits a field in the SIN format
    /// </summary>
    public static class ConvertDoubleToString
    {
        public static string ToFitInSinFormat(double d)
        {
            // For 1234.5 this gives "1.23450000E+03", padded to 15 characters. The invariant
            // culture keeps '.' as the decimal sign.
            return string.Format(CultureInfo.InvariantCulture, "{0:0.00000000E+00}", d).PadLeft(15);
        }
    }
}
