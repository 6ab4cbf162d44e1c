/*
 * Tolerance-based comparisons of doubles, plus add and subtract that round through decimal to the
 * operands' number of decimal places. By default, 1e-13 is used for zero and equality tests, and
 * 1e-5 for multiples and ordered comparisons.
 */
using System;
using System.Linq;

namespace MELVENIX.Sesam.Wind.DamageResults
{
    public static class MathBasics
    {
        public const double ToleranceAroundZeroForNotSoSmallNumbers = 1e-5;
        public const double ToleranceAroundZero = 1e-13;

        public static bool IsZero(double value, double tolerance = ToleranceAroundZero)
        {
            // Strict: a magnitude exactly equal to the tolerance does not count as zero.
            return Math.Abs(value) < tolerance;
        }

        public static bool NotZero(double value)
        {
            return !IsZero(value);
        }

        public static bool NotEqual(double value1, double value2)
        {
            return !IsZero(Math.Abs(value1 - value2));
        }

        /// <summary>
        /// Check if value is a multiple of base (value and base need to be with the same unit)
        /// </summary>
        public static bool IsMultipleOf(double value, double baseValue)
        {
            double quotient = value / baseValue;

            // Example: 0.9 / 0.3 is 3.0000000000000004 in double arithmetic, which is within 1e-5
            // of 3, so the result is true.
            return Math.Abs(quotient - Math.Round(quotient, MidpointRounding.AwayFromZero)) <= ToleranceAroundZeroForNotSoSmallNumbers;
        }

        public static bool NearlyEqual(double value, double baseValue, double epsilon = ToleranceAroundZero)
        {
            // The epsilon is widened by 1e-13, so passing 0 still tolerates representation noise.
            return Math.Abs(value - baseValue) < epsilon + ToleranceAroundZero;
        }

        public static bool IsLowerOrEqual(double value1, double value2, double epsilon = ToleranceAroundZeroForNotSoSmallNumbers)
        {
            // With the default 1e-5, IsLowerOrEqual(1.000005, 1) is true.
            return (value1 < value2 || NearlyEqual(value1, value2, epsilon));
        }

        public static bool IsGreaterOrEqual(double value1, double value2, double epsilon = ToleranceAroundZeroForNotSoSmallNumbers)
        {
            return (value1 > value2 || NearlyEqual(value1, value2, epsilon));
        }

        /// <summary>
        /// Divides the larger magnitude by the smaller: 150 and 100 give 50. When exactly one
        /// number is within tolerance of zero, the ratio is 0 and the result is 100.
        /// </summary>
        public static double GetDifferenceInPercent(double number1, double number2, double tolerance = ToleranceAroundZero)
        {
            if (IsZero(number1 - number2, tolerance))
            {
                return 0;
            }
            if (IsZero(number1, tolerance))
            {
                return Math.Abs(100 - (number1 / number2) * 100);
            }
            if (IsZero(number2, tolerance))
            {
                return Math.Abs(100 - (number2 / number1) * 100);
            }
            if (Math.Abs(number1) > Math.Abs(number2))
            {
                return Math.Abs(100 - (number1 / number2) * 100);
            }
            else
            {
                return Math.Abs(100 - (number2 / number1) * 100);
            }
        }

        public static bool FirstNumberIsCloserToThirdThanTheSecond(double first, double second, double third)
        {
            return Math.Abs(third - first) < Math.Abs(third - second);
        }

        /// <summary>
        /// In double arithmetic, 0.3 - 0.1 is 0.19999999999999998. Here both operands convert to
        /// decimals with one decimal place, the difference is rounded to one place, and 0.2 comes
        /// back.
        /// </summary>
        public static double DoubleSubtract(double minuend, double subtrahend)
        {
            decimal decMinuend = (decimal)minuend;
            decimal decSubtrahend = (decimal)subtrahend;
            int precisionMinuend = GetDigitsAfterDecimalPoint(decMinuend);
            int precisionSubtrahend = GetDigitsAfterDecimalPoint(decSubtrahend);
            int precision = Math.Max(precisionMinuend, precisionSubtrahend);
            decimal result = Math.Round(decMinuend - decSubtrahend, precision);
            return (double)result;
        }

        /// <summary>
        /// Add value2 to value1. The method excludes the influence of rounding errors of the double type
        /// </summary>
        public static double DoubleAdd(double value1, double value2)
        {
            return DoubleSubtract(value1, -value2);
        }

        internal static int GetDigitsAfterDecimalPoint(decimal value)
        {
            // decimal.GetBits()[3] holds the scale in bits 16 to 23. On little-endian platforms,
            // that is byte 2 of BitConverter's output, which is the number of digits after the
            // decimal point.
            return BitConverter.GetBytes(decimal.GetBits(value)[3])[2];
        }
    }
}
