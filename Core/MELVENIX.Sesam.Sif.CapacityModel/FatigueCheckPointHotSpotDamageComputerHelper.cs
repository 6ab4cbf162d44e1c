/*
 * Computes the fatigue damage of one hot-spot result point from a list of stress cycles and packs
 * it together with the cycle count.
 */
using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.CapacityModel;

namespace MELVENIX.Sesam.Sif.CapacityModel
{
  public static class FatigueCheckPointHotSpotDamageComputerHelper
  {
    public static (int, double[]) ComputeAndAddDamage
    (
      ISnCurveSpecification snCurveSpec,
      ITimeStepInformation  hotSpotTimeStepInformation,
      List<(double, double)>  cycles,
      int                   resultPointNumber,
      double                thicknessCorrectionFactor
    )
    {
      var damageComputer = FatigueDamageComputerFactory.Create
                            (
                              snCurveSpec,
                              hotSpotTimeStepInformation.LengthOfTimeHistory,
                              thicknessCorrectionFactor
                            );
      var damage        = damageComputer.FatigueDamage(cycles);
      // The damage from the computer is multiplied by the time history length. For example, 2e-6
      // with a length of 3600 gives 7.2e-3, and with 150 cycles the returned array is {7.2e-3,
      // 150}, with the count stored as a double.
      var hotSpotDamage = damage * hotSpotTimeStepInformation.LengthOfTimeHistory;
      return (resultPointNumber, new double [] {hotSpotDamage, cycles.Count});
    } // ComputeAndAddDamage
  } // FatigueCheckPointHotSpotDamageComputerHelper
}
