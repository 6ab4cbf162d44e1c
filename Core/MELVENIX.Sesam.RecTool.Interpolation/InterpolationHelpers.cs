/*
 * Builds the frequency-and-heading interpolation used to reconstruct responses. GetSmoothingConfig
 * turns an InterpolationSpecification into an InterpolationSmoothingConfiguration.
 * GetSestraFrequencies and FillValueArray use that configuration to add an extra point below,
 * above or on both sides of the response frequencies, and GetInterpolations feeds the result into
 * MultiSeriesInterpolation. The step factories wrap that in one of two IInterpolator2DInSteps
 * implementations. Headings are handled by periodic wrapping, by sorting with a permutation back
 * to original indices, and by InterpolationPeriodic weights, which GetInterpolationFunction2D
 * blends with per-heading frequency interpolations.
 */
using MELVENIX.Sesam.RecTool.Core;
using GALDALOR.Commons.Mathematics;
using System.Numerics;
using System.Runtime.CompilerServices;

namespace MELVENIX.Sesam.RecTool.Interpolation
{
    public static class InterpolationHelpers
    {
        /// <summary>
        /// This is a helper to project the interpolation grid and the responsed frequency list.
        /// The grid is set and fixed, so that the values are sorted already.
        /// This is not related to the behaviour of the interpolator outside the grid, which is done in another step after this projection. 
        /// </summary>
        /// <param name="allFrequencies">Full list of response frequencies to postprocess.</param>
        /// <param name="firstFrequencyIndexInclusive">First affected frequency</param>
        /// <param name="lastFrequencyIndexInclusive">Last affected frequency</param>
        /// <param name="numberOfRelevantFrequencies">Number of frequencies affected.</param>
        public static void GetRelevantFrequencyIndices(
            double minFrequency,
            double maxFrequency,
            double[] allFrequencies,
            out int firstFrequencyIndexInclusive,
            out int lastFrequencyIndexInclusive,
            out int numberOfRelevantFrequencies)
        {
            // Both searches use the same closed test min ≤ f ≤ max, so the count is the span from
            // the first to the last match and includes any entries between them. For example,
            // allFrequencies = {0.05, 0.2, 0.5, 1.2} with min 0.1 and max 1.0 gives first 1, last
            // 2 and count 2.
            firstFrequencyIndexInclusive = Array.FindIndex(allFrequencies, f => f >= minFrequency && f <= maxFrequency);
            lastFrequencyIndexInclusive = Array.FindLastIndex(allFrequencies, f => f >= minFrequency && f <= maxFrequency);
            // When nothing matches, both searches return -1, and the count is forced to 0 instead
            // of -1 - (-1) + 1 = 1.
            numberOfRelevantFrequencies = firstFrequencyIndexInclusive < 0 ? 0 :
                (lastFrequencyIndexInclusive - firstFrequencyIndexInclusive + 1);
        }

        /// <summary>
        /// Directional waves and headings are periodic, say ti = left value, ti + period = right value
        /// The returned value is a representative of the input in the interval.
        /// Works for any value of t.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static double GetModuloPeriod(double t, double ti, double period)
        {
            // C# % keeps the sign of the dividend, so adding period and taking % again maps any t
            // into [ti, ti + period). For t = -30, ti = 0 and period = 360: -30 % 360 = -30, plus
            // 360 gives 330, and 330 % 360 = 330.
            return ((t - ti) % period + period) % period + ti;
        }

        /// <summary>
        /// Directional waves and headings are periodic, say ti = left value, ti + period = right value
        /// The returned value is a representative of the input in the appropriate interval.
        /// Works assuming only few winds are needed
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static double GetModuloPeriodAssumingOnlyFewWindsNeeded(double t, double period)
        {
            while (t < 0) t += period;
            while (t >= period) t -= period;
            // After the two loops t lies in [0, period). Each step moves t by one whole period, so
            // the cost grows with how far t started outside that range.
            return t;
        }

        /// <summary>
        /// permutation[k] is the original index of the k-th smallest wrapped heading. For headings
        /// {350, -10, 90} the wrapped values are {350, 350, 90}, the permutation is {2, 0, 1} and
        /// the sorted values are {90, 350, 350}. OrderBy is stable, so tied values keep their input
        /// order.
        /// </summary>
        public static void GetSortedWithPermutation(out double[] sortedHeadings, out int[] permutation, IEnumerable<double> headings, double ti = 0.0, double period = 360.0)
        {
            var headingsModPeriod = headings.Select(X => GetModuloPeriod(X, ti, period)).ToList();
            permutation = Enumerable.Range(0, headingsModPeriod.Count).OrderBy(i => headingsModPeriod[i]).ToArray();
            headingsModPeriod.Sort();
            sortedHeadings = headingsModPeriod.ToArray();
        }

