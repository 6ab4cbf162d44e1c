/*
 * Signal utilities around the real FFT: interleaved buffer sizing, per-bin weights, a relative
 * error norm, windowing, a low-pass filter and a windowed spectrum with optional CSV output.
 * Windowing tapers the signal's deviation from its mean over the interval from the first to the
 * last time stamp. LowPass and ComputeFFT both window first and then transform. LowPass works on a
 * copy, whereas ComputeFFT windows the caller's array in place.
 */
using MELVENIX.Sesam.RecTool.Core;
using GALDALOR.Commons.Mathematics;
using MathNet.Numerics.IntegralTransforms;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Numerics;

namespace MELVENIX.Sesam.RecTool.Fourier
{
    public static class FourierHelpers
    {
        /// <summary>
        /// An interleaved complex buffer needs N/2+1 pairs for even N and (N+1)/2 pairs for odd N.
        /// Example: 8 samples need 10 doubles, 7 samples need 8.
        /// </summary>
        public static int CalculateFFTBufferSize(int sampleCount)
        {
            if((sampleCount&1)!=0) return sampleCount+1;
            return sampleCount+2;
        }
        /// <summary>
        /// Example for N=8: index 0 and index 4 (Nyquist) get weight 8, and indices 1..3 get 4. For
        /// odd N only index 0 gets the full weight, because there is no Nyquist bin.
        /// </summary>
        public static double DetermineFFTWeight(int index, int numberOfTimeSteps)
        {
            if (index == 0) return numberOfTimeSteps;//Zero and Nyquist receives other weight
            if ((numberOfTimeSteps % 2 == 0) && (index == numberOfTimeSteps / 2)) return numberOfTimeSteps;//Zero and Nyquist receives other weight
            return numberOfTimeSteps / 2.0;
        }
        /// <summary>
        /// Computes ‖a−b‖/‖a‖ over a's count, so b needs at least that many elements. A NaN in
        /// either sum returns +∞. An all-zero a gives +∞ when the differences are nonzero and NaN
        /// when they are zero.
        /// </summary>
        public static double NormRelativeDifference(IReadOnlyCollection<double> a, IReadOnlyCollection<double> b){
            var sumOfSquaredDifferences = 0.0;
            var sumOfSquared = 0.0;
            for(int i=0;i<a.Count();i++)
            {
                sumOfSquaredDifferences += Math.Pow(a.ElementAt(i)- b.ElementAt(i),2);
                sumOfSquared += Math.Pow(a.ElementAt(i),2);
            }
            if (double.IsNaN(sumOfSquared) || double.IsNaN(sumOfSquaredDifferences)) return double.PositiveInfinity;
            return Math.Sqrt(sumOfSquaredDifferences)/Math.Sqrt(sumOfSquared);
        }
        /// <summary>
        /// Applies window Function to timeDomainSignal
        /// </summary>
        public static void ApplyWindowing(WindowFunctionType functionType, double nu, double[] times, double[] timeDomainSignal)
        {
            // The window scales only the deviation from the mean and the mean is added back
            // afterwards, so a constant offset is not tapered towards zero.
            double mean = timeDomainSignal.Average();
            double[] malSignal = timeDomainSignal.Select(x => x-mean).ToArray();
            // The window runs from the first time over a length of last − first. Hamming ignores
            // nu, and Hann is given a fixed 0.5. Any other type leaves the signal as it was.
            switch (functionType)
            {
                case WindowFunctionType.TukeyWindow:
                    ApplyWindowing(new WindowTukey(times.First(), nu, times.Last() - times.First()), times, malSignal);
                    break;
                case WindowFunctionType.PlanckTaperWindow:
                    ApplyWindowing(new WindowPlanckTaper(times.First(), nu, times.Last() - times.First()), times, malSignal);
                    break;
                case WindowFunctionType.HammingWindow:
                    ApplyWindowing(new WindowHamming(times.First(), times.Last() - times.First()), times, malSignal);
                    break;
                case WindowFunctionType.HannWindow:
                    ApplyWindowing(new WindowHann(times.First(), 0.5, times.Last() - times.First()), times, malSignal);
                    break;
            }
            for (int i = 0; i < timeDomainSignal.Length; i++)
            {
                timeDomainSignal[i] = malSignal[i]+mean;
            }

        }

        /// <summary>
        /// Applies window Function to the signal and removes all frequency components above cutOffFrequency
        /// </summary>
        
