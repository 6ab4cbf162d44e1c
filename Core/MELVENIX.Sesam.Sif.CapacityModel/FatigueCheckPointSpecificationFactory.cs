/*
 * Creates immutable fatigue check point specifications behind their interface, passing every value
 * straight to the constructor without validation.
 */
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;
using MELVENIX.Sesam.SifApi.CapacityModel;

namespace MELVENIX.Sesam.Sif.CapacityModel
{
  public static class FatigueCheckPointSpecificationFactory
  {
    public static IFatigueCheckPointSpecification Create(SesamFatigueHotSpotType type, SesamFatigueHotSpotEffectiveStressMethodS4341 method, SesamFatigueHotSpotRpc203AlphaMethod alphaMethod, double alpha, SesamFatigueAngleUnit angleUnit, double angleTolerance)
    {
      return new FatigueCheckPointSpecification(type, method, alphaMethod, alpha, angleUnit, angleTolerance);
    }
  }
}
