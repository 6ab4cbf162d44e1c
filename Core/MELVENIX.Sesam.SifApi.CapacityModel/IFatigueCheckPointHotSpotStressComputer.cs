/*
 * Produces per-key level stresses for extrapolation from a time-step result. The second-order
 * variant also returns a list of result point values, and the patch geometry and transformed weld
 * normal lines are exposed alongside.
 */
using System;
using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.AnalysisModel;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.SifApi.CapacityModel
{
    public interface IFatigueCheckPointHotSpotStressComputer
    {

        SortedDictionary<int, ITransformedWeldNormalLine> TransformedWeldNormalLines { get; set; }

        /// <summary>
        /// This is a negative flag: true means the weld normal lines are not assigned.
        /// </summary>
        bool IsTransformedWeldNormalLinesNotAssigned { get; }

        SortedDictionary<int, List<double[]>> GetStressesForExtrapolation(ITimeStepAndResult result);

        (SortedDictionary<int, List<double[]>> LevelStresses, List<double> ResultPoints) GetSecondOrderStressesForExtrapolation(ITimeStepAndResult result);

        IFatigueCheckPointHotSpotPatchGeometry FatigueCheckPointHotSpotPatchGeometry { get; }

    }
}
