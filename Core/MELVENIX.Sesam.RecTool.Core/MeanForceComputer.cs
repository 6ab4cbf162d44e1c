using System;
using MELVENIX.Sesam.RecTool.Commons;

namespace MELVENIX.Sesam.RecTool.Core;

public static class MeanForceComputer
{
    /// <summary>
    /// Obtains the arithmetic time mean of the input over the time steps that have input
    /// </summary>
    /// <param name="forceAtTimestep"> A function that obtains the required input for a certain time step index. 
    /// Return empty array if there is no input at a timestep.</param>
    /// <param name="firstTimeStepIndex"> The first time step index to take in account</param>
    /// <param name="numberOfTimeStepIndices"> The number of time steps indices to consider</param>
    /// <returns> The mean forces, empty if no time step had input</returns>
    public static MeanForce ComputeMeanForces(Func<int, double[]> forceAtTimestep, int firstTimeStepIndex, int numberOfTimeStepIndices)
    {
        // Stays null until a non-empty step is seen, which tells "no input" apart from a zero
        // mean.
        double[]? retVal = null;
        int count = 0;
        for (int i = firstTimeStepIndex; i < firstTimeStepIndex + numberOfTimeStepIndices; i++)
        {
            ReadOnlySpan<double> arr = forceAtTimestep(i);
            if (arr.IsEmpty == false)
            {
                // Sizes the accumulator from the first non-empty step; later steps are assumed to
                // have the same length.
                ArrayExtensions.EnsureArrayExact(ref retVal, arr.Length);
                for (int j = 0; j < retVal!.Length; j++)
                {
                    retVal[j] += arr[j];
                }
                ++count;
            }
        }
        if (retVal == null)
        {
            return new MeanForce(Array.Empty<double>(), firstTimeStepIndex, numberOfTimeStepIndices);
        }
        // Divides by the number of steps that had input, not by numberOfTimeStepIndices, so empty
        // steps do not lower the mean.
        var quotient = 1.0 / count;
        for (int j = 0; j < retVal!.Length; j++)
        {
            retVal[j] *= quotient;
        }
        return new MeanForce(retVal, firstTimeStepIndex, numberOfTimeStepIndices);
    }
}
