/*
 * Frequency-to-time support routines: they build frequency-domain interpolators over one frequency
 * grid or over a frequency grid paired with a periodic direction grid, window and low-pass time
 * signals, and convert between sample counts, FFT buffer sizes and frequency steps.
 * GetSmoothingConfig yields the config that GetSestraFrequencies, FillValueArray and
 * GetLengthOfInterpolationVector must all share, so that the extended abscissae and values stay
 * equal in length. The FFT work uses MathNet's in-place real transform on packed re/im pairs with
 * asymmetric scaling, so forward then inverse restores the amplitude.
 */
using MELVENIX.Sesam.RecTool.Core;
using GALDALOR.Commons.Mathematics;
using MathNet.Numerics.IntegralTransforms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;

namespace MELVENIX.Sesam.RecTool.F2T
{
    public static class F2THelpers
    {
        /// <summary>
        /// Sizes the work array for MathNet's in-place real FFT, which holds N/2+1 complex bins for
        /// even N or (N+1)/2 for odd N as interleaved re/im pairs; N=16 gives 18 doubles (9 bins)
        /// and N=15 gives 16 (8 bins).
        /// </summary>
        public static int GetBufferSizeFromNumberOfSamples(int N)
        {
            if (N % 2 != 0)
            {
                return N + 1; // For odd number of training samples, the buffer needs size N+1
            }

            return N + 2; // For even number of training samples, the buffer needs size N+2
        }
            
        /// <summary>
        /// Zip stops at the shorter array, so the result has the shorter of the two lengths.
        /// </summary>
        public static Complex[] GetFromReIm(double[] re, double[] im)
        {
            return re.Zip(im, (r, i) => new Complex(r, i)).ToArray();
        }

        /// <summary>
        /// Symmetric relative difference, at most 2 by the triangle inequality; a=1, b=3 gives
        /// 2·2/4 = 1. When both magnitudes are below threshold, the plain absolute difference is
        /// returned instead.
        /// </summary>
        public static double RelativeError(double a, double b, double threshold)
        {
            if (Math.Abs(a) + Math.Abs(b) < threshold)
                return Math.Abs(a - b);

            return 2 * Math.Abs(a - b) / (Math.Abs(a) + Math.Abs(b));
            // Chosen over Math.Abs(a / b - 1) to prevent division by zero errors.
        }

        /// <summary>
        /// Computes ‖a−b‖₂ / ‖a‖₂, with the norm taken relative to a only; b needs at least as many
        /// elements as a, and any extra elements of b are ignored. If a is all zeros the division
        /// gives infinity, or NaN when a and b are both all zeros or empty.
        /// </summary>
        public static double NormRelativeDifference(IEnumerable<double> a, IEnumerable<double> b)
        {
            double aa = 0;
            double bb = 0;

            for (int i = 0; i < a.Count(); i++)
            {
                aa += Math.Pow(a.ElementAt(i) - b.ElementAt(i), 2);
                bb += Math.Pow(a.ElementAt(i), 2);
            }

            // A NaN in either input spreads into the sums and is reported here as positive
            // infinity rather than NaN.
            if (double.IsNaN(bb) || double.IsNaN(aa))
                return double.PositiveInfinity;

            return Math.Sqrt(aa) / Math.Sqrt(bb);
        }

        /// <summary>
        /// Builds two interpolations that share one abscissa grid, such as real and imaginary
        /// parts. With no extension requested, x is used as given; otherwise x and both value
        /// arrays gain the extra end points described by smoothing.
        /// </summary>
        public static (Interpolation, Interpolation) GetInterpolations(double[] x, double[] y1, double[] y2, GALDALOR.Commons.Mathematics.InterpolationMethod method, SmoothingConfig smoothing)
        {
            if (! smoothing.extendLower && ! smoothing.extendUpper)
            {
                return (
                    new Interpolation(x, y1, method),
                    new Interpolation(x, y2, method)
                    );
            }

            // newX and the value arrays both get their length from GetLengthOfInterpolationVector,
            // so the points stay paired.
            var newX = GetSestraFrequencies(x, smoothing);
            int numberOfFrequencies = GetLengthOfInterpolationVector(y1.Length, smoothing);
            double[] extendedY1 = new double[numberOfFrequencies];
            double[] extendedY2 = new double[numberOfFrequencies];

            FillValueArray(y1, extendedY1, smoothing);
            FillValueArray(y2, extendedY2, smoothing);

            return (
                new Interpolation(newX, extendedY1, method),
                new Interpolation(newX, extendedY2, method)
                );
        }
        
