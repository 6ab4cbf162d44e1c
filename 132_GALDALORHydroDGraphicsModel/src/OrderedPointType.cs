using System;
using OBBEBEX.One.Geometry;

namespace GALDALOR.HydroD.GraphicsModel
{
  /// <summary>
  /// Type of the ordered point.
  /// </summary>
  public enum OrderedPointType
  {
    /// <summary>
    /// Explicit values keep stored or cast numbers stable if members are reordered.
    /// </summary>
    Start = 0,
    End = 1,
    Intermediate = 2,
  }
}
