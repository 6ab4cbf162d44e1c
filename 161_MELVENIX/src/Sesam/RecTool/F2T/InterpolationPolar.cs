using System;
using System.Numerics;
using MELVENIX.Sesam.RecTool.Core;
using GALDALOR.Commons.Mathematics;


namespace MELVENIX.Sesam.RecTool.F2T
{
   public static class InterpolationPolar
   {
      /// <summary>
      /// Given the end points of a segment (x1, (amp1, phase1)) and (x2, (amp2, phase2)),
      /// interpolate between the points at the parameter value
      /// t in the domain [0,1]. At t = 0 the output is (amp1, phase1), at t = 1
      /// the output is (amp2, phase2). Data is given in polar coordinates.
      /// Thus, amp1, amp2 >= 0, phase1 and phase2 are in radians.
      /// Returns amplitude and phase. Caution, phase is not normalized.
      /// </summary>
      public static (double, double) InterpolatePolarPolarOutput(double amp1, double phase1, double amp2, double phase2, double t)
      {
         // When either end amplitude is below double.Epsilon, its phase carries no information, so
         // the other end's phase is used for the whole segment and only the amplitude ramps.
         // Example: amp1 = 0, amp2 = 2, t = 0.25 gives (0.5, phase2).
         if (amp1 < double.Epsilon)
         {
            return (t * amp2, phase2);
         }
         else if (amp2 < double.Epsilon)
         {
            return ((1.0 - t) * amp1, phase1);
         }
         else
         {
            // Unwrapping the pair makes the phase move along the shorter arc. Example: phase1 =
            // 3.0 and phase2 = -3.0 become 3.0 and about 3.28, not a sweep of -6.0 through zero.
            var unwrappedPhase = UnwrapPhaseSequence(new[] { phase1, phase2 });
            double amplitude = amp1 + t * (amp2 - amp1);
            // The result may fall outside [-π, π] because it is taken from the unwrapped pair.
            double phase = unwrappedPhase[0] + t * (unwrappedPhase[1] - unwrappedPhase[0]);
            return (amplitude, phase);
         }
      }

      /// <summary>
      /// Given the end points of a segment (x1, (amp1, phase1)) and (x2, (amp2, phase2)),
      /// interpolate between the points at the parameter value
      /// t in the domain [0,1]. At t = 0 the output is (amp1, phase1), at t = 1
      /// the output is (amp2, phase2). Data is given in polar coordinates.
      /// Thus, amp1, amp2 >= 0, phase1 and phase2 are in radians.
      /// Returns the interpolated value as a complex number.
      /// </summary>
      public static Complex InterpolatePolar(double amp1, double phase1, double amp2, double phase2, double t)
      {
         var (amp, phase) = InterpolatePolarPolarOutput(amp1, phase1, amp2, phase2, t);
         var (sinPhase, cosPhase) = Math.SinCos(phase);
         return new Complex(amp * cosPhase, amp * sinPhase);
      }

      /// <summary>
      /// Wraps the polar interpolator and converts each (amplitude, phase) result back to a complex
      /// value, so callers get Cartesian output while the interpolation itself runs in polar form.
      /// </summary>
      public static Func<double, Complex> CreateComplexInterpolator(
         double[] x,
         double[] real,
         double[] imaginary,
         InterpolationMethod interpolationMethod,
         SmoothingConfig smoothing)
      {
         var polarInterpolator = CreateComplexInterpolatorPolarOutput(x, real, imaginary, interpolationMethod, smoothing);
         return (xValue) =>
         {
            var (amp, phase) = polarInterpolator(xValue);
            var (sinPhase, cosPhase) = Math.SinCos(phase);
            return new Complex(amp * cosPhase, amp * sinPhase);
         };
      }
      
