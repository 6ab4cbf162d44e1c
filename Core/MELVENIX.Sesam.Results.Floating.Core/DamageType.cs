namespace MELVENIX.Sesam.Results.Floating.Core;

/// <summary>
/// Indicates whether the largest damage value corresponds to normal or parallel direction.
/// </summary>
public enum DamageType
{
    /// <summary>Damage is dominated by stress perpendicular to the plate</summary>
    Perpendicular,

    /// <summary>Damage is dominated by stress parallel to the plate</summary>
    Parallel
}
