/*
 * Adapts the static RainflowCycleCountAccumulatorFactory to the
 * IRainflowCycleCountAccumulatorFactory interface. The effective stress, associated range and
 * equivalent stress methods are fixed when the adapter is constructed. Callers then only supply
 * the number of result points for each accumulator they request.
 */
using MELVENIX.Sesam.SifApi.CapacityModel;

namespace MELVENIX.Sesam.Sif.CapacityModel;

public sealed class RainflowCycleCountAccumulatorFactoryAdapter(
    MELVENIX.Sesam.SifApi.Core.CoreDefinitions.SesamFatigueHotSpotEffectiveStressMethod effectiveStressMethod,
    AssociatedStressRangeMethod associatedStressRangeMethod,
    MELVENIX.Sesam.SifApi.Core.CoreDefinitions.SesamFatigueHotSpotPlateMultiDirEquivalentStressMethod equivalentStressMethod):IRainflowCycleCountAccumulatorFactory
{   
    private readonly MELVENIX.Sesam.SifApi.Core.CoreDefinitions.SesamFatigueHotSpotEffectiveStressMethod _effectiveStressMethod = effectiveStressMethod;
    private readonly AssociatedStressRangeMethod _associatedStressRangeMethod = associatedStressRangeMethod;
    private readonly MELVENIX.Sesam.SifApi.Core.CoreDefinitions.SesamFatigueHotSpotPlateMultiDirEquivalentStressMethod _equivalentStressMethod = equivalentStressMethod;

    /// <summary>
    /// Forwards the caller's point count together with the three stored settings, unchanged, to the
    /// static factory.
    /// </summary>
    public IRainflowCycleCountAccumulator Create(int numberOfResultPoints)
    {
        return RainflowCycleCountAccumulatorFactory.Create(numberOfResultPoints, _effectiveStressMethod, _associatedStressRangeMethod, _equivalentStressMethod);
    }
}
