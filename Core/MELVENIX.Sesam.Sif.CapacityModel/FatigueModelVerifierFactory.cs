namespace MELVENIX.Sesam.Sif.CapacityModel;

using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.CapacityModel;
using MELVENIX.Sesam.SifApi.Core;

/// <summary>
/// Factory class for creating instances of fatigue model verifier.
/// </summary>
public static class FatigueModelVerifierFactory
{
    /// <summary>
    /// Creates a fatigue model verifier.
    /// </summary>
    /// <param name="sesamFatigueHotSpotRpc203Type">SESAM Fatigue Hot Spot Type.</param>
    /// <param name="sesamFatigueHotSpotEffectiveStressRpc203MethodS4341">SESAM Fatigue Hot Spot Effective Stress Method S4341.</param>
    /// <param name="hotSpotNode">Hot spot node identifier.</param>
    /// <param name="directionWeldNormalLine">Unit vector for weld normal line.</param>
    /// <param name="directionWeldLine">Unit vector for weld line line.</param>
    /// <param name="fatigueCheckPointHotSpotFiniteElementData">SIF data required for the fatigue model.</param>
    /// <param name="fatigueCheckPointHotSpotGeometryOptions">Geometry options for fatigue.</param>
    /// <param name="startNodes">List of starting node identifiers for processing.</param>
    public static IFatigueModelVerifier Create(
        CoreDefinitions.SesamFatigueHotSpotType sesamFatigueHotSpotRpc203Type,
        CoreDefinitions.SesamFatigueHotSpotEffectiveStressMethodS4341 sesamFatigueHotSpotEffectiveStressRpc203MethodS4341,
        int hotSpotNode,
        double[] directionWeldNormalLine,
        double[] directionWeldLine,
        IFatigueCheckPointHotSpotFiniteElementData fatigueCheckPointHotSpotFiniteElementData,
        IFatigueCheckPointHotSpotGeometryOptions? fatigueCheckPointHotSpotGeometryOptions,
        List<int> startNodes)
    {
        // Passes every argument straight through without checking it, so a null element data, a
        // null or wrong-length direction array, or an empty start node list reaches
        // FatigueModelVerifier as given. Only the geometry options are declared nullable here. The
        // weld normal and weld line directions are described as unit vectors, but nothing here
        // normalises them or checks that they are perpendicular, so callers must supply them ready
        // to use.
        return new FatigueModelVerifier(
            sesamFatigueHotSpotRpc203Type,
            sesamFatigueHotSpotEffectiveStressRpc203MethodS4341,
            hotSpotNode,
            directionWeldNormalLine,
            directionWeldLine,
            fatigueCheckPointHotSpotFiniteElementData,
            fatigueCheckPointHotSpotGeometryOptions,
            startNodes);
    }
}
