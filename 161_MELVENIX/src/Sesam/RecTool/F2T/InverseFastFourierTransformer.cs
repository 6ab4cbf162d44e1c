using MELVENIX.Sesam.RecTool.Core;
using GALDALOR.Commons.Mathematics;
using MathNet.Numerics.IntegralTransforms;
using System;
using System.Numerics;

namespace MELVENIX.Sesam.RecTool.F2T
{
   /// <summary>
   /// Inverse discrete FFT transformer using IntegralTransforms.Fourier.Inverse(double[],double[],FourierOptions).
   /// Note: not following the API pattern of InverseFourierTransformer, due to the different call signature of the
   /// IntegralTransform methodology (i.e. computing an inverse discrete fourier transform in "one go", rather then
   /// through several calls to Compute(timeStep) and accumulation of sinusoids).
   /// </summary>
   public class InverseFastFourierTransformer : IInverseFastFourierTransformer, IFrequencyDomainResponseAccumulator
   {
      /// <summary>
      /// Wave-component coefficients split into real and imaginary parts. Both Init overloads fill
      /// these arrays, and every Compute and AddResponse method requires one of them to have run
      /// first.
      /// </summary>
      private double[] reSimaCoeff;
      private double[] imSimaCoeff;
      private double[] simaFrequencies;
      private double[] simaHeadings;
      private readonly int numberOfTimeSteps;
      private readonly InterpolationMethod interpolationMethod;
      private readonly InterpolationSpecification specification;

      public InverseFastFourierTransformer(int N, InterpolationSpecification specification)
      {
         this.numberOfTimeSteps = N;
         this.specification = specification;
         this.interpolationMethod = F2THelpers.GetInterpolationMethod(this.specification.InterpolationOrderFrequency);
      }

      public int NumberOfTimeSteps => this.numberOfTimeSteps;

      /// <summary>
      /// Initialize the IFFT for reciprocity curves with frequency and coefficients (load or motion RAO)
      /// The frequencies should not be repeated, i.e. shouldn't contain the same frequency twice, or any negative frequencies.
      /// </summary>
      public void Init(Complex[] waveComponentCoefficients, double[] waveComponentFrequencies)
      {
         this.simaFrequencies = waveComponentFrequencies;
         
         var length = waveComponentCoefficients.Length;
         if (waveComponentFrequencies.Length != length)
         {
            throw new ArgumentException("The number of wave component frequencies must be the same as the number of wave component coefficients.");
         }

         // store terms separately, to facilitate FFT below
         this.reSimaCoeff = new double[length];
         this.imSimaCoeff = new double[length];
         for (int scIndex = 0; scIndex < length; scIndex++)
         {
            var coefficient = waveComponentCoefficients[scIndex];
            this.reSimaCoeff[scIndex] = coefficient.Real;
            this.imSimaCoeff[scIndex] = coefficient.Imaginary;
         }
      }

      public void Init(Complex[] waveComponentCoefficients, double[] waveComponentFrequencies, double[] waveHeadings)
      {
         this.simaHeadings = waveHeadings;
         var length = waveComponentCoefficients.Length;
         // Headings are stored before the length check, so a mismatch throws only after
         // simaHeadings has already been replaced.
         if (waveHeadings.Length != length)
         {
            throw new ArgumentException("The number of wave headings must be the same as the number of wave component coefficients.");
         }

         this.Init(waveComponentCoefficients, waveComponentFrequencies);
      }

      /// <summary>
      /// Interpolates the responses linearly at the wave component frequencies, multiplies them with the wave component
      /// coefficients and returns the real part of the inverse FFT.
      /// </summary>
      public double[] Compute(double[] reSestraResponses, double[] imSestraResponses, double[] sestraFrequencies)
      {
         if (this.specification.PolarInterpolation)
         {
            throw new NotImplementedException("Polar interpolation is not implemented for this method.");
         }

         var simaLength = this.simaFrequencies.Length;
         var realCoefficientsResult = new double[simaLength];
         var imagCoefficientsResult = new double[simaLength];

         var reSestraInterpolator = new Interpolation(sestraFrequencies, reSestraResponses, InterpolationMethod.Line);
         var imSestraInterpolator = new Interpolation(sestraFrequencies, imSestraResponses, InterpolationMethod.Line);

         for (int simaIndex = 0; simaIndex < simaLength; ++simaIndex)
         {
            var frequency = this.simaFrequencies[simaIndex];

            var sestraReInterpValue =
               reSestraInterpolator.GetValueAt(frequency);
            var sestraImInterpValue =
               imSestraInterpolator.GetValueAt(frequency);

            // These lines are the complex product of the coefficient and the interpolated
            // response, written out in real and imaginary parts.
            realCoefficientsResult[simaIndex] = this.reSimaCoeff[simaIndex] * sestraReInterpValue -
                                                this.imSimaCoeff[simaIndex] * sestraImInterpValue;
            imagCoefficientsResult[simaIndex] = this.reSimaCoeff[simaIndex] * sestraImInterpValue +
                                                this.imSimaCoeff[simaIndex] * sestraReInterpValue;
         }

         // MathNet transforms the arrays in place, with no 1/N scaling. Only the real part is
         // returned.
         Fourier.Inverse(realCoefficientsResult, imagCoefficientsResult, FourierOptions.NoScaling);
         return realCoefficientsResult;
      }

