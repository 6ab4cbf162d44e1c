/*
 * Bundles the check point specification, geometry options and finite element data that together
 * describe a hot spot setup.
 */
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.SifApi.CapacityModel
{
	public interface IFatigueCheckPointHotSpotOptions
    {
        IFatigueCheckPointSpecification FatigueCheckPointSpecification { get; }
        IFatigueCheckPointHotSpotGeometryOptions FatigueCheckPointHotSpotGeometryOptions { get; }
        IFatigueCheckPointHotSpotFiniteElementData FatigueCheckPointHotSpotFiniteElementData { get; }

    }
}