        /// <summary>
        /// Derives the smoothing configuration from the response frequencies x, extends x and every
        /// series of y, then precomputes the values at waveComponentFrequencies in the
        /// array-capable interpolator.
        /// </summary>
        public static IInterpolator2DInSteps GetStepInterpolatorFunctionForCPU(double[] x, Complex[][] y, InterpolationSpecification specification, double[] waveComponentFrequencies)
        {
            var config = GetSmoothingConfig(x, specification);
            var sestraExtendedWithLinear = GetInterpolations(x, y, config);
            return new Interpolator2DCartesianFast(sestraExtendedWithLinear, waveComponentFrequencies);
        }

        /// <summary>
        /// Follows the same steps as the CPU factory, but builds the interpolator that supports
        /// scalar evaluation and the heading-major float buffer fill.
        /// </summary>
        public static IInterpolator2DInSteps GetStepInterpolatorFunctionForGPU(double[] x, Complex[][] y, InterpolationSpecification specification, double[] waveComponentFrequencies)
        {
            var config = GetSmoothingConfig(x, specification);
            var sestraExtendedWithLinear = GetInterpolations(x, y, config);
            return new Interpolator2DCartesian(sestraExtendedWithLinear, waveComponentFrequencies);
        }

        /// <summary>
        /// For evaluating basis functions and rigid body force time histories over a frequency range
        /// given the basis function values (y) at the frequency values (x).
        /// Piecewise linear interpolation.
        /// </summary>
        public static Func<double, Complex> GetInterpolationFunction(
            double[] x,
            Complex[] y,
            InterpolationSmoothingConfiguration interpolationSmoothing)
        {
            // The closure always reads series 0, the only series built from y.
            var interpolations = GetInterpolations(x, y, interpolationSmoothing);
            Complex GetValueAt(double frequency) => interpolations.GetValueAt(frequency, 0);
            return GetValueAt;
        }

        public static MultiSeriesInterpolation<Complex>[] GetInterpolations(
            double[] x,
            Complex[][][] y,
            int[] relevantIndices,
            InterpolationSmoothingConfiguration interpolationSmoothing)
        {
            // The result has one slot per entry of y, but only the positions listed in
            // relevantIndices are filled. All other slots stay null.
            var result = new MultiSeriesInterpolation<Complex>[y.Length];
            for (int i = 0; i < relevantIndices.Length; i++)
            {
                result[relevantIndices[i]] =
                    GetInterpolations(x, y[relevantIndices[i]], interpolationSmoothing);
            }
            return result;
        }

        public static Action<double, Complex[]> GetInterpolationFunction2D(
            InterpolationPeriodic interpolationPeriodic,
            MultiSeriesInterpolation<Complex>[] funList,
            double heading,
            int ndofs)
        {
            // The heading is resolved to two bracketing indices and weights once, when the closure
            // is made, so every call reuses that pair. On an exact heading match both indices are
            // equal and the second weight is 0.
            var (item1, item2) = interpolationPeriodic.GetIndicesAndWeights(heading);
            var (index1, weight1) = item1;
            var (index2, weight2) = item2;
            var fun1 = funList[index1];
            var fun2 = funList[index2];
            void GetValues(double frequency, Complex[] values)
            {
                // Both interpolations are moved to this frequency before any GetValue read. values
                // needs at least ndofs entries, and entry i blends series i of the two
                // interpolations.
                fun1.SetInterpolationPoint(frequency);
                fun2.SetInterpolationPoint(frequency);
                for (int i = 0; i < ndofs; i++)
                {
                    values[i] = fun1.GetValue(i) * weight1 + fun2.GetValue(i) * weight2;
                }
            }

            return GetValues;
        }

