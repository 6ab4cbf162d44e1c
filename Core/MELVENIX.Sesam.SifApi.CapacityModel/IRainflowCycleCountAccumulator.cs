/*
 * Feeds hot-spot final results, grouped by key, to rain-flow counters, possibly over several
 * calls, then closes the count with Complete and a residual strategy for half cycles. The counters
 * and their counts are read back through the two list properties.
 */
using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.SifApi.CapacityModel
{
    /// <summary>
    /// Collects the turning points of hot-spot stress histories and counts their cycles.
    /// </summary>
    public interface IRainflowCycleCountAccumulator
    {
        void Accumulate(SortedDictionary<int, List<HotSpotFinalResult>> hotSpotFinalResults, bool addFirstPoint = false, bool isNotFirstSequence = false);
        /// <summary>
        /// Also keeps the turning points for GetTurningPoints to return.
        /// </summary>
        void AccumulateAndStoreTurningPoints(SortedDictionary<int, List<HotSpotFinalResult>> hotSpotFinalResults, bool addFirstPoint = false, bool isNotFirstSequence = false);
        List<IPeakAndValleyData> GetTurningPoints();
        List<IRainflowCycleCounter> RainflowCycleCounters { get; }
        List<List<IRainflowCycleCount>> RainflowCycleCounts { get; }
        void Complete(ResidualStrategy halfCycleStrategy);
    }
}
