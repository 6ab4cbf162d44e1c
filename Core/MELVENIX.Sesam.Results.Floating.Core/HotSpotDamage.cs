/*
 * Holds hot-spot maximum damage values for the normal and parallel directions, each split into
 * upper and lower. It also stores a separate side value for each direction.
 */
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.Results.Floating.Core;

public class HotSpotDamage : ISesamDamageData
{
    public double MaxDamageNormalUpper { get; init; }

    public double MaxDamageNormalLower { get; init; }

    public double MaxDamageParallelUpper { get; init; }

    public double MaxDamageParallelLower { get; init; }

    public SesamFatigueCheckPointSide SideDamageNormal { get; init; }

    public SesamFatigueCheckPointSide SideDamageParallel { get; init; }
}
