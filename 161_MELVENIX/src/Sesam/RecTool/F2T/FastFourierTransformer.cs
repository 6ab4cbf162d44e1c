/*
 * Wraps MathNet's Fourier routines. Transform runs a full complex FFT on a real signal, and
 * TransformReal uses the packed real FFT and splits the result into separate real and imaginary
 * arrays. GetFrequenciesReal gives the non-negative bin frequencies for a record of length T.
 */
using MELVENIX.Sesam.RecTool.Core;
using MathNet.Numerics.IntegralTransforms;
using System;


namespace MELVENIX.Sesam.RecTool.F2T
{
    public class FastFourierTransformer : IFastFourierTransformer
    {
        public (double[] re, double[] im) Transform(double[] timeSignal)
        {
            var re = new double[timeSignal.Length];
            var im = new double[timeSignal.Length];
            // im stays all zeros, so the input is treated as a purely real signal; the output has
            // N complex bins.
            timeSignal.CopyTo(re, 0);

            Fourier.Forward(re, im, FourierOptions.AsymmetricScaling);

            return (re, im);
        }

        public (double[] re, double[] im) TransformReal(double[] timeSignal)
        {
            double[] doubledSignal;
            if (timeSignal.Length % 2 == 0)
            {
                doubledSignal = new double[timeSignal.Length + 2]; // For even number of training samples, the buffer needs size N+2
            }
            else
            {
                doubledSignal = new double[timeSignal.Length + 1]; // For odd number of training samples, the buffer needs size N+1
            }
            timeSignal.CopyTo(doubledSignal, 0);

            Fourier.ForwardReal(doubledSignal, timeSignal.Length, FourierOptions.AsymmetricScaling);

            // Half the buffer length is the bin count: N=15 gives a buffer of 16 and 8 bins.
            double[] re = new double[doubledSignal.Length / 2];
            double[] im = new double[doubledSignal.Length / 2];

            for (int i = 0; i < re.Length; i++)
            {
                re[i] = doubledSignal[2 * i];
                im[i] = doubledSignal[2 * i + 1];
            }

            // For N = 16, the arrays have the size 18 (doubledSignal), 9 (re) and 9 (im).
            return (re, im);
        }

        public static double[] GetFrequenciesReal(int N, double T)
        {
            // Despite its name, dt holds the sample rate N/T, so the bins are 1/T apart; N=8 and
            // T=4 give a step of 0.25 and five kept bins.
            double dt = N / T;
            var scale = Fourier.FrequencyScale(N, dt);
            var frequenciesPos = new double[N % 2 == 0 ? N / 2 + 1 : (N + 1) / 2];
            Array.ConstrainedCopy(scale, 0, frequenciesPos, 0, frequenciesPos.Length);
            return frequenciesPos;
        }
    }
}
