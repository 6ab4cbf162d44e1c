/*
 * Creates the hot spot patch geometry behind its interface by passing every argument straight to
 * the constructor, which computes all distances and the average thickness at once and throws
 * ApplicationException on inconsistent input.
 */
using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.AnalysisModel;
using MELVENIX.Sesam.SifApi.CapacityModel;
using MELVENIX.Sesam.SifApi.Core;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.Sif.CapacityModel;

public static class FatigueCheckPointHotSpotPatchGeometryFactory
{
    public static IFatigueCheckPointHotSpotPatchGeometry Create(int hotSpotNode,
        IFatigueExtrapolateData fatigueExtrapolateData,
        SortedDictionary<int, List<ElementLevelEntry>> elementLevels,
        IFatigueCheckPointHotSpotFiniteElementData fatigueCheckPointHotSpotFiniteElementData,
        SesamCoreContext sesamCoreContext)
    {
        return new FatigueCheckPointHotSpotPatchGeometry(hotSpotNode, fatigueExtrapolateData, elementLevels,
            fatigueCheckPointHotSpotFiniteElementData, sesamCoreContext);
    }
}
