using System;
using System.Collections.Generic;

namespace MELVENIX.Sesam.RecTool.Core
{
    /// <summary>
    /// General-purpose mathematical utilities.
    /// </summary>
    public static class MathUtilities
    {
        /// <summary>Converts degrees to radians.</summary>
        public static double DegToRad(this double deg) => deg * Math.PI / 180.0;

        /// <summary>Converts radians to degrees.</summary>
        public static double RadToDeg(this double rad) => rad * 180.0 / Math.PI;

        /// <summary>
        /// Calculates the slope of the least-squares line through equally spaced values.
        /// The abscissae are the zero-based indices of the values.
        /// </summary>
        /// <param name="values">Ordered values, at least two.</param>
        public static double CalculateLinearRegressionSlope(IReadOnlyList<double> values)
        {
            ArgumentNullException.ThrowIfNull(values);
            if (values.Count < 2)
            {
                throw new ArgumentException("At least two values are required to calculate a linear regression slope.", nameof(values));
            }

            // Centres the indices at their mean, so with 3 values the centred offsets are -1, 0
            // and 1 and the intercept drops out.
            double center = (values.Count - 1) / 2.0;
            double covariance = 0;
            double centeredSquaredSum = 0;
            for (int i = 0; i < values.Count; i++)
            {
                double centered = i - center;
                covariance += centered * values[i];
                centeredSquaredSum += centered * centered;
            }

            // The slope is sum((i - mean) * y) / sum((i - mean)^2); for values 1, 3, 5 it is (-1 +
            // 5) / 2 = 2.
            return covariance / centeredSquaredSum;
        }

        /// <summary>
        /// Calculates the l2 distance between values in two one-dimensional vectors.
        /// </summary>
        /// <param name="first">The first vector.</param>
        /// <param name="second">The second vector.</param>
        public static double CalculateL2NormDifference(IReadOnlyList<double> first, IReadOnlyList<double> second)
        {
            ArgumentNullException.ThrowIfNull(first);
            ArgumentNullException.ThrowIfNull(second);
            if (first.Count != second.Count)
            {
                throw new ArgumentException("The vectors must have the same length.");
            }

            double sumOfSquares = 0.0;
            for (int i = 0; i < first.Count; i++)
            {
                double difference = first[i] - second[i];
                sumOfSquares += difference * difference;
            }
            return Math.Sqrt(sumOfSquares);
        }

        /// <summary>
        /// Computes the smallest integer that is greater than or equal to a required count value.
        /// </summary>
        /// <remarks>
        /// The relative tolerance is used internally while evaluating the required value. Values close to an integer,
        /// within the relative tolerance, are therefore treated as that integer rather than rounded up to the
        /// integer above.
        /// </remarks>
        /// <param name="value">The required count value to evaluate.</param>
        /// <param name="relativeTolerance">The relative tolerance used while evaluating <paramref name="value"/>. The tolerance is scaled
        /// by <c>max(1, <paramref name="value"/>)</c>.</param>
        public static int TolerantCeiling(double value, double relativeTolerance = 1e-12)
        {
            // NaN, infinities and values above int.MaxValue are rejected before the cast. Large
            // negative values are not checked here.
            if (!double.IsFinite(value) || value > int.MaxValue)
            {
                throw new InvalidOperationException("The required value exceeds the supported integer range.");
            }
            if (!double.IsFinite(relativeTolerance) || relativeTolerance < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(relativeTolerance), "The relative tolerance must be finite and non-negative.");
            }

            // Subtracting tolerance * max(1, value) first means 3.0000000000001 becomes 3 instead
            // of 4.
            return (int)Math.Ceiling(value - relativeTolerance * Math.Max(1.0, value));
        }

        /// <summary>
        /// Returns <paramref name="angle"/> wrapped to the range [-π, π].
        /// </summary>
        public static double NormalizeAngle(double angle)
        {
            if (double.IsFinite(angle))
            {
                while (angle > Math.PI) angle -= 2 * Math.PI;
                while (angle < -Math.PI) angle += 2 * Math.PI;
                return angle;
            }
            // Infinite input and NaN both give NaN.
            return double.NaN;
        }

        /// <summary>Returns <paramref name="angle"/> (in degrees) wrapped to the range [-180, 180].</summary>
        public static double NormalizeAngleDeg(double angle) => RadToDeg(NormalizeAngle(DegToRad(angle)));

        private readonly struct SinCosEntry
        {
            public readonly double Sin;
            public readonly double Cos;
            public readonly double SinDiff;   // Sin[i+1] - Sin[i]
            public readonly double CosDiff;   // Cos[i+1] - Cos[i]
            public SinCosEntry(double sin, double cos, double sinDiff, double cosDiff) { Sin = sin; Cos = cos; SinDiff = sinDiff; CosDiff = cosDiff; }
        }

        /// <summary>
        /// Size must stay a power of two so that the mask can do the modulo.
        /// </summary>
        private const int COS_LUT_SIZE = 1 << 12;           // 4096
        private const int COS_LUT_MASK = COS_LUT_SIZE - 1;

        public const double TwoPi = 2 * Math.PI;
        public const double DefaultRelativeTolerance = 1e-12;
        private const double INV_TWO_PI = 1.0 / TwoPi;
        /// <summary>
        /// Converts radians to table positions: 4096 / (2*pi), about 651.9 entries per radian.
        /// </summary>
        private const double COS_LUT_SCALE = COS_LUT_SIZE * INV_TWO_PI; 

