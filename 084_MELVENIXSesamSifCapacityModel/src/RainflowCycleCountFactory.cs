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
        // Any method value other than the 4-point one falls back to the 3-point count.
        switch (method)
        {
            case RainflowCycleCount.Method3Point:
                // For the 3-point method, only AddResiduumToAstmFiniteCycles changes behaviour;
                // every other strategy maps to residualToAstmFiniteCycles false.
                return residualStrategy == ResidualStrategy.AddResiduumToAstmFiniteCycles
                    ? new RainflowCycleCount(timeSeries, ignoreTheResidual: false, residualToAstmFiniteCycles: true)
                    : new RainflowCycleCount(timeSeries, ignoreTheResidual: false,
                        residualToAstmFiniteCycles: false);
            case RainflowCycleCount.Method4Point:
                // Only the 4-point method uses addFirstPoint and passes the residual strategy
                // through unchanged.
                return new RainFlowCycleCountingBy4Point(timeSeries, addFirstPoint,
                    halfCycleStrategy: residualStrategy);
            default:
                return residualStrategy == ResidualStrategy.AddResiduumToAstmFiniteCycles
                    ? new RainflowCycleCount(timeSeries, ignoreTheResidual: false, residualToAstmFiniteCycles: true)
                    : new RainflowCycleCount(timeSeries, ignoreTheResidual: false,
                        residualToAstmFiniteCycles: false);
        }
    }

    // Used for multidirectional (S4341)
    public static IRainflowCycleCount Create(RdstressCompRef targetStressComponent, List<HotSpotFinalResult> hotSpotFinalResults, int method = RainflowCycleCount.Method3Point, ResidualStrategy halfCycleStrategy = ResidualStrategy.ApplyCorrectionToAstmAndKeepResiduum)
    {
        // The 3-point branch ignores the requested halfCycleStrategy and always applies
        // ApplyCorrectionToAstmAndKeepResiduum.
        if (method == RainflowCycleCount.Method4Point)
        {
            return new RainflowCycleCount(targetStressComponent, hotSpotFinalResults, method: RainflowCycleCount.Method4Point, halfCycleStrategy: halfCycleStrategy);
        }
        else
        {
            return new RainflowCycleCount(targetStressComponent, hotSpotFinalResults, method: RainflowCycleCount.Method3Point, halfCycleStrategy: ResidualStrategy.ApplyCorrectionToAstmAndKeepResiduum);
        }
    }
}
