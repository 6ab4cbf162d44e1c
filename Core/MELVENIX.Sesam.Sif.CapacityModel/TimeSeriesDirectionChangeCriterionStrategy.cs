using MELVENIX.Sesam.SifApi.CapacityModel;

namespace MELVENIX.Sesam.Sif.CapacityModel
{
    /// <summary>Specify strategy in evaluating direction change for Time-Series computations</summary>
    public sealed class TimeSeriesDirectionChangeCriterionStrategy : IDirectionChangeCriterionStrategy
    {
        /// <summary>Compute the direction change criterion</summary>
        /// <param name="angleAnalysisPerResultPoint">Angle analysis per result point - where the fatigue is to be considered</param>
        /// <param name="hotSpotFinalResults">Environmental stress states per result point</param>
        /// <param name="rainflowCycleCounts">The result of the rainflow-counting.
        /// In the Rainflow analysis we take each pair of nonzero turning points in the
        /// arrays "ppoint" and "qpoint",	and establish an "s1,s2"-pair according to the formulas,
        /// provided that "ppoint" &lt; "qpoint": the first point of the "sn" stress range element
        /// is equal to "stress(ppoint)" and the second point is "stress(qpoint)".</param>
        /// <returns>Hot spot final results dictionary with one item per result point, because of 'maximum per result point' post action</returns>
        public SortedDictionary<int, DirectionChangeCriterionResult> Compute(SortedDictionary<int, IAngleAnalysis> angleAnalysisPerResultPoint, SortedDictionary<int, List<HotSpotFinalResult>> hotSpotFinalResults, List<List<IRainflowCycleCount>> rainflowCycleCounts)
        {
            // Only the angle analyses are used here; the hot-spot results and the rainflow counts
            // are accepted but not read.
            var valuesPerResultPoint = new SortedDictionary<int, DirectionChangeCriterionResult>();

            foreach (var kvp in angleAnalysisPerResultPoint)
            {
                var (resultPoint, timeSeriesPrincipalStressPreconditioner) = kvp;
                // The 10.0 is fixed and passed into the angle analysis; each result point ends up
                // with exactly one result.
                var (sorted, isWarning) = timeSeriesPrincipalStressPreconditioner.GetMaxAngularExcursion(10.0);
                valuesPerResultPoint[resultPoint] = new DirectionChangeCriterionResult(sorted, isWarning);
            }

            return valuesPerResultPoint;
        }
    }
}
