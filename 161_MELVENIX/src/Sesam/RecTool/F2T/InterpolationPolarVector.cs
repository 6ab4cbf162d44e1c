using System;
using System.Runtime.CompilerServices;
using MELVENIX.Sesam.RecTool.Core;

namespace MELVENIX.Sesam.RecTool.F2T
{
   /// <summary>
   /// Vectorized polar interpolator: evaluates multiple channels in parallel at a single x-value.
   /// Each channel is expected to have its own amplitude array and phase array (polar format).
   /// </summary>
   public class InterpolationPolarVector
   {
      private readonly double[] xValues;
      private readonly int length;
      private readonly int channelCount;
      private readonly double[][] ampChannels;
      private readonly double[][] phaseChannels;
      private int lastIndex;
      private bool extendByConstantBelowSmallest;
      private bool extendByConstantAboveLargest;

      /// <summary>
      /// Initializes a new instance of the InterpolationPolarVector class.
      /// </summary>
      /// <param name="xValues">The x-coordinates of the data points (must be strictly ascending).</param>
      /// <param name="amps">Array of amplitude arrays, where amps[channel][pointIndex] is the amplitude for the specified channel and point.</param>
      /// <param name="phases">Array of phase arrays, where phases[channel][pointIndex] is the phase (in radians) for the specified channel and point.</param>
      public InterpolationPolarVector(double[] xValues, double[][] amps, double[][] phases, bool extendByConstantBelowSmallest, bool extendByConstantAboveLargest)
      {
         if (xValues == null || amps == null || phases == null)
         {
            // The message string is passed as the parameter name, because the single-argument
            // ArgumentNullException constructor takes paramName.
            throw new ArgumentNullException("Input arrays cannot be null");
         }

         this.length = xValues.Length;
         this.channelCount = amps.Length;
         
         if (channelCount != phases.Length)
         {
            throw new ArgumentException("amps and phases must have the same number of channels");
         }

         if (length < 2)
         {
            throw new ArgumentException("At least two points are required for interpolation");
         }

         // Validate that all channels have the same number of points
         for (int ch = 0; ch < channelCount; ch++)
         {
            if (amps[ch] == null || phases[ch] == null)
            {
               throw new ArgumentNullException($"Channel {ch} arrays cannot be null");
            }
            if (amps[ch].Length != length || phases[ch].Length != length)
            {
               throw new ArgumentException("All channel arrays must have the same length as xValues");
            }
         }

         // Validate strictly ascending x-values
         for (int i = 1; i < length; i++)
         {
            if (xValues[i] <= xValues[i - 1])
            {
               throw new ArgumentException("x-values must be in strictly ascending order");
            }
         }

         // xValues is stored by reference and not copied, so the caller must not change it
         // afterwards. Amplitudes are cloned, and phases are stored already unwrapped.
         this.xValues = xValues;

         // Store copies of input arrays
         this.ampChannels = new double[channelCount][];
         this.phaseChannels = new double[channelCount][];
         
         for (int ch = 0; ch < channelCount; ch++)
         {
            ampChannels[ch] = (double[])amps[ch].Clone();
            phaseChannels[ch] = InterpolationPolar.UnwrapPhaseSequence(phases[ch]);
         }

         // Initialize cache for fast sequential access (middle index for better performance)
         this.lastIndex = length / 2 - 1;
         if (lastIndex < 0) lastIndex = 0;
         this.extendByConstantBelowSmallest = extendByConstantBelowSmallest;
         this.extendByConstantAboveLargest = extendByConstantAboveLargest;
      }

      /// <summary>
      /// Evaluates the interpolated polar values for all channels at the specified x-value.
      /// </summary>
      /// <param name="x">The x-value at which to evaluate the interpolation.</param>
      /// <returns>
      /// A tuple containing arrays of interpolated amplitudes and wrapped phases for all channels.
      /// The phases are normalized to [-π, π].
      /// </returns>
      /// <remarks>
      /// For x-values outside the data range:
      /// - x <= first point: constant extrapolation using the first point's values
      /// - x >= last point: constant extrapolation using the last point's values
      /// This method is optimized for sequential x-values (e.g., in Newton's quadrature) using a single segment search.
      /// </remarks>
      public (double[] amps, double[] phases) Evaluate(double x)
      {
         var ampResults = new double[channelCount];
         var phaseResults = new double[channelCount];

         // Handle extrapolation for values outside the range
         if (x <= xValues[0])
         {
            // Constant extrapolation backwards (or zero if extendByConstantBelowSmallest is false)
            for (int ch = 0; ch < channelCount; ch++)
            {
               ampResults[ch] = extendByConstantBelowSmallest ? ampChannels[ch][0] : 0.0;
               phaseResults[ch] = MathUtilities.NormalizeAngle(phaseChannels[ch][0]);
            }
         }
         else if (x >= xValues[length - 1])
         {
            // Constant extrapolation forwards (or zero if extendByConstantAboveLargest is false)
            for (int ch = 0; ch < channelCount; ch++)
            {
               ampResults[ch] = extendByConstantAboveLargest ? ampChannels[ch][length - 1] : 0.0;
               phaseResults[ch] = MathUtilities.NormalizeAngle(phaseChannels[ch][length - 1]);
            }
         }
         else
         {
            // Linear interpolation
            int index = FindSegmentIndex(x);
            double x0 = xValues[index];
            double x1 = xValues[index + 1];
            double t = (x - x0) / (x1 - x0);

            for (int ch = 0; ch < channelCount; ch++)
            {
               ampResults[ch] = ampChannels[ch][index] + t * (ampChannels[ch][index + 1] - ampChannels[ch][index]);
               
               // The interpolation runs on the unwrapped phases, so it follows the shorter arc
               // between the two samples. The result is then wrapped back into [-π, π].
               double phaseInterpolated = phaseChannels[ch][index] + 
                   t * (phaseChannels[ch][index + 1] - phaseChannels[ch][index]);
               phaseResults[ch] = MathUtilities.NormalizeAngle(phaseInterpolated);
            }
         }

         return (ampResults, phaseResults);
      }

      /// <summary>
      /// Finds the segment index for the given x-value using cached index for sequential access.
      /// </summary>
      /// <param name="x">The x-value to locate within the data segments.</param>
      /// <returns>The zero-based index of the segment containing the x-value.</returns>
      [MethodImpl(MethodImplOptions.AggressiveInlining)]
      private int FindSegmentIndex(double x)
      {
         // Fast path: check if x is in the same segment or adjacent segments as last query
         if (lastIndex >= 0 && lastIndex < length - 1)
         {
            if (x >= xValues[lastIndex] && x < xValues[lastIndex + 1])
            {
               return lastIndex;
            }
            else if (lastIndex < length - 2 && x >= xValues[lastIndex + 1] && x < xValues[lastIndex + 2])
            {
               lastIndex++;
               return lastIndex;
            }
            else if (lastIndex > 0 && x >= xValues[lastIndex - 1] && x < xValues[lastIndex])
            {
               lastIndex--;
               return lastIndex;
            }
         }

         // Binary search for the segment
         int left = 0;
         int right = length - 2;
         
         while (left <= right)
         {
            int mid = (left + right) >> 1;
            
            if (x < xValues[mid])
            {
               right = mid - 1;
            }
            else if (x >= xValues[mid + 1])
            {
               left = mid + 1;
            }
            else
            {
               lastIndex = mid;
               return mid;
            }
         }

         // Fallback: return boundary indices
         lastIndex = Math.Max(0, Math.Min(length - 2, left));
         return lastIndex;
      }

   }
}
