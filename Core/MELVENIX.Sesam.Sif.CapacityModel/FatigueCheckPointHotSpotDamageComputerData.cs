/*
 * Holds the state that FatigueCheckPointHotSpotDamageComputer shares with its subclasses: the time
 * step information, the flag telling whether it was set, and the computed damage per result point.
 */
using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.CapacityModel;

namespace MELVENIX.Sesam.Sif.CapacityModel
{
  public class FatigueCheckPointHotSpotDamageComputerData
  {
    protected ITimeStepInformation HotSpotTimeStepInformation;
    protected bool IsHotSpotTimeStepInformationSet;

    protected List<(int, double[])> FatigueDamage;

    public FatigueCheckPointHotSpotDamageComputerData
    (
    )
    {
      IsHotSpotTimeStepInformationSet = false;
    } // FatigueCheckPointHotSpotDamageComputerData
  } // FatigueCheckPointHotSpotDamageComputerData
}
