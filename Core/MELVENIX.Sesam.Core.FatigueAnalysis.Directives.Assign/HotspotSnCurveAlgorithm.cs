namespace MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Assign;

/// <summary>
/// Controls which algorithm to use for calculation of the fatigue
/// SN curve.
/// </summary>
public enum HotspotSnCurveAlgorithm
{
    /// <summary>
    /// Triaxial Mohr Circle, from High and Low cycle SN curves
    /// </summary>
    HotspotMultiaxial
}