        /// <summary>
        /// This function creates two interpolations, for cartesian and 
        /// trigonometric representation of the data. Set polarCoordinates 
        /// true if data is trigonometric and on x,y representation.
        /// Set polarCoordinates false if data is cartesian and represent
        /// all coordinates on x,y,
        /// The result will be returned in trigonometric form
        /// (amplitude, phaseAngle)
        /// </summary>
        public static Func<double, Complex> GetInterpolationFunction(double[] x, double[] yReal , double[] yImag, GALDALOR.Commons.Mathematics.InterpolationMethod method, bool polarCoordinates, SmoothingConfig smoothing)
        {
            if (polarCoordinates)
            {
                //for polar coordinates, use interpolation in polar form
                //it will interpolate yReal as re, and yImag as im
                //performing the output as trigonometric
                return InterpolationPolar.CreateComplexInterpolator(x, yReal, yImag, method, smoothing);
            }
            //for cartesian coordinates, perform regular function
            //and convert output to polar
            else
            {
                // The closure captures both interpolations and evaluates them at the same
                // frequency, packing the two results as the real and imaginary parts of a Complex.
                var interpolations = GetInterpolations(x, yReal, yImag, method, smoothing);
                return 
                    (double frequency) => 
                    { 
                        return new Complex(
                            interpolations.Item1.GetValueAt(frequency), 
                            interpolations.Item2.GetValueAt(frequency));
                    };
            }
        }
        /// <summary>
        /// Each row of re/im is turned into amplitude and phase before the vector interpolator over
        /// x is built; y is then handed to the stepwise 2D interpolator together with it.
        /// </summary>
        public static Interpolator2DInSteps GetStepInterpolatorFunction(
            double[] x, 
            double[] y, 
            double[][] re, 
            double[][] im,
            InterpolationSpecification specification)
        {
            int numx = re.Length;
            var reim = GetAsPolar(re,im);
            var interp = new InterpolationPolarVector(
                                x,
                                reim.Item1,
                                reim.Item2,
                                specification.ExtendResponseByConstantBelowSmallestFrequency,
                                specification.ExtendResponseByConstantAboveLargestFrequency);
            var interp2D = new Interpolator2DInSteps(interp, y);
            return interp2D;
        }
        
