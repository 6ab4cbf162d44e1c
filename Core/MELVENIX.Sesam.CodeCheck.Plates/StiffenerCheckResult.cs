/*
 * Declares enums shared by plate checks for buckling type, effective width method, local
 * coordinate system and stiffener load type.
 */
namespace MELVENIX.Sesam.CodeCheck.Plates
{
  public static class CommonEnums
  {
    public enum BucklingType
    {
      Plate,
      Column,
      FourWayInterpolation
    }

    /// <summary>
    /// No member is 0, so default(EffectiveWidthMethod) holds a value that matches no named method.
    /// </summary>
    public enum EffectiveWidthMethod
    {
      Method1 = 1,
      Method2 = 2
    }

    public enum LocalSystemType
    {
      OnAxis,
      Reference
    }
  }

  /// <summary>
  /// Stiffener load type
  /// </summary>
  public enum LoadTypeEnum
  {
    LongitudinalCompression,
    TransverseCompression,
    ShearCompression,
    LinearVarLongitudinalComp,
    LinearVarTransverseComp,
    CombinedInplaneConstant,
    UniformLateralInplaneCombined,
    /// <summary>
    /// Combination of load conditions.
    /// </summary>
    CombinedInplaneVarying,
  }
}
