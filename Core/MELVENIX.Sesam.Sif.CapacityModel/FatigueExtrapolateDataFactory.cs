/*
 * Builds a FatigueExtrapolateData from the three values that cannot change after construction and
 * returns it through its interface; the caller still has to fill in every guarded property and the
 * Dimensions list.
 */
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.CapacityModel;

namespace MELVENIX.Sesam.Sif.CapacityModel;

public class FatigueExtrapolateDataFactory
{
    public static IFatigueExtrapolateData Create(
        CoreDefinitions.SesamFatigueHotSpotType             sesamFatigueHotSpotRpc203Type,
        CoreDefinitions.SesamFatigueHotSpotEffectiveStressMethodS4341 sesamFatigueHotSpotEffectiveStressRpc203MethodS4341,
        IFatigueCheckPointHotSpotGeometryOptions                   fatigueCheckPointHotSpotGeometryOptions
        ) =>
        new FatigueExtrapolateData(
            sesamFatigueHotSpotRpc203Type,
            sesamFatigueHotSpotEffectiveStressRpc203MethodS4341,
            fatigueCheckPointHotSpotGeometryOptions
        );
}
