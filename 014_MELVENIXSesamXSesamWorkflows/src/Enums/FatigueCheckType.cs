namespace MELVENIX.SesamX.SesamWorkflows.Enums;

/// <summary>
/// The check types for Fatigue
/// </summary>
public enum FatigueCheckType
{
    /// <summary>
    /// Screening is checked before any hotspot assessment.
    /// </summary>
    Screening,
    Hotspot
}
