using System.Collections.Generic;

namespace MELVENIX.Sesam.SifApi.CapacityModel
{
    /// <summary>
    /// Ratio of shear to normal stress range per result point of a hot spot, computed from its final
    /// results and, where a strategy uses them, the rain-flow counts.
    /// </summary>
    public interface IShearNormalRatioStrategy
    {
        SortedDictionary<int, ShearNormalRatioResult> Compute(SortedDictionary<int, List<HotSpotFinalResult>> hotSpotFinalResults, List<List<IRainflowCycleCount>> rainflowCycleCounts);
    }
}
