/*
 * Turns wave-component coefficients and frequency-domain response functions into time series. Init
 * must run first: it splits each component's complex coefficient into real and imaginary arrays,
 * keeps the component frequencies, and finds the index range of components whose frequency lies
 * inside the smoothing band. Compute multiplies the coefficients by one interpolated response and
 * runs a full complex inverse transform. AddResponse and AddResponse2D accumulate those products
 * into interleaved real-FFT buffers at 2k and 2k+1. ComputeReal then runs the MKL backward real
 * transform on such a buffer. A per-thread buffer carries the interpolated responses for one
 * frequency.
 */
using MELVENIX.Sesam.RecTool.Commons;
using MELVENIX.Sesam.RecTool.Core;
using MELVENIX.Sesam.RecTool.Interpolation;
using GALDALOR.Commons.Mathematics;
using MathNet.Numerics.IntegralTransforms;
using System;
using System.Numerics;

namespace MELVENIX.Sesam.RecTool.Fourier
{
    public class InverseFastFourierTransformer : IInverseFastFourierTransformer, IFrequencyDomainResponseAccumulator
    {
        /// <summary>
        /// These arrays are parallel and indexed by component k, with the same ordering as
        /// simaFrequencies.
        /// </summary>
        private double[] reSimaCoeff;
        private double[] imSimaCoeff;
        private double[] simaFrequencies;
        /// <summary>
        /// The range is half-open: [firstFrequencyIndex, afterLastFrequencyIndex). If no frequency
        /// lies in the band, the sentinels int.MaxValue and int.MinValue remain, and every loop
        /// over the range runs zero times.
        /// </summary>
        private int firstFrequencyIndex;
        private int afterLastFrequencyIndex;
        /// <summary>
        /// This length is passed to the MKL backward transform in the instance ComputeReal.
        /// </summary>
        private readonly int numberOfTimeSteps;

        /// <summary>
        /// Each thread has its own buffer, sized to the number of coefficient arrays before each
        /// accumulation, so parallel accumulators do not share it.
        /// </summary>
        [ThreadStatic]
        private static Complex[]? interpolationBuffer;

        public InverseFastFourierTransformer(int N)
        {
            this.numberOfTimeSteps = N;
        }

        public int NumberOfTimeSteps { get { return numberOfTimeSteps; } }
        #region Single time series
        /// <summary>
        /// The frequency array is stored by reference, not copied. The coefficient and frequency
        /// arrays must have the same length, and the frequencies must be nondecreasing; otherwise
        /// ArgumentException is thrown.
        /// </summary>
        public void Init(Complex[] waveComponentCoefficients, double[] waveComponentFrequencies, InterpolationSmoothingConfiguration smoothingData)
        {
            this.simaFrequencies = waveComponentFrequencies;

            int N = waveComponentCoefficients.Length;
            if (waveComponentFrequencies.Length != N)
                throw new ArgumentException("The number of wave component frequencies must be the same as the number of wave component coefficients.");

            reSimaCoeff = new double[N];
            imSimaCoeff = new double[N];

            for (int component = 0; component < N; component++)
            {
                var complexValue = waveComponentCoefficients[component];
                reSimaCoeff[component] = complexValue.Real;
                imSimaCoeff[component] = complexValue.Imaginary;
            }

            //Set interpolation parameters

            CheckThatFrequenciesAreMonotonicallyIncreasing(waveComponentFrequencies);

            UpdateInterpolationSmoothingConfiguration(smoothingData);
        }

