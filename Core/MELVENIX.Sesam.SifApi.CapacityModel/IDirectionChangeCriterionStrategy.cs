using System.Collections.Generic;

namespace MELVENIX.Sesam.SifApi.CapacityModel
{
    /// <summary>
    /// Strategy interface for the §3.5 direction change criterion (RP C203 (2024)).
    /// Evaluates whether proportional loading cycles are complete, and applies a ½ factor
    /// to fatigue damage when the criterion holds.
    /// </summary>
    public interface IDirectionChangeCriterionStrategy
    {
        /// <summary>
        /// Computes the direction change criterion result for every result point.
        /// </summary>
        /// <param name="angleAnalysisPerResultPoint">Angle analysis data per result point.</param>
        /// <param name="hotSpotFinalResults">Raw stress results per result point per time step.</param>
        /// <param name="rainflowCycleCounts">Rainflow cycle counts per result point.</param>
        /// <returns>Direction change result per result point (indexed by SortedDictionary key = result point index).</returns>
        SortedDictionary<int, DirectionChangeCriterionResult> Compute(
            SortedDictionary<int, IAngleAnalysis> angleAnalysisPerResultPoint,
            SortedDictionary<int, List<HotSpotFinalResult>> hotSpotFinalResults,
            List<List<IRainflowCycleCount>> rainflowCycleCounts);
    }
}
