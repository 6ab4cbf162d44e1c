/*
 * Holds the patch, extrapolation and interpolation choices for hot-spot stress evaluation as three
 * read-only values fixed at construction.
 */
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;
using MELVENIX.Sesam.SifApi.CapacityModel;

namespace MELVENIX.Sesam.Sif.CapacityModel
{
  public class FatigueCheckPointHotSpotGeometryOptions
    : IFatigueCheckPointHotSpotGeometryOptions
  {
    public FatigueCheckPointHotSpotGeometryOptions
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
      // Each argument goes unchanged into the property of the same type. There is no validation,
      // so any enum value is accepted, whether defined or not.
      SesamFatigueHotSpotPatchType = sesamFatigueHotSpotPatchType;
      SesamFatigueHotSpotExtrapolationType = sesamFatigueHotSpotExtrapolationType;
      SesamFatigueHotSpotInterpolationType = sesamFatigueHotSpotInterpolationType;
    } // FatigueCheckPointHotSpotGeometryOptions
    /// <summary>
    /// The get-only properties leave no way to change an option after creation; build a new object
    /// instead.
    /// </summary>
    public SesamFatigueHotSpotPatchType
    SesamFatigueHotSpotPatchType {get;}
    // Requested patch type to calculate nodal stress
    public SesamFatigueHotSpotExtrapolationType
    SesamFatigueHotSpotExtrapolationType {get;}
    // Extrapolation method
    public SesamFatigueHotSpotInterpolationType
    SesamFatigueHotSpotInterpolationType {get;}
  } // FatigueCheckPointHotSpotGeometryOptions
}
