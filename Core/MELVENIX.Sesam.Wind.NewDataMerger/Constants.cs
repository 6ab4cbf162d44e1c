/*
 * Shared constants: a tolerance for writing values to file, and space and tab as column separators
 * for data files.
 */
namespace MELVENIX.Sesam.Wind.NewDataMerger
{
    public static class Constants
    {
        public const double ToleranceFilterWhenWritingToFile = 1e-12;
        public static readonly char[] WindDateFileSeparator = new char[] { ' ', '\t' };
        public static readonly char[] SeismicAccelerationDataFileSeparator = new char[] { ' ', '\t' };
    }
}
