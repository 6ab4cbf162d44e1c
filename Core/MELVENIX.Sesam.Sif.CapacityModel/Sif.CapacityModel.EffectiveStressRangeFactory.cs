using MELVENIX.Sesam.SifApi.CapacityModel;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.Sif.CapacityModel;

/// <summary>
/// Factory for creating IEffectiveStressRange instances.
/// </summary>
public static class EffectiveStressRangeFactory
{
    /// <summary>
    /// Create an IEffectiveStressRange for a single effective stress method (S4341, fillet-weld group).
    /// </summary>
    public static IEffectiveStressRange Create(
        List<int> internalResultPointIndex,
        SesamFatigueHotSpotEffectiveStressMethodS4341 method,
        double alpha)
    {
        // Fillet-weld group; alpha is later multiplied by the thickness correction factor inside
        // the damage computation.
        return new EffectiveStressRangeS4341(internalResultPointIndex, method, alpha);
    }

    /// <summary>
    /// Create an IEffectiveStressRange for a multidirectional effective stress method (CF12, plate group).
    /// </summary>
    public static IEffectiveStressRange Create(
        List<int> internalResultPointIndex,
        double gamma,
        SesamFatigueHotSpotPlateMultiDirEquivalentStressMethod equivalentStressMethod)
    {
        // Uses the Direct effective-stress method, so no 1.12 gamma scaling is applied.
        return new EffectiveStressRangeCF12(internalResultPointIndex, gamma, equivalentStressMethod);
    }

    /// <summary>
    /// Create an IEffectiveStressRange for a multidirectional effective stress method with
    /// explicit effective-stress method (CF12, plate group).
    /// </summary>
    public static IEffectiveStressRange Create(
        List<int> internalResultPointIndex,
        SesamFatigueHotSpotEffectiveStressMethodS4341 method,
        double gamma,
        SesamFatigueHotSpotPlateMultiDirEquivalentStressMethod equivalentStressMethod)
    {
        // Passing WithAlphaScaling here scales gamma by 1.12 in the constructor.
        return new EffectiveStressRangeCF12(internalResultPointIndex, method, gamma, equivalentStressMethod);
    }
}
