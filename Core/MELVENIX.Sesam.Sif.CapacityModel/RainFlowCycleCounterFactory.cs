/*
 * Returns an IRainflowCycleCounter: Create gives a plain RainFlowCycleCountingBy4Point, and
 * CreateExtended gives the extended variant set up with the number of associated stress components
 * and the range method.
 */
using MELVENIX.Sesam.SifApi.CapacityModel;

namespace MELVENIX.Sesam.Sif.CapacityModel;

public static class RainFlowCycleCounterFactory
{
    public static IRainflowCycleCounter Create()
    {
       return new RainFlowCycleCountingBy4Point();

    }

    public static IRainflowCycleCounter CreateExtended(int numberOfAssociatedStressComponents, AssociatedStressRangeMethod associatedStressRangeMethod)
    {
        return new RainFlowCycleCountingBy4PointExtended(numberOfAssociatedStressComponents, associatedStressRangeMethod);
    }
}
