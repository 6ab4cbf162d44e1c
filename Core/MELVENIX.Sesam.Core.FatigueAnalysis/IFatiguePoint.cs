namespace MELVENIX.Sesam.Core.FatigueAnalysis;

/// <summary>
/// Represents a point where a fatigue check is performed.
/// </summary>
public interface IFatiguePoint
{
    /// <summary>
    /// The name of the SN curve collection.
    /// </summary>
    public string? SnCurveCollection { get; }
    /// <summary>
    /// The name of the SN curve in SnCurveCollection used for the fatigue check.
    /// </summary>
    public string? SnCurveName { get; }
}
