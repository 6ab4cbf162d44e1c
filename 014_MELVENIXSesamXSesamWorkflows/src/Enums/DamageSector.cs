namespace MELVENIX.SesamX.SesamWorkflows.Enums;

/// <summary>
/// Damage sector direction
/// </summary>
public enum DamageSector
{
    /// <summary>
    /// Perpendicular damage
    /// </summary>
    Perpendicular,

    /// <summary>
    /// Parallel damage
    /// </summary>
    Parallel
}