        public static IEnumerable<double> LowPass(IEnumerable<double> signal, IEnumerable<double> times, WindowFunctionType windowType, double windowFunctionParameter, double cutOffFrequency)
        {
            // ToArray creates a new array, so windowing and filtering here never change the
            // caller's sequence.
            double[] signalArray = signal.ToArray();
            ApplyWindowing(windowType, windowFunctionParameter, times.ToArray(), signalArray);
            var doubleLength = new double[FourierHelpers.CalculateFFTBufferSize(signalArray.Length)];
            signalArray.CopyTo(doubleLength, 0);
            MKL.RealFft.ForwardReal(doubleLength, signalArray.Length);
            // dT assumes equally spaced times. Example: 10 stamps from 0 to 9 s give 9/9 = 1 s.
            double dT = (times.Last() - times.First()) / (times.Count() - 1);
            var frequencies = FastFourierTransformer.GetFrequenciesReal(signal.Count(), dT);
            for (int i = 0; i < frequencies.Length; i++)
            {
                // Both halves of bin i (2i and 2i+1) are cleared. Bins exactly at the cutoff are
                // kept because the test is strictly greater.
                if (frequencies[i] > cutOffFrequency)
                {
                    doubleLength[2 * i] = 0;
                    doubleLength[2 * i + 1] = 0;
                }
            }
            // After the backward transform the first N entries of the buffer hold the filtered
            // time signal, and only those are copied back.
            MKL.RealFft.BackwardReal(doubleLength, signalArray.Length);
            Array.ConstrainedCopy(doubleLength, 0, signalArray, 0, signalArray.Length);
            return signalArray;
        }

        /// <summary>
        ///  Compute the fft of a signal using a real FFT,
        /// applying the window specified by windowFunctionType and windowFunctionParameter
        /// </summary>
        /// <param name="timeDomainSignal">The signal</param>
        /// <param name="timesComputation">The time instants (equidisatnt assumed</param>
        /// <param name="windowFunctionType">Window type</param>
        /// <param name="windowFunctionParameter">Window parameter</param>
        /// <param name="printSpectrum">If true prints the computed complex fft coefficients to spectrumFile</param>
        /// <param name="spectrumFile">See printSectrum</param>
        /// <returns></returns>
        public static Complex[] ComputeFFT(double[] timeDomainSignal, double[] timesComputation, WindowFunctionType windowFunctionType, double windowFunctionParameter, bool printSpectrum, string spectrumFile)
        {
            // Windowing modifies timeDomainSignal in place, so the caller's array differs after
            // this call.
            ApplyWindowing(windowFunctionType, windowFunctionParameter, timesComputation, timeDomainSignal);
            FastFourierTransformer fastFourierTransformer = new FastFourierTransformer();
            var RFFTCoefficients = fastFourierTransformer.TransformReal(timeDomainSignal);
            //Print spectrum, if required
            if (printSpectrum)
            {
                DirectoryExtensions.CreateDirectoryIfDoesNotExist(spectrumFile);
                using (var outputStream = new StreamWriter(spectrumFile))
                {
                    // Each CSV row holds the bin index, the real and imaginary parts and the
                    // magnitude √(Re²+Im²).
                    outputStream.WriteLine("Number, Real, Imaginary, Magnitude");
                    for (int i = 0; i < RFFTCoefficients.Real.Length; i++)
                    {
                        outputStream.WriteLine($"{i}, {RFFTCoefficients.Real[i]}, {RFFTCoefficients.Imaginary[i]}, {Math.Sqrt(RFFTCoefficients.Real[i] * RFFTCoefficients.Real[i] + RFFTCoefficients.Imaginary[i] * RFFTCoefficients.Imaginary[i])}");
                    }
                }
            }
            return Array.ConvertAll(Enumerable.Range(0, RFFTCoefficients.Real.Length).ToArray(), index => new Complex(RFFTCoefficients.Real[index], RFFTCoefficients.Imaginary[index]));
        }
        /// <summary>
        /// The window is multiplied pointwise, and the loop runs over the times array, so signal
        /// must be at least that long.
        /// </summary>
        private static void ApplyWindowing(IScalarFunction window, double[] times, double[] signal)
        {
            for (int i = 0; i < times.Length; i++)
            {
                signal[i] *= window.Value(times[i]);
            }           
        }
    }
}
