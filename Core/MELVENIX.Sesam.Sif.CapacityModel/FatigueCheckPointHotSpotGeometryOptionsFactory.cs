/*
 * Builds a FatigueCheckPointHotSpotGeometryOptions from patch, extrapolation and interpolation
 * choices and returns it as its interface, so callers depend only on
 * IFatigueCheckPointHotSpotGeometryOptions.
 */
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;
using MELVENIX.Sesam.SifApi.CapacityModel;

namespace MELVENIX.Sesam.Sif.CapacityModel
{
  public static class FatigueCheckPointHotSpotGeometryOptionsFactory
  {
    public static IFatigueCheckPointHotSpotGeometryOptions Create
    (
      SesamFatigueHotSpotPatchType
        sesamFatigueHotSpotPatchType, // Requested patch type to calculate nodal stress,
      SesamFatigueHotSpotExtrapolationType
        sesamFatigueHotSpotExtrapolationType, // Extrapolation method,
      SesamFatigueHotSpotInterpolationType
        sesamFatigueHotSpotInterpolationType
    )
    // Interpolation method
    {
      // The arguments go through in the order the constructor expects; swapping them would not
      // compile, because each has its own enum type.
      return new FatigueCheckPointHotSpotGeometryOptions
             (
               sesamFatigueHotSpotPatchType,
               sesamFatigueHotSpotExtrapolationType,
               sesamFatigueHotSpotInterpolationType
             );
    } // Create
  }
}
