/*
 * Declares enums for lateral pressure sign, girder stress state and column check side; pressure
 * and side members carry explicit integer values.
 */
namespace MELVENIX.Sesam.CodeCheck.Plates.GirderChecks
{
  public enum DesignLateralPressure
  {
    Positive = 0,
    Zero = 1,
    Negative = 2
  }

  public enum GirderStressState
  {
    Tension,
    Zero,
    Compression,
    CompressionAndTension
  }
}

namespace MELVENIX.Sesam.CodeCheck.Plates.StiffenerChecks
{
  public enum ColumnCheckSideOption
  {
    NotDefined = 0,
    PlateSide = 1,
    StiffenerSide = 2,
    BothSides = 3,
  }
}
