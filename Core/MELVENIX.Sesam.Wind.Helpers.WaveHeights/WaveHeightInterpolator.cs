/*
 * Resamples a wave-height time series onto other time steps by piecewise linear interpolation.
 * InterpolateWaveHeights validates the three lists once, then handles each output step separately.
 * A step that matches an input time returns the stored height. A step outside the input range
 * returns the nearest end height. Any other step is interpolated between its two bracketing input
 * samples.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace MELVENIX.Sesam.Wind.Helpers.WaveHeights;

public static class WaveHeightInterpolator
{
    /// <summary>
    /// Only interpolated values are rounded to this many decimals. Exact matches and held end
    /// values are returned as stored.
    /// </summary>
    public const int WaveHeightRoundingPrecision = 7;

    public static List<double> InterpolateWaveHeights(List<double> inputTimeSteps, List<double> inputWaveHeights,
        List<double> outputTimeSteps)
    {
        ValidateInputData(inputWaveHeights, inputTimeSteps, outputTimeSteps);

        return outputTimeSteps
            .Select(timeStep => InterpolateWaveHeight(inputWaveHeights, inputTimeSteps, timeStep))
            .ToList();
    }

    private static void ValidateInputData(ICollection listOfWaveHeights, ICollection wajacTimeSteps,
        ICollection mainTimeSteps)
    {
        if (listOfWaveHeights == null || listOfWaveHeights.Count == 0)
        {
            throw new ArgumentException("Input wave heights list cannot be null or empty.");
        }

        if (wajacTimeSteps == null || wajacTimeSteps.Count == 0)
        {
            throw new ArgumentException("Input time steps list cannot be null or empty.");
        }

        if (mainTimeSteps == null || mainTimeSteps.Count == 0)
        {
            throw new ArgumentException("Output time steps list cannot be null or empty.");
        }

        if (listOfWaveHeights.Count != wajacTimeSteps.Count)
        {
            throw new ArgumentException(
                "Input time steps and wave heights lists must have the same amount of elements.");
        }
    }

    private static double InterpolateWaveHeight(List<double> listOfWaveHeights, List<double> wajacTimeSteps,
        double timeStep)
    {
        var indexOfEqual = wajacTimeSteps.FindIndex(x => Math.Basics.NearlyEqual(x, timeStep));

        if (indexOfEqual != -1)
        {
            return listOfWaveHeights[indexOfEqual];
        }

        // This finds the first input time at or after the step and uses it as the upper bound. It
        // brackets the step only when the input times are in ascending order.
        var greaterThanIndex = wajacTimeSteps.FindIndex(x => Math.Basics.IsGreaterOrEqual(x, timeStep));

        // A step after the last input time holds the last height constant.
        if (greaterThanIndex == -1)
        {
            return listOfWaveHeights.Last();
        }

        // A step before the first input time gives index 0 and holds the first height constant.
        if (greaterThanIndex == 0)
        {
            return listOfWaveHeights.First();
        }

        return CalculateInterpolatedWaveHeight(listOfWaveHeights, wajacTimeSteps, timeStep, greaterThanIndex);
    }


    private static double CalculateInterpolatedWaveHeight(List<double> listOfWaveHeights, List<double> wajacTimeSteps,
        double timeStep, int index)
    {
        var lowerTimeStep = wajacTimeSteps[index - 1];
        var upperTimeStep = wajacTimeSteps[index];
        var lowerWaveHeight = listOfWaveHeights[index - 1];
        var upperWaveHeight = listOfWaveHeights[index];
        // Example: times 0, 1, 2 with heights 0, 2, 4 and step 1.5. The index is 2, so the result
        // is 2 + (4 - 2) * (1.5 - 1) / (2 - 1) = 3.
        var interpolatedWaveHeight = lowerWaveHeight + Math.Basics.DoubleSubtract(upperWaveHeight, lowerWaveHeight) *
                                     Math.Basics.DoubleSubtract(timeStep, lowerTimeStep) /
                                     Math.Basics.DoubleSubtract(upperTimeStep, lowerTimeStep);
        return System.Math.Round(interpolatedWaveHeight, WaveHeightRoundingPrecision);
    }
}
