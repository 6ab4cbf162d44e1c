/*
 * Creates stress curves; construction throws on a non-positive thickness or fewer than four
 * dimensions.
 */
using MELVENIX.Sesam.SifApi.CapacityModel;
using System.Collections.Generic;

namespace MELVENIX.Sesam.Sif.CapacityModel
{
  public static class FatigueCheckPointStressCurveFactory
  {
    public static IFatigueCheckPointStressCurve Create(double elementThicknessAtTheHotSpot, List<FatigueExtrapolateDimension> dimensions)
    {
      return new FatigueCheckPointStressCurve(elementThicknessAtTheHotSpot, dimensions);
    }
  }
}
