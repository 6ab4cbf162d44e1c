using MELVENIX.Sesam.RecTool.Fourier;
using MELVENIX.Sesam.RecTool.Interpolation;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MELVENIX.Sesam.RecTool.RecTool1;

public static class RecToolUtilities {
    /// <summary>
    /// Returns a list of double arrays with zero elements, where each array corresponds to 6 nodal displacements. The
    /// elements of the list correspond to each point in time.
    /// </summary>
    /// <returns>A list of arrays, where each array corresponds to 6 nodal displacements and the list corresponds to each time point.</returns>
    public static List<double[]> GetNodalDisplacementList(int numberOfElementsInList, int ndofsOnNodes = 6) {
        var item = new List<double[]>();
        for (int i = 0; i < numberOfElementsInList; i++) {
            item.Add(new double[ndofsOnNodes]);
        }
        return item;
    }


    public static double GetStepSize(IEnumerable<double> times) {
        // With fewer than two times there is no step size, so NaN is returned instead of throwing.
        if (times.Count() < 2) {
            return double.NaN;
        } else {
            // Only the first two times are used, so the times are assumed to be equally spaced.
            return times.ElementAt(1) - times.ElementAt(0);
        }
    }

    public static void ComputeIFFTAndAddToTimeSeries(int numberOfSamples, double[][] buffer, List<double[]> timeSeries, int numberOfOutputTimeSteps, int firstTimeIndexOutput, double[] timesComputation, int ndofs) {
        for (int dof = 0; dof < ndofs; dof++) {
            // The inverse transform is done in place. Afterwards the buffer holds time samples, so
            // it must be zeroed again before reuse.
            InverseFastFourierTransformer.ComputeReal(numberOfSamples, buffer[dof]);
        }

        for (int outTimeIndex = 0; outTimeIndex < numberOfOutputTimeSteps; outTimeIndex++) {
            var series = timeSeries[outTimeIndex];
            // The output is a window into the full sample grid. The window end,
            // firstTimeIndexOutput plus numberOfOutputTimeSteps, must not be larger than the
            // transformed length.
            var realIndex = outTimeIndex + firstTimeIndexOutput;

            for (int dof = 0; dof < ndofs; dof++) {
                series[dof] += buffer[dof][realIndex];
            }
        }
    }

    public static InterpolationSpecification GetInterpolationSpecification(RecToolInput input) {
        return new InterpolationSpecification {
            InterpolationOrderFrequency = input.InterpolationOrderFrequency,
            ExtendResponseByConstantAboveLargestFrequency = input.ExtendResponseByConstantAboveLargestFrequency,
            ExtendResponseByConstantBelowSmallestFrequency = input.ExtendResponseByConstantBelowSmallestFrequency,
            SmoothenResponseOutsideFrequencyRange = input.SmoothenResponseOutsideFrequencyRange
        };
    }
}
