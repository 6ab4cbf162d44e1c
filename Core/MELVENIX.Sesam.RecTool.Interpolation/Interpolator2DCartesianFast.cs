/*
 * Precomputes series values like Interpolator2DCartesian, but stores them in two per-thread
 * buffers indexed [series][frequency], one for real parts and one for imaginary parts. Consecutive
 * frequencies of one series are therefore contiguous. The array EvaluateCartesian walks the
 * relevant frequency range, groups consecutive frequencies that share the same pair of series
 * indices, and blends each group as whole spans through TensorUtilities.LinearInterpolation. The
 * scalar evaluation and the heading-major fill throw. The buffers are static and per-thread, so
 * construction and evaluation belong on the same thread.
 */
using MELVENIX.Sesam.RecTool.Commons;
using MELVENIX.Sesam.RecTool.Core;
using GALDALOR.Commons.Mathematics;
using System.Numerics;
using System.Runtime.CompilerServices;

namespace MELVENIX.Sesam.RecTool.Interpolation
{
    public class Interpolator2DCartesianFast : IInterpolator2DInSteps
    {
        /// <summary>
        /// Scratch space that receives every series at one frequency before the values are split
        /// into the real and imaginary buffers.
        /// </summary>
        [ThreadStatic] private static Complex[] tmpBuffer;
        [ThreadStatic] private static double[][] responseBufferReal;
        [ThreadStatic] private static double[][] responseBufferImag;

        private readonly int lastFrequencyIndexInclusive;
        private readonly int firstFrequencyIndexInclusive;
        private readonly int numberOfRelevantFrequencies;
        private readonly int numberOfFrequencies;
        public bool IsArrayEnabled => true;
        public int FirstFrequencyIndexInclusive => firstFrequencyIndexInclusive;
        public int NumberOfRelevantFrequencies => numberOfRelevantFrequencies;
        /// <param name="fun">The interpolation function of headings in frequencies.</param>
        /// <param name="frequencies">List of the considered frequencies.</param>
        public Interpolator2DCartesianFast(
            MultiSeriesInterpolation<Complex> fun,
            double[] frequencies)
        {
            var numberOfHeadings = fun.SeriesCount;
            numberOfFrequencies = frequencies.Length;
            ArrayExtensions.EnsureArray(ref responseBufferReal, numberOfHeadings, numberOfFrequencies);
            ArrayExtensions.EnsureArray(ref responseBufferImag, numberOfHeadings, numberOfFrequencies);
            var headings = fun.XValues;
            ArrayExtensions.EnsureArrayAtLeast(ref tmpBuffer, numberOfHeadings);
            InterpolationHelpers.GetRelevantFrequencyIndices(
                headings[0], headings[^1], frequencies,
                out firstFrequencyIndexInclusive,
                out lastFrequencyIndexInclusive,
                out numberOfRelevantFrequencies);

            for (int frequencyIndex = firstFrequencyIndexInclusive; frequencyIndex <= lastFrequencyIndexInclusive; frequencyIndex++)
            {
                // Transposes from the frequency-at-a-time result into series-major rows, so that
                // later spans over frequency are contiguous.
                fun.GetValuesAt(frequencies[frequencyIndex], tmpBuffer);
                for (int headingIndex = 0; headingIndex < numberOfHeadings; headingIndex++)
                {
                    responseBufferReal[headingIndex][frequencyIndex] = tmpBuffer[headingIndex].Real;
                    responseBufferImag[headingIndex][frequencyIndex] = tmpBuffer[headingIndex].Imaginary;
                }
            }
        }
        
        /// <summary>
        /// All argument arrays are indexed by absolute frequency index and must reach
        /// lastFrequencyIndexInclusive. Only entries in the relevant range are written; the rest of
        /// real and imag stay as they were.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        public void EvaluateCartesian(double[] real, double[] imag, int[] indices1, int[] indices2, double[] weight2)
        {
            var tfIndex0 = firstFrequencyIndexInclusive;
            while (tfIndex0 <= lastFrequencyIndexInclusive)
            {
                var index10 = indices1[tfIndex0];
                var index20 = indices2[tfIndex0];
                var tfIndex1 = tfIndex0;
                // Advances tfIndex0 to one past the run of frequencies with the same index pair.
                // For example, indices1 = {2, 2, 3} and indices2 = {5, 5, 4} starting at 0 give a
                // run 0..1, then a run 2..2.
                for (
                    tfIndex0++;
                    tfIndex0 <= lastFrequencyIndexInclusive
                        && indices1[tfIndex0] == index10
                        && indices2[tfIndex0] == index20;
                    tfIndex0++) { }

                // Run length, at least 1, because the first frequency of a run always belongs to
                // it.
                var tfIndex2 = tfIndex0 - tfIndex1;

                var tensorSlice2 = responseBufferReal[index10].AsSpan(tfIndex1, tfIndex2);
                var tensorSlice1 = responseBufferImag[index10].AsSpan(tfIndex1, tfIndex2);
                var tensorSlice2it2 = responseBufferReal[index20].AsSpan(tfIndex1, tfIndex2);
                var tensorSlice1it2 = responseBufferImag[index20].AsSpan(tfIndex1, tfIndex2);
                var tensorSlice2out = real.AsSpan(tfIndex1, tfIndex2);
                var tensorSlice1out = imag.AsSpan(tfIndex1, tfIndex2);
                var weightSlice = weight2.AsSpan(tfIndex1, tfIndex2);

                // Real and imaginary parts are blended separately with the same per-frequency
                // weights, from series index10 toward index20.
                TensorUtilities.LinearInterpolation(tensorSlice2, tensorSlice2it2, weightSlice, tensorSlice2out, tensorSlice2.Length);
                TensorUtilities.LinearInterpolation(tensorSlice1, tensorSlice1it2, weightSlice, tensorSlice1out, tensorSlice1.Length);
            }
        }

        public Complex EvaluateCartesian(int frequencyIndex, int index1, int index2, double weight2)
        {
            throw new NotSupportedException();
        }

        public void FillStepResponseBuffersHeadingMajor(float[] real, float[] imag)
        {
            throw new NotSupportedException();
        }
    }
}
