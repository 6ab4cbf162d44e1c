/*
 * Forward FFT helpers. Transform runs a full complex Math.NET transform on a copy of the signal.
 * TransformReal pads the signal into an interleaved buffer, runs the MKL real transform and splits
 * the result into real and imaginary arrays, one entry per nonnegative-frequency bin.
 * GetFrequenciesReal returns the frequencies that belong to those bins.
 */
using MELVENIX.Sesam.RecTool.Core;
using MathNet.Numerics.IntegralTransforms;
using System;
using System.Collections.Generic;

namespace MELVENIX.Sesam.RecTool.Fourier
{
    public class FastFourierTransformer : IFastFourierTransformer
    {
        public (double[] Real, double[] Imaginary) Transform(double[] timeSignal)
        {
            // Math.NET's Forward works in place on both arrays, so copying into new arrays leaves
            // the caller's signal unchanged.
            var doubleLength = new double[timeSignal.Length];
            var imaginary = new double[timeSignal.Length];
            timeSignal.CopyTo(doubleLength, 0);
            MathNet.Numerics.IntegralTransforms.Fourier.Forward(doubleLength, imaginary, FourierOptions.AsymmetricScaling);
            return (doubleLength, imaginary);
        }
        public (double[] Real, double[] Imaginary) TransformReal(double[] timeSignal)
        {
            // The padding matches FourierHelpers.CalculateFFTBufferSize. Example: N=8 gives a
            // 10-element buffer and so 5 complex values; N=7 gives 8 elements and 4 values.
            var doubleLength2 = timeSignal.Length % 2 == 0 ? new double[timeSignal.Length + 2] : new double[timeSignal.Length + 1];
            timeSignal.CopyTo(doubleLength2, 0);
            MKL.RealFft.ForwardReal(doubleLength2, timeSignal.Length);
            var real = new double[doubleLength2.Length / 2];
            var imaginary = new double[doubleLength2.Length / 2];
            // The buffer holds bin k's real part at 2k and its imaginary part at 2k+1; this loop
            // separates them.
            for (int index = 0; index < real.Length; ++index)
            {
                real[index] = doubleLength2[2 * index];
                imaginary[index] = doubleLength2[2 * index + 1];
            }
            return (real, imaginary);
        }
        public static double[] GetFrequenciesReal(int N, double dT)
        {
            double samplingFrequency = 1.0 / dT;
            var freqs = MathNet.Numerics.IntegralTransforms.Fourier.FrequencyScale(N, samplingFrequency);
            // Math.NET's FrequencyScale lists 0 and the positive frequencies first, so the first
            // N/2+1 (even N) or (N+1)/2 (odd N) entries are copied. Example: N=8, dT=0.1 s gives
            // 0, 1.25, 2.5, 3.75 and 5 Hz.
            int sizeOfResult = N % 2 == 0 ? N / 2 + 1 : (N + 1) / 2;
            var result = new double[sizeOfResult];
            Array.ConstrainedCopy(freqs, 0, result, 0, result.Length);
            return result;
        }
    }
}
