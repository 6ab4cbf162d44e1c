/*
 * Groups the patch type, extrapolation type and interpolation type chosen for a hot spot's
 * geometry, all as read-only values.
 */
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.SifApi.CapacityModel
{
	public interface IFatigueCheckPointHotSpotGeometryOptions
    {
        CoreDefinitions.SesamFatigueHotSpotPatchType SesamFatigueHotSpotPatchType { get; }
        CoreDefinitions.SesamFatigueHotSpotExtrapolationType SesamFatigueHotSpotExtrapolationType { get; }
        CoreDefinitions.SesamFatigueHotSpotInterpolationType SesamFatigueHotSpotInterpolationType { get; }
    }
}
