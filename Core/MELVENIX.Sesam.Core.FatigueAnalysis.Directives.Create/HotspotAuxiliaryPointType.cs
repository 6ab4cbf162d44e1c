namespace MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Create;

/// <summary>
/// Controls whether the optional auxiliary point will be entered or skipped.
/// </summary>
public enum HotspotAuxiliaryPointType
{
    /// <summary>
    /// Skip the auxiliary point.
    /// </summary>
    Skip,
    /// <summary>
    /// Enter the auxiliary point.
    /// </summary>
    Enter
}