      /// <summary>
      /// Builds separate amplitude and phase interpolators over x. Preconditions: real and
      /// imaginary are at least as long as x, and x is in the order the Interpolation class
      /// requires.
      /// </summary>
      public static Func<double, (double amp, double phase)> CreateComplexInterpolatorPolarOutput(
         double[] x,
         double[] real,
         double[] imaginary,
         InterpolationMethod interpolationMethod,
         SmoothingConfig smoothing)
      {
         // mag, phi format for arrays when working in polar coordinates
         var amps = new double[x.Length];
         var phases = new double[x.Length];
         for (int ii = 0; ii < x.Length; ++ii)
         {
            amps[ii] = new Complex(real[ii], imaginary[ii]).Magnitude;
            // An exact zero has no defined angle. It gets a provisional 0 here and is replaced in
            // the next loop.
            if (real[ii] == 0.0 && imaginary[ii] == 0.0)
            {
               phases[ii] = 0.0;
            }
            else
            {
               phases[ii] = Math.Atan2(imaginary[ii], real[ii]);
            }
         }
         
         // this method deals with entries that are zero, in the real and imaginary components of the complex number.
         // In such cases the angle function does not work, and will return zero. This may lead to odd interpolation effects.
         // Below in this section a more reasonable angle value is assigned.
         for (int ii = 0; ii < x.Length; ++ii)
         {
            if (real[ii] == 0.0 && imaginary[ii] == 0.0)
            {
               // Neighbors in amplitude
               var prevAmp = 0.0;
               var prevIndex = -1;
               for (int jj = ii - 1; jj >= 0; jj--)
               {
                  if (amps[jj] > 0.0)
                  {
                     // prevAmp and nextAmp hold phases, not amplitudes, despite their names.
                     prevAmp = phases[jj];
                     prevIndex = jj;
                     break;
                  }
               }
               var nextAmp = 0.0;
               var nextIndex = -1;
               for (int jj = ii + 1; jj < x.Length; jj++)
               {
                  if (amps[jj] > 0.0)
                  {
                     nextAmp = phases[jj];
                     nextIndex = jj;
                     break;
                  }
               }
            
               // Zero samples between two nonzero neighbours take a phase linearly interpolated
               // along the shorter arc. Example: neighbours at indices 2 and 5 with phases 0.2 and
               // 0.8 give index 3 a phase of 0.2 + (1/3)(0.6) = 0.4.
               if (prevIndex >= 0 && nextIndex >= 0)
               {
                  var phaseDifference = MathUtilities.NormalizeAngle(nextAmp - prevAmp);
                  var t = (double)(ii - prevIndex) / (nextIndex - prevIndex);
                  phases[ii] = prevAmp + t * phaseDifference;
               }
               else if (prevIndex >= 0)
               {
                  phases[ii] = prevAmp;
               }
               else if (nextIndex >= 0)
               {
                  phases[ii] = nextAmp;
               }
            }
         }

         // unwrap the phase, to make interpolation function better when using native interpolation methods applied to phase components.
         // Unwrapping the phases makes sure that we do not result in some phase difference increase in absence or smoothing,
         // just because the phase components are wrapped around. This way we get a smoother transition between amplitude and phase curves
         var unwrappedPhase = UnwrapPhaseSequence(phases);

         // Without extension flags, the interpolators use the raw frequencies and values with no
         // padding.
         if (!smoothing.extendLower && !smoothing.extendUpper)
         {
            var interpolAmplitude = new Interpolation(x, amps, interpolationMethod);
            var interpolPhase = new Interpolation(x, unwrappedPhase, interpolationMethod);
            return (xValue) => (interpolAmplitude.GetValueAt(xValue), interpolPhase.GetValueAt(xValue));
         }
         else
         {
            // newly allocate arrays - pad them for amplitude and phase, outside original x range
            var xPadded = F2THelpers.GetSestraFrequencies(x, smoothing);
            var numberOfElements = F2THelpers.GetLengthOfInterpolationVector(real.Length, smoothing);
            var ampPadded = new double[numberOfElements];
            var phasePadded = new double[numberOfElements];
            
            // amplitude, phase
            F2THelpers.FillValueArray(amps, ampPadded, smoothing);
            // Disallow smoothing of the phase
            smoothing.smoothenLower = false;
            smoothing.smoothenUpper = false;
            F2THelpers.FillValueArray(unwrappedPhase, phasePadded, smoothing);

            var interpolAmplitude = new Interpolation(xPadded, ampPadded, interpolationMethod);
            var interpolPhase = new Interpolation(xPadded, phasePadded, interpolationMethod);
            return (xValue) => (interpolAmplitude.GetValueAt(xValue), interpolPhase.GetValueAt(xValue));
         }
      }

      /// <summary>
      /// Unwrap a sequence of phase values by ensuring consecutive values differ by at most π (180°).
      /// Simple implementation that works on arrays of phase values.
      /// </summary>
      /// <param name="phaseValues">Array of phase values in radians</param>
      /// <returns>Array of unwrapped phase values</returns>
      public static double[] UnwrapPhaseSequence(double[] phaseValues)
      {
         if (phaseValues.Length <= 1)
         {
            return (double[])phaseValues.Clone();
         }
         
         var unwrapped = new double[phaseValues.Length];
         unwrapped[0] = phaseValues[0];
         
         for (int i = 1; i < phaseValues.Length; i++)
         {
            double phaseDiff = phaseValues[i] - phaseValues[i - 1];
            
            // Normalize the difference to be within [-π, π]
            phaseDiff = MathUtilities.NormalizeAngle(phaseDiff);
            
            // Accumulate the normalized difference onto the previous unwrapped value
            unwrapped[i] = unwrapped[i - 1] + phaseDiff;
         }
         
         return unwrapped;
      }
   }
}
