namespace MELVENIX.SesamX.SesamWorkflows.Enums;

/// <summary>
/// The run types for Fatigue
/// </summary>
public enum FatigueRunType
{
    /// <summary>
    /// Unlike FatigueCheckType, the hotspot run splits into single-direction and multidirectional
    /// plate runs.
    /// </summary>
    Screening,
    HotspotPlate,
    HotspotPlateMultidirectional
}