        /// <summary>
        /// This function creates two interpolations, for cartesian and 
        /// trigonometric representation of the data. Set polarCoordinates 
        /// true if data is trigonometric and on x,y representation.
        /// Set polarCoordinates false if data is cartesian and represent
        /// all coordinates on x,y,
        /// The result will be returned in trigonometric form
        /// (amplitude, phaseAngle)
        /// </summary>
        public static Func<(double, double), Complex> GetInterpolationFunction2D(double[] x, double[] y, double[][] re, double[][] im, GALDALOR.Commons.Mathematics.InterpolationMethod method, bool polarCoordinates, SmoothingConfig smoothing)
        {
            int numx = re.Length;
            // Only GetIndicesAndWeights is used on this object, so no y values are given.
            // Direction values are wrapped into [0, 360), and the indices returned are positions
            // in the unsorted y, so they index funList, which is built in the same order as y and
            // the rows of re/im.
            var periodicInterpolation = new InterpolationPeriodic(y, null, 0, 360);
            
            if (polarCoordinates)
            {
                //for polar coordinates, use interpolation in polar form
                //it will interpolate yReal as re, and yImag as im
                //performing the output as trigonometric
                
                var funList = new Func<double, (double, double)>[numx];
                for (int i = 0; i < numx;i++)
                {
                    // Row i of re/im is the response at direction y[i] over the frequency grid x.
                    funList[i] = InterpolationPolar.CreateComplexInterpolatorPolarOutput(x, re[i], im[i], method, smoothing);
                }
                return
                of =>
                {
                    // The tuple's first element is the frequency and its second the direction. At
                    // an exact grid direction both indices are equal and the second weight is 0,
                    // so v2 has no effect.
                    var indexW = periodicInterpolation.GetIndicesAndWeights(of.Item2);
                    var v1 = funList[indexW.Item1.index](of.Item1);
                    var v2 = funList[indexW.Item2.index](of.Item1);
                    var interpPolar = InterpolationPolar.InterpolatePolar(v1.Item1, v1.Item2, v2.Item1, v2.Item2, indexW.Item2.weight);
                    return interpPolar;
                };
            }
            //for cartesian coordinates, perform regular function
            //and convert output to polar
            else
            {
                var funList = new (Interpolation re, Interpolation im)[numx];
                for (int i = 0; i < numx; i++)
                {
                    funList[i] = GetInterpolations(x, re[i], im[i], method, smoothing);
                }

                return
                    of =>
                    {
                        var indexW = periodicInterpolation.GetIndicesAndWeights(of.Item2);
                        // Real and imaginary parts are blended linearly with weights that sum to
                        // 1; a direction of 45 between grid directions 0 and 90 weights each row
                        // 0.5.
                        var re = funList[indexW.Item1.index].re.GetValueAt(of.Item1) * indexW.Item1.weight +
                                 funList[indexW.Item2.index].re.GetValueAt(of.Item1) * indexW.Item2.weight;
                        var im = funList[indexW.Item1.index].im.GetValueAt(of.Item1) * indexW.Item1.weight +
                                 funList[indexW.Item2.index].im.GetValueAt(of.Item1) * indexW.Item2.weight;
                        var vv = new Complex(re, im);
                        return vv;
                    };
            }
        }

        /// <summary>
        /// output must be input.Length plus one for each extended end. A smoothed end is set to 0
        /// and a plain extended end repeats the nearest copied value; input [2,3] with both ends
        /// extended and only the upper end smoothed gives [2,2,3,0].
        /// </summary>
        public static void FillValueArray(double[] input, double[] output, SmoothingConfig smoothing)
        {
            int initialInsertIndex = 0;

            if (smoothing.extendLower)
            {
                initialInsertIndex = 1;
            }

            // When extendLower is set, the copy starts at index 1 so that slot 0 is left for the
            // new lower point. ConstrainedCopy throws without writing anything if output is too
            // short.
            Array.ConstrainedCopy(input, 0, output, initialInsertIndex, input.Length);

            if (smoothing.extendUpper)
            {
                if (smoothing.smoothenUpper)
                {
                    output[output.Length - 1] = 0;
                }
                else
                {
                    // Index Length−2 is the last copied input value, because the final slot is the
                    // appended point.
                    output[output.Length - 1] = output[output.Length - 2];
                }
            }

            if (smoothing.extendLower)
            {
                if (smoothing.smoothenLower)
                {
                    output[0] = 0;
                }
                else
                {
                    output[0] = output[1];
                }
            }
        }

        /// <summary>
        /// With no extension the same array instance is returned, not a copy. Otherwise
        /// lowerFrequency is put in front and upperFrequency appended: x=[0.1,0.2,0.3] with bounds
        /// 0.05 and 0.35 gives [0.05,0.1,0.2,0.3,0.35]. upperFrequency can be +∞ when it comes from
        /// GetSmoothingConfig.
        /// </summary>
        public static double[] GetSestraFrequencies(double[] x, SmoothingConfig smoothing)
        {
            if (!smoothing.extendLower && !smoothing.extendUpper)
            {
                return x;
            }

            double[] newX = new double[GetLengthOfInterpolationVector(x.Length, smoothing)];

            int initialInsertIndex = 0;

            if (smoothing.extendLower)
            {
                initialInsertIndex = 1;
                newX[0] = smoothing.lowerFrequency;
            }


            Array.ConstrainedCopy(x, 0, newX, initialInsertIndex, x.Length);

            if (smoothing.extendUpper)
            {
                newX[newX.Length - 1] = smoothing.upperFrequency;
            }

            return newX;
        }