        private static readonly SinCosEntry[] s_lut = BuildLut();

        private static SinCosEntry[] BuildLut()
        {
            // Generate SIZE+1 samples (last = first, wrapped) in float first,
            // then pack into doubles.
            var cs = new float[COS_LUT_SIZE + 1];
            // Samples are rounded to float, so table values carry float precision even though they
            // are used as doubles.
            var ss = new float[COS_LUT_SIZE + 1];
            for (int i = 0; i < COS_LUT_SIZE; i++)
            {
                double angle = TwoPi * i / COS_LUT_SIZE;
                cs[i] = (float)Math.Cos(angle);
                ss[i] = (float)Math.Sin(angle);
            }
            // The extra last sample equals the first, so the difference stored in the last entry
            // wraps to entry 0.
            cs[COS_LUT_SIZE] = cs[0];   // wrap-around
            ss[COS_LUT_SIZE] = ss[0];

            var lut = new SinCosEntry[COS_LUT_SIZE];
            for (int i = 0; i < COS_LUT_SIZE; i++)
                lut[i] = new SinCosEntry(ss[i], cs[i],
                                         ss[i + 1] - ss[i],
                                         cs[i + 1] - cs[i]);
            return lut;
        }

        /// <summary>
        /// Returns the cosine of an angle using a fast look-up table with linear interpolation.
        /// </summary>
        /// <param name="x">An angle, measured in radians.</param>
        /// <returns>The cosine of x.</returns>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining | System.Runtime.CompilerServices.MethodImplOptions.AggressiveOptimization)]
        public static double CosFromLookUpTable(double x)
        {
            IdxAndFrac(x, out int idx, out double frac);
            ref var e = ref s_lut[idx];
            // Linear interpolation: value plus frac times the step to the next sample.
            return Math.FusedMultiplyAdd(frac, e.CosDiff, e.Cos);   // single-rounding
        }

        /// <summary>
        /// Returns the sine of an angle using a fast look-up table with linear interpolation.
        /// </summary>
        /// <param name="x">An angle, measured in radians.</param>
        /// <returns>The sine of x.</returns>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining | System.Runtime.CompilerServices.MethodImplOptions.AggressiveOptimization)]
        public static double SinFromLookUpTable(double x)
        {
            IdxAndFrac(x, out int idx, out double frac);
            ref var e = ref s_lut[idx];
            return Math.FusedMultiplyAdd(frac, e.SinDiff, e.Sin);
        }

        /// <summary>
        /// Returns both the sine and cosine of an angle using a fast look-up table with linear interpolation.
        /// The index and fractional part are computed once for both results.
        /// </summary>
        /// <param name="x">An angle, measured in radians.</param>
        /// <param name="sinx">The sine of x.</param>
        /// <param name="cosx">The cosine of x.</param>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining | System.Runtime.CompilerServices.MethodImplOptions.AggressiveOptimization)]
        public static void SinCosFromLookUpTable(double x, out double sinx, out double cosx)
        {
            IdxAndFrac(x, out int idx, out double frac);
            ref var e = ref s_lut[idx];
            sinx = Math.FusedMultiplyAdd(frac, e.SinDiff, e.Sin);
            cosx = Math.FusedMultiplyAdd(frac, e.CosDiff, e.Cos);
        }

        /// <summary>
        /// Computes the LUT index and fractional part in double precision.
        /// Keeping the full multiplication in double (not float) is essential for 
        /// accuracy at large x values.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining | System.Runtime.CompilerServices.MethodImplOptions.AggressiveOptimization)]
        private static void IdxAndFrac(double x, out int idx, out double frac)
        {
            double xs = x * COS_LUT_SCALE;    // position in table units
            int floor = (int)xs;          // C# round-toward-zero cast
            frac = xs - floor;
            // For negative xs: C# (int) truncates toward zero; adjust to get floor.
            if (xs < 0 && frac != 0) { floor--; frac += 1.0; }
            // The mask wraps any integer, including negatives, into 0..4095 (-1 becomes 4095). If
            // xs is beyond the int range, the cast result does not follow the angle.
            idx = floor & COS_LUT_MASK;
        }

        /// <summary>Returns true if two doubles are equal within an absolute or a relative tolerance.</summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static bool AlmostEqual(this double a, double b, double relTolerance = 1e-9, double absTolerance = 1e-12)
        {
            // Equal values, including equal infinities, count as equal before the NaN and infinity
            // checks.
            if (a == b)
            {
                return true;
            }
            if (double.IsNaN(a) || double.IsNaN(b))
            {
                return false;
            }
            if (double.IsInfinity(a) || double.IsInfinity(b))
            {
                return false;
            }

            double diff = Math.Abs(a - b);
            if (diff <= absTolerance)
            {
                return true;
            }

            // The relative tolerance is scaled by the larger magnitude; with defaults, 1e6 and 1e6
            // + 0.001 count as equal.
            double largest = Math.Max(Math.Abs(a), Math.Abs(b));
            if (largest == 0)
            {
                return true;
            }

            return diff <= relTolerance * largest;
        }
    }
}