        public static Action<double, double, Complex[]> GetInterpolationFunction2D(
            InterpolationPeriodic interpolationPeriodic,
            MultiSeriesInterpolation<Complex>[] funList,
            int ndofs)
        {
            void GetValues(double frequency, double heading, Complex[] values)
            {
                // Unlike the fixed-heading overload, the bracketing pair and weights are
                // recomputed on every call from the heading passed in.
                var (item1, item2) = interpolationPeriodic.GetIndicesAndWeights(heading);
                var (index1, weight1) = item1;
                var (index2, weight2) = item2;
                var fun1 = funList[index1];
                var fun2 = funList[index2];
                fun1.SetInterpolationPoint(frequency);
                fun2.SetInterpolationPoint(frequency);
                for (int i = 0; i < ndofs; i++)
                {
                    values[i] = fun1.GetValue(i) * weight1 + fun2.GetValue(i) * weight2;
                }
            }

            return GetValues;
        }

        public static MultiSeriesInterpolation<Complex> GetInterpolations(
            double[] x,
            Complex[] y,
            InterpolationSmoothingConfiguration interpolationSmoothing)
        {
            // With no extension, x and y are used as given. Otherwise x gains the configured bound
            // frequencies and y gains matching end values, so both keep the same length.
            if (!interpolationSmoothing.ExtendLower && !interpolationSmoothing.ExtendUpper)
            {
                return MultiSeriesInterpolation.CreateComplex(x, [y]);
            }
            else
            {
                var xExtended = GetSestraFrequencies(x, interpolationSmoothing);
                var yExtended = new Complex[GetLengthOfInterpolationVector(y.Length, interpolationSmoothing)];
                FillValueArray(y, yExtended, interpolationSmoothing);
                return MultiSeriesInterpolation.CreateComplex(xExtended, [yExtended]);
            }
        }

        public static MultiSeriesInterpolation<Complex> GetInterpolations(
            double[] x,
            Complex[][] y,
            InterpolationSmoothingConfiguration interpolationSmoothing)
        {
            if (!interpolationSmoothing.ExtendLower && !interpolationSmoothing.ExtendUpper)
            {
                return new MultiSeriesInterpolation<Complex>(x, y, new ComplexOperations(), true);
            }
            else
            {
                var xExtended = GetSestraFrequencies(x, interpolationSmoothing);
                var yExtended = new Complex[y.Length][];
                // Each series is extended on its own with the same configuration, so every series
                // ends up as long as xExtended.
                for (int i = 0; i < y.Length; i++)
                {
                    var lenExt = GetLengthOfInterpolationVector(y[i].Length, interpolationSmoothing);
                    yExtended[i] = new Complex[lenExt];
                    FillValueArray(y[i], yExtended[i], interpolationSmoothing);
                }
                return new MultiSeriesInterpolation<Complex>(xExtended, yExtended, new ComplexOperations(), true);
            }
        }

        public static ISet<int> GetIndicesInPeriodicInterpolation(IEnumerable<double> waveDirections, IEnumerable<double> headings)
        {
            // The directions are wrapped into [0, 360) and sorted, with no y values, because only
            // the bracketing indices are needed. The set holds original indices into
            // waveDirections, including both neighbours of each heading, even when one of them has
            // weight 0.
            var interpolationPeriodic = new InterpolationPeriodic(
                waveDirections,
                null,
                360.0);
            return interpolationPeriodic.GetIndices(headings);
        }

        public static void FillValueArray(Complex[] input, Complex[] output, InterpolationSmoothingConfiguration interpolationSmoothing)
        {
            FillValueArray(new Complex(0.0, 0.0), input, output, interpolationSmoothing);
        }

        private static void FillValueArray<T>(
            T zeroValue,
            T[] input,
            T[] output,
            InterpolationSmoothingConfiguration interpolationSmoothing)
        {
            // Output layout is an optional extra value at index 0, then the input copied from
            // outIndex, then an optional extra value at the last index. Sizing output with
            // GetLengthOfInterpolationVector makes these line up. Example: input {a, b, c} with
            // both ends extended, lower smoothened and upper not, gives {0, a, b, c, c}.
            var outIndex = 0;
            if (interpolationSmoothing.ExtendLower)
            {
                outIndex = 1;
            }
            Array.ConstrainedCopy(input, 0, output, outIndex, input.Length);
            if (interpolationSmoothing.ExtendUpper)
            {
                if (interpolationSmoothing.SmoothenUpper)
                {
                    output[^1] = zeroValue;
                }
                else
                {
                    // When not smoothened, the end value repeats the nearest input value, which
                    // gives a constant extension.
                    output[^1] = output[^2];
                }
            }
            if (interpolationSmoothing.ExtendLower)
            {
                if (interpolationSmoothing.SmoothenLower)
                {
                    output[0] = zeroValue;
                }
                else
                {
                    output[0] = output[1];
                }
            }
        }