        public static GALDALOR.Commons.Mathematics.InterpolationMethod GetInterpolationMethod(int interpolationOrderFrequency)
        {
            // Only orders 1 and 3 are mapped; any other value reaches the ArgumentException.
            switch (interpolationOrderFrequency)
            {
                case 1:
                    return GALDALOR.Commons.Mathematics.InterpolationMethod.Linear;
                case 3:
                    return GALDALOR.Commons.Mathematics.InterpolationMethod.Cubic;
            }

            throw new ArgumentException("Interpolation order must be 1 or 3.");
        }

        /// <summary>
        /// This applies a windowing effect to the time signal. The mean value of the signal is retained.
        /// </summary>
        /// <param name="functionType"></param>
        /// <param name="nu"></param>
        /// <param name="times"></param>
        /// <param name="timeDomainSignal"></param>
        public static void ApplyWindowing(WindowFunctionType functionType, double nu, double[] times, double[] timeDomainSignal)
        {
            // The mean is taken out first so the window tapers only the fluctuation, then added
            // back, which keeps the mean of the output unchanged. Every window runs from
            // times.First() to times.Last(); nu is used only by Tukey and Planck taper, and Hann
            // always receives 0.5. An empty signal throws from Average.
            double mean = timeDomainSignal.Average();
            double[] offsetTimeDomainSignal = timeDomainSignal.Select(x => (x - mean)).ToArray();

            switch (functionType)
            {
                case WindowFunctionType.Tukey:
                    ApplyWindowing(new WindowTukey(times.First(), nu, times.Last() - times.First()), times, offsetTimeDomainSignal);
                    break;
                case WindowFunctionType.PlanckTaper:
                    ApplyWindowing(new WindowPlanckTaper(times.First(), nu, times.Last() - times.First()), times, offsetTimeDomainSignal);
                    break;
                case WindowFunctionType.Hamming:
                    ApplyWindowing(new WindowHamming(times.First(), times.Last() - times.First()), times, offsetTimeDomainSignal);
                    break;
                case WindowFunctionType.Hann:
                    ApplyWindowing(new WindowHann(times.First(), 0.5, times.Last() - times.First()), times, offsetTimeDomainSignal);
                    break;
            }

            // For a type not covered by the switch, no window is applied and the loop restores the
            // signal from the offset copy.
            for (int i = 0; i < timeDomainSignal.Length; i++)
            {
                timeDomainSignal[i] = offsetTimeDomainSignal[i] + mean;
            }
        }

        /// <summary>
        /// Each end of the frequency range gets one of three cases, and constant extension takes
        /// precedence over smoothing. Constant extension reaches down to 0 or up to +∞ and repeats
        /// the edge value. Smoothing adds a point half a grid step outside, whose value
        /// FillValueArray later sets to 0. Otherwise the end is left as it is.
        /// </summary>
        public static SmoothingConfig GetSmoothingConfig(double[] x, InterpolationSpecification specification)
        {
            SmoothingConfig config = new SmoothingConfig();

            if (specification.ExtendResponseByConstantBelowSmallestFrequency)
            {
                config.lowerFrequency = 0;
                config.smoothenLower = false;
                config.extendLower = true;
            }
            else
            {
                config.smoothenLower = specification.SmoothenResponseOutsideFrequencyRange;
                if (config.smoothenLower)
                {
                    // Half of the first step below x.First(), clamped at 0: x=[0.1,0.3,…] gives
                    // max(0, 0.1−0.1) = 0.
                    config.lowerFrequency = Math.Max(0, x.First() - (x[1] - x.First()) / 2);
                    config.extendLower = true;
                }
                else
                {
                    config.lowerFrequency = x.First();
                    config.extendLower = false;
                }

            }

            if (specification.ExtendResponseByConstantAboveLargestFrequency)
            {
                config.upperFrequency = double.PositiveInfinity;
                config.smoothenUpper = false;
                config.extendUpper = true;
            }
            else
            {
                config.smoothenUpper = specification.SmoothenResponseOutsideFrequencyRange;
                if (config.smoothenUpper)
                {
                    // Half of the last step above x.Last(): a grid ending …,0.9,1.0 gives 1.05.
                    config.upperFrequency = x.Last() + (x.Last() - x[x.Length - 2]) / 2;
                    config.extendUpper = true;
                }
                else
                {
                    config.upperFrequency = x.Last();
                    config.extendUpper = false;
                }
            }

            if (config.smoothenLower || config.smoothenUpper)
            {
                if (x.Length < 2)
                {
                    throw new Exception(
                        "Cannot smoothen response curves with less than 2 frequencies. Disable smoothing or make sure more than one frequency is defined.");
                }
            }

            return config;
        }