      /// <summary>
      /// Adds into coefficients and never clears them. The caller has to clear the array between
      /// accumulations. Frequencies outside the smoothing range contribute nothing.
      /// </summary>
      public void AddResponse(double[] reSestraResponses, double[] imSestraResponses, double[] sestraFrequencies, double[] coefficients)
      {
         var simaLength = this.simaFrequencies.Length;
         
         var smoothingData = F2THelpers.GetSmoothingConfig(sestraFrequencies, specification);
         
         var interpolateReIm = F2THelpers.GetInterpolationFunction(sestraFrequencies, reSestraResponses, imSestraResponses, interpolationMethod, specification.PolarInterpolation, smoothingData);

         for (int simaIndex = 0; simaIndex < simaLength; ++simaIndex)
         {
            var frequency = this.simaFrequencies[simaIndex];
            if (OutsideFrequencyRange(frequency, smoothingData))
            {
               continue;
            }

            var response = interpolateReIm(frequency);
            AddToCoefficients(simaIndex, coefficients, response);
         }
      }

      /// <summary>
      /// Same as AddResponse, but it also interpolates over heading. It needs the Init overload
      /// that takes headings, so that simaHeadings is set.
      /// </summary>
      public void AddResponse2D(double[][] reSestraResponses, double[][] imSestraResponses, double[] sestraFrequencies, double[] headings, double[] coefficients)
      {
         var simaLength = this.simaFrequencies.Length;
         
         var smoothingData = F2THelpers.GetSmoothingConfig(sestraFrequencies, specification);
         
         var interpolateReIm = F2THelpers.GetInterpolationFunction2D(sestraFrequencies, headings, reSestraResponses, imSestraResponses, interpolationMethod, specification.PolarInterpolation, smoothingData);

         for (int simaIndex = 0; simaIndex < simaLength; ++simaIndex)
         {
            var frequency = this.simaFrequencies[simaIndex]; // (rad/s)
            var heading = this.simaHeadings[simaIndex]; // (deg)
            if (OutsideFrequencyRange(frequency, smoothingData))
            {
               continue;
            }

            var response = interpolateReIm(new ValueTuple<double, double>(frequency, heading));
            AddToCoefficients(simaIndex, coefficients, response);
         }
      }

      /// <summary>
      /// Computes the IFFT of the given real coefficients (the same as the MatLab routine real_ifft).
      /// </summary>
      /// <param name="N"></param>
      /// <param name="coefficients"></param>
      public static void ComputeReal(int N, double[] coefficients)
      {
         Fourier.InverseReal(coefficients, N, FourierOptions.NoScaling);
      }

      public void ComputeReal(double[] reSestraResponses, double[] imSestraResponses, double[] sestraFrequencies, double[] coefficients)
      {
         var simaLength = this.simaFrequencies.Length;

         // Clearing first makes this a fresh transform rather than an accumulation.
         Array.Clear(coefficients);

         var smoothing = F2THelpers.GetSmoothingConfig(sestraFrequencies, specification);

         var interpolateReIm = F2THelpers.GetInterpolationFunction(sestraFrequencies, reSestraResponses, imSestraResponses, interpolationMethod, specification.PolarInterpolation, smoothing);

         for (int simaIndex = 0; simaIndex < simaLength; ++simaIndex)
         {
            var frequency = this.simaFrequencies[simaIndex];
            if (OutsideFrequencyRange(frequency, smoothing))
            {
               continue;
            }

            var response = interpolateReIm(frequency);
            AddToCoefficients(simaIndex, coefficients, response);
         }

         Fourier.InverseReal(coefficients, this.numberOfTimeSteps, FourierOptions.NoScaling);
      }

      /// <summary>
      /// Determines if a frequency lies outside the frequency range given by the smoothing data.
      /// </summary>
      /// <param name="frequency">The frequency to check.</param>
      /// <param name="smoothingData">The data structure for smoothing, holding the lower and upper frequency.</param>
      /// <returns>True if the frequency is outside the range, otherwise false.</returns>
      private bool OutsideFrequencyRange(double frequency, SmoothingConfig smoothingData)
      {
         // The bounds are inclusive: a frequency equal to lowerFrequency or upperFrequency still
         // counts as in range.
         if (frequency < smoothingData.lowerFrequency)
         {
            return true;
         }

         if (frequency > smoothingData.upperFrequency)
         {
            return true;
         }
         return false;
      }
      
      // if coefficients are allocated, they need to be cleared after each iteration of the accumulation over all frequencies
      private void AddToCoefficients(int k, double[] coefficients, Complex response)
      {
         coefficients[2 * k] += this.reSimaCoeff[k] * response.Real - this.imSimaCoeff[k] * response.Imaginary;
         coefficients[2 * k + 1] += this.reSimaCoeff[k] * response.Imaginary + this.imSimaCoeff[k] * response.Real;
      }

   }
}