        public double[] Compute(Complex[] sestraResponses, double[] sestraFrequencies)
        {
            int numHydrodynamicSimaFrequencies = simaFrequencies.Length;
            // These arrays have one entry per component, so this inverse transform has the
            // component count as its length, not NumberOfTimeSteps. Components outside the band
            // stay 0.
            double[] reTimeDomainResult = new double[numHydrodynamicSimaFrequencies];
            double[] imTimeDomainResult = new double[numHydrodynamicSimaFrequencies];

            // A single-series interpolation over the response frequencies, read back as series 0.
            var interpolation = MultiSeriesInterpolation.CreateComplex(sestraFrequencies, new Complex[][] { sestraResponses });

            //Add frequency components:
            for (int k = firstFrequencyIndex; k < afterLastFrequencyIndex; k++)
            {
                var simaFrequency = simaFrequencies[k];
                var response = interpolation.GetValueAt(simaFrequency, 0);
                //Compute (Ik+Ck)*(Re(Y't)+Im(Y't))
                reTimeDomainResult[k] = reSimaCoeff[k] * response.Real - imSimaCoeff[k] * response.Imaginary;
                imTimeDomainResult[k] = reSimaCoeff[k] * response.Imaginary + imSimaCoeff[k] * response.Real;
            }
            // Math.NET's AsymmetricScaling applies the 1/N factor on the inverse transform. Only
            // the real part is returned.
            MathNet.Numerics.IntegralTransforms.Fourier.Inverse(reTimeDomainResult, imTimeDomainResult, FourierOptions.AsymmetricScaling);
            return reTimeDomainResult;
        }
        #endregion Single time series
        #region Multiple time series
        /// <summary>
        /// The single response is wrapped as one series with one coefficient array, so both
        /// overloads share the same path.
        /// </summary>
        public void AddResponse(Complex[] sestraResponses, double[] sestraFrequencies, double[] coefficients, InterpolationSmoothingConfiguration smoothingData)
        {
            AddResponse(new Complex[][] { sestraResponses }, sestraFrequencies, new double[][] { coefficients }, smoothingData);
        }
        /// <summary>
        /// Coefficient array col receives response series col, so the two must be in the same order
        /// and of equal count. Products are added to the existing values, so several responses can
        /// be summed into the same buffers before ComputeReal.
        /// </summary>
        public void AddResponse(Complex[][] sestraResponses, double[] sestraFrequencies, double[][] coefficients, InterpolationSmoothingConfiguration smoothingData)
        {
            var interpolation = InterpolationHelpers.GetInterpolations(sestraFrequencies, sestraResponses, smoothingData);
            int numCoefficients = coefficients.Length;
            ArrayExtensions.EnsureArrayExact(ref interpolationBuffer, numCoefficients);

            for (int k = firstFrequencyIndex; k < afterLastFrequencyIndex; k++)
            {
                var simaFrequency = simaFrequencies[k];
                interpolation.GetValuesAt(simaFrequency, interpolationBuffer);
                AddToCoefficients(k, coefficients, interpolationBuffer!);
            }
        }
        #endregion Multiple time series
        #region 2d interpolator
        /// <summary>
        /// Sets adds the 2d response to the coefficients. The interpolation method provides all the response for a given frequency
        /// the interpolator indexes must be in the same order as the coefficients set - otherwise the array can be scrambled
        /// </summary>
        /// <param name="coefficients"></param>
        /// <param name="interpolatorFunction"></param>
        /// <param name="disregardSmoothingConfiguration"></param>
        public void AddResponse2D(double[][] coefficients, Action<double, Complex[]> interpolatorFunction, bool disregardSmoothingConfiguration= false)
        {
            int numCoefficients = coefficients.Length;
            ArrayExtensions.EnsureArrayExact(ref interpolationBuffer, numCoefficients);
            // When disregardSmoothingConfiguration is true, every component is used, including
            // those outside the smoothing band.
            var start = disregardSmoothingConfiguration ? 0 : firstFrequencyIndex;
            var end = disregardSmoothingConfiguration ? simaFrequencies.Length : afterLastFrequencyIndex;

            for (int k = start; k < end; k++)
            {
                var simaFrequency = simaFrequencies[k];
                interpolatorFunction.Invoke(simaFrequency, interpolationBuffer!);
                AddToCoefficients(k, coefficients, interpolationBuffer!);
            }
        }
        /// <summary>
        /// Adds a 2D response from an interpolation function that uses the wave frequencies (using sima frequencies)
        /// heading deg calculations are based on the interpolation wave frequencies, adding the headings in the time series/sima model
        /// rather than the headings in the transfer functions
        /// </summary>
        /// <param name="coefficients"></param>
        /// <param name="interpolatorFunction"></param>
        /// <param name="headingsDeg"></param>
        public void AddResponse2D(double[][] coefficients, Action<double, double, Complex[]> interpolatorFunction, double[] headingsDeg)
        {
            int numCoefficients = coefficients.Length; 
            ArrayExtensions.EnsureArrayExact(ref interpolationBuffer, numCoefficients);
            // headingsDeg is indexed by component k, so it needs an entry for every index up to
            // afterLastFrequencyIndex − 1.
            var start = firstFrequencyIndex;
            var end = afterLastFrequencyIndex;
            for (int k = start; k < end; k++)
            {
                var simaFrequency = simaFrequencies[k];
                interpolatorFunction.Invoke(simaFrequency,headingsDeg[k], interpolationBuffer!);
                AddToCoefficients(k, coefficients, interpolationBuffer!);
            }
        }
        #endregion 2d interpolator

