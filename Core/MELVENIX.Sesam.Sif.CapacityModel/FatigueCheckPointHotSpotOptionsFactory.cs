/*
 * Creates a FatigueCheckPointHotSpotOptions from specification, geometry options and finite
 * element data and returns it through its interface, passing the three references straight to the
 * constructor in the same order.
 */
using MELVENIX.Sesam.SifApi.CapacityModel;

namespace MELVENIX.Sesam.Sif.CapacityModel
{
  public static class FatigueCheckPointHotSpotOptionsFactory
  {
    public static IFatigueCheckPointHotSpotOptions Create
    (
      IFatigueCheckPointSpecification          fatigueCheckPointSpecification,
      IFatigueCheckPointHotSpotGeometryOptions fatigueCheckPointHotSpotGeometryOptions,
      IFatigueCheckPointHotSpotFiniteElementData   fatigueCheckPointHotSpotFiniteElementData
    )
    {
      return new FatigueCheckPointHotSpotOptions
             (
               fatigueCheckPointSpecification,
               fatigueCheckPointHotSpotGeometryOptions,
               fatigueCheckPointHotSpotFiniteElementData
             );
    }
  }
}
