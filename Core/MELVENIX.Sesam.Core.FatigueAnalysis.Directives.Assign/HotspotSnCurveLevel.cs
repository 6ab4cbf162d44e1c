namespace MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Assign;

/// <summary>
/// Controls which SN curve to apply to high cyle or low cyle response.
/// </summary>
public enum HotspotSnCurveLevel
{
    /// <summary>
    /// High cycle response.
    /// </summary>
    High,
    /// <summary>
    /// Low cycle response.
    /// </summary>
    Low
}
