using System;
using System.Globalization;
using System.Linq;

namespace GALDALOR.Sesam.Commons.ApplicationCore
{
    public class DoubleFormatter
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="upperBound">The absolute values greater than or equal to this threshold would be formatted in a scientific notation. Set the value as NULL to always format without scientific notation regardless of the value. The value should be greater than 0.</param>
        /// <param name="lowerBound">The absolute values smaller than this threshold (greater than 0) would be formatted in a scientific notation. Set the value as NULL to always format without scientific notation regardless of the value. The value should be greater than 0.</param>
        /// <param name="numberOfDigits">Total number of digits in the format: integral part digits plus decimal part digits.</param>
        public DoubleFormatter(double? upperBound, double? lowerBound, int? numberOfDigits)
        {
            // Comparisons with null are false, so null bounds pass all three checks.
            if (upperBound <= 0)
            {
                throw new ArgumentException("The upperBound should be greater than 0.");
            }
            if (lowerBound <= 0)
            {
                throw new ArgumentException("The lowerBound should be greater than 0.");
            }
            // Checked only when both bounds are set.
            if (upperBound <= lowerBound)
            {
                throw new ArgumentException("The upperBound should be greater than the lowerBound.");
            }

            if (upperBound != null)
            {
                this.UpperBound = upperBound.Value;
            }
            if (lowerBound != null)
            {
                this.LowerBound = lowerBound.Value;
            }
            if (numberOfDigits != null)
            {
                this.NumberOfDigits = numberOfDigits.Value;
            }
        }

        public double? UpperBound { get; }

        public double? LowerBound { get; }

        public int? NumberOfDigits { get; }

        public string Format(CultureInfo cultureInfo, double value)
        {
            var culture = cultureInfo ?? CultureInfo.InvariantCulture;

            // A null bound never compares true, so it never selects scientific notation, and
            // exactly zero is always fixed-point. Both branches need NumberOfDigits, so a
            // formatter built with null digits throws InvalidOperationException here.
            return Math.Abs(value) >= this.UpperBound || (Math.Abs(value) < this.LowerBound && value != 0)
                ? FormatWithScientificNotation(culture, value, this.NumberOfDigits)
                : Format(culture, value, this.NumberOfDigits.Value);
        }

        private static int GetDigitsCount(double d)
        {
            // Counts digit characters only, so -123 gives 3.
            return d.ToString(CultureInfo.InvariantCulture).ToCharArray().Count(char.IsDigit);
        }

        private static string Format(CultureInfo culture, double value, int numberOfDigits)
        {
            var integralPart = Math.Truncate(value);
            var counter = GetDigitsCount(integralPart);

            int decimalNumber;
            if (counter >= numberOfDigits)
            {
                decimalNumber = 0;
            }
            else
            {
                // A zero integral part still prints one "0", which is not significant, so one
                // extra decimal is allowed. With 4 digits, 0.123456 gives 0.1235 and 12.3456 gives
                // 12.35.
                decimalNumber = Math.Abs(integralPart) < 0.00000001 ? (numberOfDigits - counter + 1) : (numberOfDigits - counter);
            }

            // Math.Round accepts at most 15 decimals and throws ArgumentOutOfRangeException above
            // that. Midpoints round to even.
            var roundedValue = Math.Round(value, decimalNumber);

            var result = roundedValue.ToString(culture);
            // Small negatives that round to zero print as "-0" and are mapped to "0". Only that
            // exact text is matched.
            if (result == "-0")
            {
                result = "0";
            }
            return result;
        }

        private static string FormatWithScientificNotation(CultureInfo culture, double value, int? numberOfDigits)
        {
            var precision = numberOfDigits.Value - 1;
            // With 4 digits the format is "0.###E+00", so 12345 gives "1.235E+04" and trailing
            // zero decimals are dropped.
            var format = "0." + new string('#', precision) + "E+00";

            //fetch a number formatted "scientific".
            var formattedValue = value.ToString(format, culture);

            return string.Equals(formattedValue, "0E+00", StringComparison.OrdinalIgnoreCase) ? "0" : formattedValue;
        }
    }
}
