/*
 * Supplies shear/normal ratios per result point from the hot-spot final results alone, wherever an
 * IShearNormalRatioStrategy is expected.
 */
using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.CapacityModel;

namespace MELVENIX.Sesam.Sif.CapacityModel
{
    // Thin adapter delegating to the static ShearNormalRatioComputer.ComputeGlobalRange.
    public sealed class GlobalRangeShearNormalRatioStrategy : IShearNormalRatioStrategy
    {
        /// <summary>
        /// The rainflow cycle counts are ignored, so null is accepted and the ratios do not depend
        /// on counted cycles.
        /// </summary>
        public SortedDictionary<int, ShearNormalRatioResult> Compute(
            SortedDictionary<int, List<HotSpotFinalResult>> hotSpotFinalResults,
            List<List<IRainflowCycleCount>>? rainflowCycleCounts)
        {
            return ShearNormalRatioComputer.ComputeGlobalRange(hotSpotFinalResults);
        }
    }
}
