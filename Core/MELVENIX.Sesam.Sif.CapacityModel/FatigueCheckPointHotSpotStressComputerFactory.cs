/*
 * Creates hot-spot stress computers behind their interface and forwards every argument unchanged
 * to the constructor. That constructor builds the patch geometry and, as a side effect of
 * creation, writes the average hot-spot thickness into the given extrapolation data.
 */
using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.CapacityModel;
using MELVENIX.Sesam.SifApi.Core;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.Sif.CapacityModel
{
  public static class FatigueCheckPointHotSpotStressComputerFactory
  {
    public static IFatigueCheckPointHotSpotStressComputer Create(int hotSpotNode, SesamFatigueElementCheck elementCheck, IFatigueCheckPointHotSpotFiniteElementData fatigueCheckPointHotSpotFiniteElementData, SortedDictionary<int, List<ElementLevelEntry>> elementLevels, List<int> internalResultPointIndex, IFatigueExtrapolateData fatigueExtrapolateData, SesamCoreContext sesamCoreContext)
    {
      return new FatigueCheckPointHotSpotStressComputer(hotSpotNode, elementCheck, fatigueCheckPointHotSpotFiniteElementData, elementLevels, internalResultPointIndex, fatigueExtrapolateData, sesamCoreContext);
    }
  }
}
