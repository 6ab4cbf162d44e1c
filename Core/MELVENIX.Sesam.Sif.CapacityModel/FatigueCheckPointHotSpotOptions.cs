/*
 * Bundles the three inputs of a hot-spot fatigue check point, its specification, geometry options
 * and finite element data, into one object whose references can't change after construction and
 * which is exposed through IFatigueCheckPointHotSpotOptions.
 */
using MELVENIX.Sesam.SifApi.CapacityModel;

namespace MELVENIX.Sesam.Sif.CapacityModel
{
  public class FatigueCheckPointHotSpotOptions
    : IFatigueCheckPointHotSpotOptions
  {
    public FatigueCheckPointHotSpotOptions
    (
      IFatigueCheckPointSpecification          fatigueCheckPointSpecification,
      IFatigueCheckPointHotSpotGeometryOptions fatigueCheckPointHotSpotGeometryOptions,
      IFatigueCheckPointHotSpotFiniteElementData   fatigueCheckPointHotSpotFiniteElementData
    )
    {
      // References are stored as passed, with no null checks, so each property returns exactly the
      // object the caller supplied.
      FatigueCheckPointSpecification    =  fatigueCheckPointSpecification;
      FatigueCheckPointHotSpotGeometryOptions =  fatigueCheckPointHotSpotGeometryOptions;
      FatigueCheckPointHotSpotFiniteElementData =  fatigueCheckPointHotSpotFiniteElementData;
    }

    public IFatigueCheckPointSpecification
    FatigueCheckPointSpecification {get;}

    public IFatigueCheckPointHotSpotGeometryOptions
    FatigueCheckPointHotSpotGeometryOptions {get;}

    public IFatigueCheckPointHotSpotFiniteElementData
    FatigueCheckPointHotSpotFiniteElementData {get;}
  }
}