        /// <summary>
        /// The interleaved buffer is transformed in place, so it must be sized for N samples as
        /// CalculateFFTBufferSize gives.
        /// </summary>
        public static void ComputeReal(int N, double[] coefficients)
        {
            MKL.RealFft.BackwardReal(coefficients, N);
        }
        public void ComputeReal(Complex[] sestraResponses, double[] sestraFrequencies, double[] coefficients, InterpolationSmoothingConfiguration smoothingData)
        {
            int numHydrodynamicSimaFrequencies = simaFrequencies.Length;
            // Clearing first means only this response contributes, unlike AddResponse, which
            // accumulates.
            Array.Clear(coefficients);

            var interpolationFunction = InterpolationHelpers.GetInterpolationFunction(sestraFrequencies, sestraResponses, smoothingData);

            //Add frequency components:
            for (int k = firstFrequencyIndex; k < afterLastFrequencyIndex; k++)
            {
                var simaFrequency = simaFrequencies[k];
                AddToCoefficients(k, coefficients, interpolationFunction(simaFrequency));
            }
            MKL.RealFft.BackwardReal(coefficients, this.numberOfTimeSteps);
        }
        /// <summary>
        /// Both band limits are inclusive: a frequency equal to LowerFrequency or UpperFrequency
        /// counts as inside.
        /// </summary>
        private bool OutsideFrequencyRange(double frequency, InterpolationSmoothingConfiguration interpolationSmoothingData)
        {
            if (frequency < interpolationSmoothingData.LowerFrequency)
                return true;
            if (frequency > interpolationSmoothingData.UpperFrequency)
                return true;
            return false;
        }

        private void AddToCoefficients(int k, double[][] allCoefficients, Complex[] allResponse)
        {
            for (int col = 0; col < allCoefficients.Length; col++)
            {
                var coefficients = allCoefficients[col];
                var response = allResponse[col];
                AddToCoefficients(k, coefficients, response);
            }
        }

        /// <summary>
        /// Component k is written to FFT bin k, using the interleaved layout (real at 2k, imaginary
        /// at 2k+1), so the buffer needs at least 2·afterLastFrequencyIndex entries.
        /// </summary>
        private void AddToCoefficients(int k, double[] coefficients, Complex response)
        {
            //Compute (Ik+Ck)*(Re(Y't)+Im(Y't))
            coefficients[2 * k] += reSimaCoeff[k] * response.Real - imSimaCoeff[k] * response.Imaginary;
            coefficients[2 * k + 1] += reSimaCoeff[k] * response.Imaginary + imSimaCoeff[k] * response.Real;
        }

        /// <summary>
        /// Equal neighbouring frequencies pass; only a strict decrease throws.
        /// </summary>
        private void CheckThatFrequenciesAreMonotonicallyIncreasing(double[] waveComponentFrequencies)
        {
            for (int i = 1; i < waveComponentFrequencies.Length; i++)
            {
                if (waveComponentFrequencies[i] < waveComponentFrequencies[i - 1])
                    throw new ArgumentException($"The wave component frequencies must be non-decreasing, but frequency at index {i} ({waveComponentFrequencies[i]}) is smaller than the previous one ({waveComponentFrequencies[i - 1]}).");
            }
        }

        private void UpdateInterpolationSmoothingConfiguration(InterpolationSmoothingConfiguration smoothingData)
        {
            // Find min and max wave component frequency index where data should be interpolated.
            var numHydrodynamicSimaFrequencies = this.simaFrequencies.Length;
            firstFrequencyIndex = int.MaxValue;
            afterLastFrequencyIndex = int.MinValue;
            for (int k = 0; k < numHydrodynamicSimaFrequencies; k++)
            {
                var simaFrequency = simaFrequencies[k];
                if (OutsideFrequencyRange(simaFrequency, smoothingData))
                {
                    // Because Init has checked that the frequencies are nondecreasing, the in-band
                    // components form one contiguous run, and the first out-of-band frequency
                    // after that run ends the search.
                    if (firstFrequencyIndex != int.MaxValue)
                        break; // No need to continue looping indices, since the rest will be outside the frequency range.
                }
                else
                {
                    if (firstFrequencyIndex == int.MaxValue)
                        firstFrequencyIndex = k;

                    afterLastFrequencyIndex = k + 1;
                }
            }
        }
    }
}
