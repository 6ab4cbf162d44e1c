using MELVENIX.Sesam.Results.Floating.Core;

namespace MELVENIX.Sesam.Results.Floating.Accumulation;

/// <summary>
/// Accumulated fatigue data for a check point, combining damage across all load cases.
/// </summary>
public record AccumulatedFatigueData
{
    /// <summary>
    /// The largest accumulated damage value across all load cases and sides.
    /// </summary>
    public double Damage { get; init; }

    /// <summary>
    /// The plate side on which the largest damage was found.
    /// </summary>
    public string PlateSide { get; init; } = default!;

    /// <summary>
    /// The direction type producing the largest damage across all load cases and sides.
    /// </summary>
    public DamageType? DominatingDamageType { get; init; }
}
