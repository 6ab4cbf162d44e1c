namespace MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Create;

/// <summary>
/// Controls which side of the plate checkpoints are created on.
/// </summary>
public enum CheckPointsSelectionType
{
    /// <summary>
    /// Place checkpoints on both side of middle plane
    /// </summary>
    BothSide,
    /// <summary>
    /// place hotspot checkpoints on negative Z-axis side (default) of the plate middle plane.
    /// </summary>
    NegativeZSide,
    /// <summary>
    /// place hotspot checkpoints on middle plane of joint elements.
    /// </summary>
    MiddleSide,
    /// <summary>
    /// place hotspot checkpoints on positive Z-axis side of the plate middle plane.
    /// </summary>
    PositiveZSide,
    /// <summary>
    /// place hotspot checkpoints using automatic criterion.
    /// </summary>
    Unknown
}
