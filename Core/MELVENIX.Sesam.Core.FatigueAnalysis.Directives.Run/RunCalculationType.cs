namespace MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Run;

/// <summary>
/// Controls which kind of fatigue check to run.
/// </summary>
public enum RunCalculationType
{
    /// <summary>
    /// Not specified.
    /// </summary>
    Unknown,
    /// <summary>
    /// Check fatigue loading of super elements.
    /// </summary>
    ElementFatigueCheck,
    /// <summary>
    /// Check fatigue loading at joints.
    /// </summary>
    HotspotFatigueCheckPlate,
    /// <summary>
    /// Check fatigue loading at joints.
    /// </summary>
    HotspotFatigueCheckPlateMultiDir,
    /// <summary>
    /// Perform fatigue loading check based on multiaxial stresses and elastic SN curves.
    /// </summary>
    HotspotMultiaxial
}
