using MELVENIX.Sesam.RecTool.Core;
using System;
using GALDALOR.Commons.Mathematics;

namespace MELVENIX.Sesam.RecTool.F2T
{
   /// <summary>
   /// Does interpolation in 2D. 
   /// Is used by Newton's quadrature to integrate the spectrum with, in the first dimension, the frequency, and, in the second dimension, the heading.
   /// Does linear interpolation efficiently between headings.
   /// </summary>
   public class Interpolator2DInSteps
   {
      private InterpolationPolarVector interpolatorPolar;
      private ValueTuple<double[], double[]>[] responseBuffer; // these are sampled amplitudes and phases, prior to calculating response
      private InterpolationPeriodic periodicInterpolation; // interpolates linearly between headings

      public Interpolator2DInSteps(InterpolationPolarVector fun, double[] headings)
      {
         this.interpolatorPolar = fun;
         if (headings != null)
         {
            // Heading is treated as periodic over [0, 360). Passing null headings leaves
            // periodicInterpolation unset, and Evaluate would then fail.
            this.periodicInterpolation = new InterpolationPeriodic(headings, null, 0.0, 360.0);
         }
      }

      /// <summary>
      /// Sets the frequencies, and evaluates the RAO outputs (amplitudes and phases) at those frequencies.
      /// Frequencies are set always in increasing order when passed to this method, and thus the amplitudes and phases also have increasing x-value.
      /// </summary>
      /// <param name="frequencies"></param>
      public void SetFrequencies(double[] frequencies)
      {
         this.responseBuffer = new ValueTuple<double[], double[]>[frequencies.Length];
         for (int ii = 0; ii < frequencies.Length; ii++)
         {
            this.responseBuffer[ii] = this.interpolatorPolar.Evaluate(frequencies[ii]);
         }
      }

      public ValueTuple<double[], double[]>[] StepResponse => this.responseBuffer;

      public ValueTuple<double, double> Evaluate(int frequencyIndex, double heading)
      {
         var (amps, phases) = this.responseBuffer[frequencyIndex]; // calculated RAO ordinates
         
         var headingIndex = this.periodicInterpolation.GetIndicesAndWeights(heading); // gets indices from frequency response (RAO) table and weight
         
         // Interpolates in polar form between the two bracketing heading channels, using the
         // weight of the second index as t.
         return InterpolationPolar.InterpolatePolarPolarOutput(amps[headingIndex.Item1.Item1], phases[headingIndex.Item1.Item1], amps[headingIndex.Item2.Item1], phases[headingIndex.Item2.Item1], headingIndex.Item2.Item2);
         
      }
   }
}
