/*
 * Averages stresses from the two layers of result points onto the middle plane. Results is read as
 * a first half and a second half, with entry i paired with entry i + N/2. Each pair is reduced to
 * one entry by EngineeringStressAdaptor.InterpolateToMiddlePlane. result.Results is replaced by
 * the list of reduced entries, which has half the original count, and the same result object is
 * returned.
 */
using MELVENIX.Sesam.SifApi.AnalysisModel;
using MELVENIX.Sesam.SifApi.Core;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;
using Action = MELVENIX.Sesam.SifApi.Core.CoreDefinitions.Action;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace MELVENIX.Sesam.Sif.Engineering
{
    public static class EngineeringInterpolation
    {
        public static IFiniteElementResult InterpolateToMiddlePlane(IFiniteElementResult result, Action action)
        {
            // An empty list is rejected here, unlike in surface extrapolation. An odd count is
            // rejected next because it cannot be split into two equal halves.
            if (result.Results.Count == 0)
            {
                throw new ApplicationException("EngineeringInterpolation.InterpolateToMiddlePlane - The number of result points is zero -- element type = " + result.Rdpoints.Ieltyp.ToString());
            }
            if (result.Results.Count % 2 != 0)
            {
                throw new ApplicationException("EngineeringInterpolation.InterpolateToMiddlePlane - The number of result points is not the same in lower/upper layers and stresses cannot be interpolated" +
                                               " -- Element type = " + result.Rdpoints.Ieltyp.ToString() + ", Number of result points: " + result.Results.Count.ToString(CultureInfo.InvariantCulture));
            }
            return InterpolateToMiddlePlane(result.Rdpoints.Ieltyp, result, action);
        }
        /// <summary>
        /// Example: 8 entries yield 4, with entry i built from entries i and i + 4. The adaptor
        /// writes into the first entry of each pair and returns it, so the new list reuses those
        /// entries' arrays.
        /// </summary>
        public static IFiniteElementResult InterpolateToMiddlePlane(SesamFiniteElementType elementType, IFiniteElementResult result, Action action)
        {
            List<PairList<double>> stresses = new List<PairList<double>>();
            int numberOfResultsPoints = result.Results.Count;
            int numberOfResultsPoints_2 = numberOfResultsPoints / 2;
            for (int i = 0; i < numberOfResultsPoints_2; i++)
            {
                PairList<double> lowerStresses = result.Results[i];
                PairList<double> upperStresses = result.Results[i + numberOfResultsPoints_2];
                PairList<double> interpolatedStresses = EngineeringStressAdaptor.InterpolateToMiddlePlane(lowerStresses, upperStresses, elementType, action);
                stresses.Add(interpolatedStresses);
            }
            result.Results = stresses;
            return result;
        }
    }
}
