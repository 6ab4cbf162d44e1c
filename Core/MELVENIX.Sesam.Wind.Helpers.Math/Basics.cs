/*
 * Tolerance-based comparison helpers for doubles, plus add and subtract routines that pass through
 * decimal to strip binary rounding noise. Most comparisons reduce to IsZero or NearlyEqual on a
 * difference, using either the tight 1e-13 tolerance or the looser 1e-5 one.
 */
using System;

namespace  MELVENIX.Sesam.Wind.Helpers.Math
{
    public static class Basics
    {
        /// <summary>
        /// The looser bound, used by IsMultipleOf and as the default epsilon for the ordered
        /// comparisons.
        /// </summary>
        public const double ToleranceAroundZeroForNotSoSmallNumbers = 0.00001;
        public const double ToleranceAroundZero = 0.0000000000001;
        /// <summary>
        /// Uses strict less-than, so a value exactly equal to the tolerance is not zero.
        /// </summary>
        public static bool IsZero(this double value, double tolerance = ToleranceAroundZero) => System.Math.Abs(value) < tolerance;

        public static bool NotZero(double value)
        {
            return !IsZero(value, ToleranceAroundZero);
        }

        public static bool NotEqual(this double value1, double value2)
        {
            double diff = System.Math.Abs(value1 - value2);
            return !IsZero(diff, ToleranceAroundZero);
        }

        public static bool IsMultipleOf(double value, double baseValue)
        {
            var res = value / baseValue;
            // E.g. 0.3 / 0.1 is 2.9999999999999996, which rounds to 3, and the gap is far below
            // 1e-5, so the result is true. A zero baseValue gives infinity or NaN, the difference
            // becomes NaN, and the comparison returns false.
            return System.Math.Abs(res - System.Math.Round(res, MidpointRounding.AwayFromZero)) <= ToleranceAroundZeroForNotSoSmallNumbers;
        }

        public static bool NearlyEqual(this double value, double baseValue, double epsilon = ToleranceAroundZero)
        {
            // https://docs.microsoft.com/en-us/dotnet/api/system.double.epsilon?view=netframework-4.8
            // The Equals(Double) method should be used only to test for Double values that PositiveInfinity or NegativeInfinity; 
            // it should not be confused with Double values that are approximately equal which is affected by Epsilon.
            double absDiff = System.Math.Abs(value - baseValue);
            // The tight tolerance is added on top of epsilon, so the default epsilon gives an
            // effective bound of 2e-13.
            double epsilonSum = epsilon + ToleranceAroundZero;
            return absDiff < epsilonSum;
        }

        public static bool IsLowerOrEqual(double value1, double value2, double epsilon = ToleranceAroundZeroForNotSoSmallNumbers)
        {
            // E.g. 1.000001 against 1.0 differs by 1e-6, inside the default 1e-5 band, so it
            // counts as lower or equal.
            return value1 < value2 || NearlyEqual(value1, value2, epsilon);
            // Must not use Tolerance as epsilon. 
        }

        public static bool IsGreaterOrEqual(double value1, double value2, double epsilon = ToleranceAroundZeroForNotSoSmallNumbers)
        {
            return value1 > value2 || NearlyEqual(value1, value2, epsilon);
            // Must not use Tolerance as epsilon. 
        }

        /// <summary>
        /// Expresses the larger magnitude as a percentage of the smaller and returns its distance
        /// from 100; e.g. 110 and 100 give |100 - 110| = 10. If exactly one number is near zero,
        /// that number goes in the numerator, so the ratio is near zero and the result is 100.
        /// </summary>
        public static double GetDifferenceInPercent (double number1, double number2, double tolerance = ToleranceAroundZero)
        {
            if (IsZero(number1 - number2, tolerance))
                return 0.0;
            if (IsZero(number1, tolerance)) return System.Math.Abs(100 - (number1 / number2) * 100);
            if (IsZero(number2, tolerance)) return System.Math.Abs(100 - (number2 / number1) * 100);
            if (System.Math.Abs(number1) > System.Math.Abs(number2)) return System.Math.Abs(100 - (number1 / number2) * 100);
            return System.Math.Abs(100 - (number2 / number1) * 100);
        }

        public static bool FirstNumberIsCloserToThirdThanTheSecond (double first, double second, double third)
        {
            return (System.Math.Abs(third - first) < System.Math.Abs(third - second));
        }

        public static double DoubleSubtract(double minuend, double subtrahend)
        {
            // Casting to decimal throws OverflowException for NaN, infinities and magnitudes
            // outside decimal's range.
            decimal minuend_decimal = (decimal)minuend;
            decimal subtrahend_decimal = (decimal)subtrahend;

            int digits_after_decimal_point_in_minuend = GetDigitsAfterDecimalPoint(minuend_decimal);
            int digits_after_decimal_point_in_subtrahend = GetDigitsAfterDecimalPoint(subtrahend_decimal);

            int resultPrecision = System.Math.Max(digits_after_decimal_point_in_minuend, digits_after_decimal_point_in_subtrahend);

            // Rounding to the larger scale of the two operands removes noise: 0.3 - 0.1 gives 0.2
            // here, where plain double subtraction gives 0.19999999999999998.
            return (double)System.Math.Round(minuend_decimal - subtrahend_decimal, resultPrecision, MidpointRounding.AwayFromZero);
        }

        public static double DoubleSubtractWithGivenPrecision(double minuend, double subtrahend, int resultPrecision)
        {
            // Unlike DoubleSubtract, this subtracts in double and only rounds the result;
            // Math.Round throws for a precision outside 0 to 15.
            return System.Math.Round(minuend - subtrahend, resultPrecision, MidpointRounding.AwayFromZero);
        }

        public static double DoubleAdd(double value1, double value2)
        {
            // Addition is subtraction of the negated value, so it gets the same decimal rounding.
            return DoubleSubtract(value1, -value2);
        }

        internal static int GetDigitsAfterDecimalPoint(decimal value)
        {
            int[] bits = decimal.GetBits(value);
            // The scale, 0 to 28, sits in bits 16 to 23 of the fourth element returned by GetBits;
            // e.g. 1.250m has scale 3.
            int scale = ((byte)(((uint)(bits[3]) >> 16) & 0x7F));
            return scale;
        }
    }
}
