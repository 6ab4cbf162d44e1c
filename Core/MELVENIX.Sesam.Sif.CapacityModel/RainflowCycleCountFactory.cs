/*
 * Chooses and builds a rainflow cycle count implementation from a method constant. One overload
 * counts a plain time series for the Wohler capacity check. The other counts a single stress
 * component taken from hot-spot results for the multidirectional check. Each overload picks the
 * implementation and which options are passed on.
 */
using MELVENIX.Sesam.SifApi.CapacityModel;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.Sif.CapacityModel;

public static class RainflowCycleCountFactory
{
    // Used for Wohler capacity (S4340) 
    /// <summary>
    /// Create a rainflow cycle count with optional residual handling
    /// </summary>
    /// <param name="timeSeries"></param>
    /// <param name="method"> 0 = 3-point method, 1 = 4-point method</param>
    /// <returns></returns>
    public static IRainflowCycleCount Create(List<double> timeSeries, int method = RainflowCycleCount.Method3Point,
        bool addFirstPoint = false, ResidualStrategy residualStrategy = ResidualStrategy.ApplyCorrectionToAstmAndKeepResiduum)
    {
        // method is compared with the RainflowCycleCount.Method3Point and Method4Point constants.
        switch (method)
        {
            case RainflowCycleCount.Method3Point:
                // The 3-point count always adds the residue (repeated once) as full cycles.
                return residualStrategy == ResidualStrategy.AddResiduumToAstmFiniteCycles
                    ? new RainflowCycleCount(timeSeries, ignoreTheResidual: false)
                    : new RainflowCycleCount(timeSeries, ignoreTheResidual: false);
            case RainflowCycleCount.Method4Point:
                // Only the 4-point path uses addFirstPoint and passes the caller's residual
                // strategy on.
                return new RainFlowCycleCountingBy4Point(timeSeries, addFirstPoint,
                    residualStrategy: residualStrategy);
            // Any other method value builds the same RainflowCycleCount as the 3-point case, with
            // the residual kept.
            default:
                return residualStrategy == ResidualStrategy.AddResiduumToAstmFiniteCycles
                    ? new RainflowCycleCount(timeSeries, ignoreTheResidual: false)
                    : new RainflowCycleCount(timeSeries, ignoreTheResidual: false);
        }
    }

    // Used for multidirectional (S4341)
    public static IRainflowCycleCount Create(RdstressCompRef targetStressComponent, List<HotSpotFinalResult> hotSpotFinalResults, int method = RainflowCycleCount.Method3Point, ResidualStrategy halfCycleStrategy = ResidualStrategy.ApplyCorrectionToAstmAndKeepResiduum)
    {
        // Only the 4-point request passes the caller's halfCycleStrategy through.
        if (method == RainflowCycleCount.Method4Point)
        {
            return new RainflowCycleCount(targetStressComponent, hotSpotFinalResults, method: RainflowCycleCount.Method4Point, halfCycleStrategy: halfCycleStrategy);
        }
        else
        {
            // Every other method value, including unknown ones, gets a 3-point count with a fixed
            // strategy. For example, method 0 with AddResiduumToAstmFiniteCycles still builds with
            // ApplyCorrectionToAstmAndKeepResiduum.
            return new RainflowCycleCount(targetStressComponent, hotSpotFinalResults, method: RainflowCycleCount.Method3Point, halfCycleStrategy: ResidualStrategy.ApplyCorrectionToAstmAndKeepResiduum);
        }
    }
}