        public static int GetLengthOfInterpolationVector(int originalLength, InterpolationSmoothingConfiguration configuration)
        {
            // Adds one slot for each extended side, so the result is originalLength,
            // originalLength + 1 or originalLength + 2.
            int result = originalLength;
            if (configuration.ExtendUpper)
            {
                result++;
            }
            if (configuration.ExtendLower)
            {
                result++;
            }
            return result;
        }

        public static double[] GetSestraFrequencies(double[] x, InterpolationSmoothingConfiguration interpolationSmoothing)
        {
            // Without any extension the same array instance is returned.
            if (!interpolationSmoothing.ExtendLower && !interpolationSmoothing.ExtendUpper)
                return x;
            var len = GetLengthOfInterpolationVector(x.Length, interpolationSmoothing);
            var xExtended = new double[len];
            // For x = {0.2, 0.4, 0.6} with lower 0.1 and upper 0.7, both sides extended, the
            // result is {0.1, 0.2, 0.4, 0.6, 0.7}.
            var offset = 0;
            if (interpolationSmoothing.ExtendLower)
            {
                offset = 1;
                xExtended[0] = interpolationSmoothing.LowerFrequency;
            }
            Array.ConstrainedCopy(x, 0, xExtended, offset, x.Length);
            if (interpolationSmoothing.ExtendUpper)
                xExtended[^1] = interpolationSmoothing.UpperFrequency;
            return xExtended;
        }

        public static InterpolationSmoothingConfiguration GetSmoothingConfig(double[] x, InterpolationSpecification specification)
        {
            InterpolationSmoothingConfiguration config;
            config = new InterpolationSmoothingConfiguration();

            // Checked first because every branch below reads x.First() or x.Last().
            if (x.Length == 0)
                throw new Exception("No response frequencies defined.");

            // On each side, constant extension wins over the smoothing flag. The extra point sits
            // at infinity and repeats the end value.
            if (specification.ExtendResponseByConstantBelowSmallestFrequency)
            {
                config.LowerFrequency = double.NegativeInfinity;
                config.SmoothenLower = false;
                config.ExtendLower = true;
            }
            else
            {
                config.SmoothenLower = specification.SmoothenResponseOutsideFrequencyRange;

                if (config.SmoothenLower)
                {
                    CheckHasMoreThanOneFrequency(x);
                    // Places the extra point half the first spacing below x[0], clamped at 0. For
                    // example, x = {0.2, 0.4} gives 0.1, and x = {0.0, 0.4} gives 0.0.
                    config.LowerFrequency = Math.Max(0.0, x.First() - (x[1] - x.First()) / 2.0); //the smallest frequency could potentially be zero.
                    config.ExtendLower = true;
                }
                else
                {
                    config.LowerFrequency = x.First();
                    config.ExtendLower = false;
                }
            }

            if (specification.ExtendResponseByConstantAboveLargestFrequency)
            {
                config.UpperFrequency = double.PositiveInfinity;
                config.SmoothenUpper = false;
                config.ExtendUpper = true;
            }
            else
            {
                config.SmoothenUpper = specification.SmoothenResponseOutsideFrequencyRange;

                if (config.SmoothenUpper)
                {
                    CheckHasMoreThanOneFrequency(x);
                    // Places the extra point half the last spacing above the last frequency; x =
                    // {1.0, 1.2} gives 1.3.
                    config.UpperFrequency = x.Last() + (x.Last() - x[^2]) / 2.0;
                    config.ExtendUpper = true;
                }
                else
                {
                    config.UpperFrequency = x.Last();
                    config.ExtendUpper = false;
                }
            }
            return config;
        }

        private static void CheckHasMoreThanOneFrequency(double[] x)
        {
            // Smoothing needs a spacing, x[1] - x[0] or x[^1] - x[^2], and that takes at least two
            // frequencies.
            if (x.Length < 2)
                throw new Exception(
                    $"Cannot smoothen response curves with only {x.Length} defined response frequency. " +
                    $"Include additional response frequencies during precompute. " +
                    $"If intentionally using only one frequency set SmoothenResponseOutsideFrequencyRange = false for reconstruction.");
        }
    }
}
