/*
 * Holds the hot-spot type, effective stress method, alpha method with its alpha value, and angle
 * unit with tolerance as an immutable set of values behind the specification interface.
 */
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;
using MELVENIX.Sesam.SifApi.CapacityModel;

namespace MELVENIX.Sesam.Sif.CapacityModel
{
  public class FatigueCheckPointSpecification : IFatigueCheckPointSpecification
  {
    /// <summary>
    /// Values are stored exactly as passed, with no range checks, so any alpha or angle tolerance,
    /// including a negative one, is accepted here.
    /// </summary>
    public FatigueCheckPointSpecification(SesamFatigueHotSpotType type, SesamFatigueHotSpotEffectiveStressMethodS4341 method, SesamFatigueHotSpotRpc203AlphaMethod alphaMethod, double alpha, SesamFatigueAngleUnit angleUnit, double angleTolerance)
    {
      Type = type;
      Method = method;
      AlphaMethod = alphaMethod;
      Alpha = alpha;
      AngleUnit = angleUnit;
      AngleTolerance = angleTolerance;
    }

    public SesamFatigueHotSpotType Type { get; }
    public SesamFatigueHotSpotEffectiveStressMethodS4341 Method { get; }
    public SesamFatigueHotSpotRpc203AlphaMethod AlphaMethod { get; }
    public double Alpha { get; }
    public SesamFatigueAngleUnit AngleUnit { get; }
    public double AngleTolerance { get; }
  }
}
