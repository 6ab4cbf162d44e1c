/*
 * For each requested frequency inside fun's first-to-last x range, precomputes the values of every
 * series of fun and stores them in a buffer indexed [frequency][series]. Scalar EvaluateCartesian
 * blends two series at one stored frequency, and returns 0 outside the relevant range.
 * FillStepResponseBuffersHeadingMajor copies the buffer into flat float arrays. The buffer is
 * static and per-thread, so an instance reads what the last constructor on the current thread
 * wrote; build and evaluate on the same thread.
 */
using MELVENIX.Sesam.RecTool.Commons;
using MELVENIX.Sesam.RecTool.Core;
using GALDALOR.Commons.Mathematics;
using System.Numerics;

namespace MELVENIX.Sesam.RecTool.Interpolation
{
    public class Interpolator2DCartesian : IInterpolator2DInSteps
    {
        /// <summary>
        /// Shared by every instance on the same thread, not owned per instance.
        /// </summary>
        [ThreadStatic] private static Complex[][] responseBuffer;
        private readonly int numberOfHeadings;
        private readonly int numberOfFrequencies;
        private readonly int lastFrequencyIndexInclusive;
        private readonly int firstFrequencyIndexInclusive;
        private readonly int numberOfRelevantFrequencies;

        public int FirstFrequencyIndexInclusive => firstFrequencyIndexInclusive;
        public int NumberOfRelevantFrequencies => numberOfRelevantFrequencies;
        public bool IsArrayEnabled => throw new NotSupportedException();

        /// <param name="fun">The interpolation function of headings in frequencies.</param>
        /// <param name="frequencies">List of the considered frequencies.</param>
        public Interpolator2DCartesian(
            MultiSeriesInterpolation<Complex> fun,
            double[] frequencies)
        {
            var headings = fun.XValues;
            numberOfHeadings = fun.SeriesCount;
            numberOfFrequencies = frequencies.Length;
            ArrayExtensions.EnsureArray(ref responseBuffer, frequencies.Length, fun.SeriesCount);

            InterpolationHelpers.GetRelevantFrequencyIndices(
                headings[0], headings[^1], frequencies,
                out firstFrequencyIndexInclusive,
                out lastFrequencyIndexInclusive, 
                out numberOfRelevantFrequencies);

            for (int frequencyIndex = firstFrequencyIndexInclusive; frequencyIndex <= lastFrequencyIndexInclusive; frequencyIndex++)
            {
                var buffer = responseBuffer[frequencyIndex];
                fun.GetValuesAt(frequencies[frequencyIndex], buffer);
            }
        }

        public Complex EvaluateCartesian(int frequencyIndex, int index1, int index2, double weight2)
        {
            if (frequencyIndex < FirstFrequencyIndexInclusive || frequencyIndex > lastFrequencyIndexInclusive)
                return 0; //the frequency is not part of the model response sequence/precompute.

            var responseBufferAtFrequency = responseBuffer[frequencyIndex];
            var a = responseBufferAtFrequency[index1];
            var b = responseBufferAtFrequency[index2];
            // Linear blend from series index1 toward index2; a = 1, b = 3 and weight2 = 0.25 give
            // 1 + 2 × 0.25 = 1.5.
            return a + (b - a) * weight2;
        }

        public void EvaluateCartesian(double[] real, double[] imag, int[] indices1, int[] indices2, double[] weight2)
        {
            throw new NotSupportedException();
        }

        public void FillStepResponseBuffersHeadingMajor(float[] real, float[] imag)
        {
            // Each output array needs numberOfHeadings × numberOfFrequencies entries. The entry
            // for (heading h, frequency f) lands at h × numberOfFrequencies + f.
            int counter = 0;
            for (int headingIndex = 0; headingIndex < numberOfHeadings; headingIndex++)
            {
                for (int tfIndex = 0; tfIndex < numberOfFrequencies; tfIndex++)
                {
                    real[counter] = (float)responseBuffer[tfIndex][headingIndex].Real;
                    imag[counter] = (float)responseBuffer[tfIndex][headingIndex].Imaginary;
                    counter++;
                }
            }
        }
    }
}