        /// <summary>
        /// Returns a new array: the windowed signal with every FFT bin above cutOffFrequency
        /// zeroed. The input sequence is copied by ToArray first, so the caller's data is not
        /// modified. Samples are taken as evenly spaced in time.
        /// </summary>
        public static IEnumerable<double> LowPass(IEnumerable<double> signal, IEnumerable<double> times, WindowFunctionType windowType, double windowFunctionParameter, double cutOffFrequency)
        {
            double[] newSignal = signal.ToArray();
            ApplyWindowing(windowType, windowFunctionParameter, times.ToArray(), newSignal);
            double[] doubledSignal = new double[F2THelpers.GetBufferSizeFromNumberOfSamples(newSignal.Length)];
            newSignal.CopyTo(doubledSignal, 0);
            Fourier.ForwardReal(doubledSignal, newSignal.Length, FourierOptions.AsymmetricScaling);

            // dt is the mean sample spacing, so that the period N·dt puts bin i at frequency
            // i/(N·dt); 8 samples at 0.5 spacing give bins 0.25 apart.
            double dt = (times.Last() - times.First()) / (times.Count() - 1);
            // The record length passed is the full period N*dt.
            double[] frequencies = FastFourierTransformer.GetFrequenciesReal(signal.Count(), times.Last() - times.First() + dt);

            for (int i = 0; i < frequencies.Length; i ++)
            {
                if (frequencies[i] > cutOffFrequency)
                {
                    // In the packed buffer, bin i sits at indices 2i and 2i+1; both are cleared so
                    // the bin is removed completely.
                    doubledSignal[2 * i] = 0;
                    doubledSignal[2 * i + 1] = 0;
                }
            }

            // The inverse transform applies the 1/N scaling, and its first N entries are the
            // filtered time samples.
            Fourier.InverseReal(doubledSignal, newSignal.Length, FourierOptions.AsymmetricScaling);
            Array.ConstrainedCopy(doubledSignal, 0, newSignal, 0, newSignal.Length);
            return newSignal;
        }

        /// <summary>
        /// Takes a packed real spectrum of even oldLength, transforms it back to time on a grid
        /// scaled to [0,1], and resamples newLength points over the first
        /// cropSignalAfterThisNumberOfSteps/oldLength of the record. It then returns the first
        /// newLength values of the new packed spectrum. With oldLength 1000, newLength 100 and crop
        /// 500, the new samples span [0, 0.5].
        /// </summary>
        public static IEnumerable<double> DownsampleAndCrop(IEnumerable<double> originalCoefficients, int oldLength, int newLength, int cropSignalAfterThisNumberOfSteps)
        {
            if (oldLength % 2 != 0)
            {
                throw new Exception("The length of the input signal has to be an even integer number.");
            }

            if (newLength % 2 != 0)
            {
                throw new Exception("The length of the output signal has to be an even integer number.");
            }
            
            var origCoeffsList = originalCoefficients.ToList();
            // Shorter coefficient lists are zero-padded to the oldLength+2 buffer that the inverse
            // real FFT needs.
            while (origCoeffsList.Count() < oldLength + 2)
            {
                origCoeffsList.Add(0);
            }
            
            double[] orig3dB = origCoeffsList.ToArray();
            Fourier.InverseReal(orig3dB, oldLength, FourierOptions.AsymmetricScaling);

            List<double> origX = new List<double>();
            double dx = 1.0 / (oldLength - 1);
            for (int i = 0; i < orig3dB.Length; i++)
            {
                origX.Add(i * dx);
            }
            var origInterpol = new Interpolation(origX, orig3dB, GALDALOR.Commons.Mathematics.InterpolationMethod.Linear);
            
            double[] new3dB = new double[newLength + 2];
            // Chosen so that the last new sample, at i = newLength−1, lands at crop/oldLength.
            dx = (double)cropSignalAfterThisNumberOfSteps / oldLength / (newLength - 1);
            for (int i = 0; i < newLength; i++)
            {
                new3dB[i] = origInterpol.GetValueAt(i * dx);
            }
            Fourier.ForwardReal(new3dB, newLength, FourierOptions.AsymmetricScaling);

            double[] new3dBCut = new double[newLength];
            // The final two buffer entries are dropped, which for even newLength are the re/im
            // pair of the top bin.
            Array.ConstrainedCopy(new3dB, 0, new3dBCut, 0, newLength);
            return new3dBCut;
        }

