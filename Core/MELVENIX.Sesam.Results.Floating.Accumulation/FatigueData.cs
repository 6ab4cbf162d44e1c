using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.Results.Floating.Accumulation;

/// <summary>
/// Fatigue data for a check point, holding damage values
/// for both normal and parallel (multidirectional) loading directions.
/// </summary>
public record FatigueData
{
    /// <summary>
    /// Maximum damage value for the upper side along the normal direction.
    /// </summary>
    public double MaxDamageNormalUpper { get; init; }

    /// <summary>
    /// Maximum damage value for the lower side along the normal direction.
    /// </summary>
    public double MaxDamageNormalLower { get; init; }

    /// <summary>
    /// Maximum damage value for the upper side along the parallel direction.
    /// </summary>
    public double? MaxDamageParallelUpper { get; init; }

    /// <summary>
    /// Maximum damage value for the lower side along the parallel direction.
    /// </summary>
    public double? MaxDamageParallelLower { get; init; }

    /// <summary>
    /// Plate side identifier (U or L) for the largest damage along the normal direction.
    /// </summary>
    public SesamFatigueCheckPointSide SideDamageNormal { get; init; }
    
    /// <summary>
    /// Plate side identifier (U or L) for the largest damage along the parallel direction.
    /// </summary>
    public SesamFatigueCheckPointSide SideDamageParallel { get; init; }
}
