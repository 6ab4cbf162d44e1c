/*
 * Maps a shear/normal ratio method to a strategy. None yields null, so callers must check for it;
 * any value outside the three listed cases throws.
 */
using MELVENIX.Sesam.SifApi.CapacityModel;

namespace MELVENIX.Sesam.Sif.CapacityModel;

/// <summary>
/// Creates the shear / normal stress ratio strategy implementation depending on the selected method.
/// </summary>
public static class ShearNormalRatioStrategyFactory
{
    public static IShearNormalRatioStrategy? Create(ShearNormalRatioMethod method)
    {
        return method switch
        {
            ShearNormalRatioMethod.None => null,
            ShearNormalRatioMethod.GlobalRange => new GlobalRangeShearNormalRatioStrategy(),
            ShearNormalRatioMethod.PerCycle => new PerCycleShearNormalRatioStrategy(
                ShearNormalRatioComputer.S4341SigxxCounterIndex,
                ShearNormalRatioComputer.S4341TauxyAssociatedRangeIndex),
            _ => throw new ArgumentOutOfRangeException(nameof(method), method, "Unknown shear/normal ratio method.")
        };
    }
}