        /// <summary>
        /// Returns ⌈1/(Δω·Δt)⌉; Δω=0.01 and Δt=0.5 give 200. If an even count is required, an odd
        /// result is lowered by one, for example 167 becomes 166, which makes the frequency step
        /// 1/(N·Δt) slightly larger than Δω.
        /// </summary>
        public static int GetNumberOfSteps(double deltaOmega, double deltaT, bool requireEvenNumber)
        {
            int numberOfSteps = (int)Math.Ceiling(1.0 / (deltaOmega * deltaT));
            if (requireEvenNumber && numberOfSteps % 2 != 0)
            {
                numberOfSteps--;
            }
            return numberOfSteps;
        }

        /// <summary>
        /// Adds one point for each extended end, matching what GetSestraFrequencies and
        /// FillValueArray write.
        /// </summary>
        public static int GetLengthOfInterpolationVector(int originalLength, SmoothingConfig config)
        {
            int originalNumberOfFrequencies = originalLength;

            if (config.extendUpper)
            {
                originalNumberOfFrequencies++;
            }

            if (config.extendLower)
            {
                originalNumberOfFrequencies++;
            }

            return originalNumberOfFrequencies;
        }

        public static Complex[] ComputeFFT(double[] timeDomainSignal, double[] timesComputation, WindowFunctionType windowFunctionType, double windowFunctionParameter, bool printSpectrum, string spectrumFile)
        {
            // The window is applied in place, so the caller's timeDomainSignal is changed.
            ApplyWindowing(windowFunctionType, windowFunctionParameter, timesComputation, timeDomainSignal);

            FastFourierTransformer fft = new FastFourierTransformer();
            (double[] re, double[] im) = fft.TransformReal(timeDomainSignal);

            if (printSpectrum)
            {
                DirectoryExtensions.CreateDirectoryIfDoesNotExist(spectrumFile);
                using (System.IO.StreamWriter writer = new System.IO.StreamWriter(spectrumFile))
                {
                    writer.WriteLine("Number, Real, Imaginary, Magnitude");
                    for (int i = 0; i < re.Length; i++)
                        writer.WriteLine($"{i}, {re[i]}, {im[i]}, {Math.Sqrt(re[i] * re[i] + im[i] * im[i])}");
                }
            }

            // The result has N/2+1 bins for even N or (N+1)/2 for odd N, the same as the CSV rows.
            return GetFromReIm(re, im);
        }

        /// <summary>
        /// Multiplies each sample by the window at its time; signal must be at least as long as
        /// times.
        /// </summary>
        private static void ApplyWindowing(IScalarFunction window, double[] times, double[] signal)
        {
            for (int i = 0; i < times.Length; i++)
            {
                signal[i] *= window.Value(times[i]);
            }
        }

        /// <summary>
        /// Per row, amplitude is √(re²+im²) and phase is Atan2(im, re) in radians within (−π, π];
        /// re=0 and im=−1 give amplitude 1 and phase −π/2. Each row of im needs at least as many
        /// entries as the matching row of re.
        /// </summary>
        private static (double[][], double[][]) GetAsPolar(double[][] re, double[][] im)
        {
            double[][] amplitudes = new double[re.Length][];
            double[][] phases = new double[im.Length][];

            for (int i = 0; i < re.Length; i++)
            {
                amplitudes[i] = new double[re[i].Length];
                phases[i] = new double[im[i].Length];
                for (int j = 0; j < re[i].Length; j++)
                {
                    amplitudes[i][j] = Math.Sqrt(re[i][j] * re[i][j] + im[i][j] * im[i][j]);
                    phases[i][j] = Math.Atan2(im[i][j], re[i][j]);
                }
            }
            return (amplitudes, phases);
        }
    }
}
