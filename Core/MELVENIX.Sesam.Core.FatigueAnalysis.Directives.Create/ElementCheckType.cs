namespace MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Create;

/// <summary>
/// Controls how screening checkpoints are written to the creator file.
/// </summary>
public enum ElementCheckType
{
    /// <summary>
    /// Places <see cref="CheckPointsSelectionType.NegativeZSide"/> checkpoints on each
    /// element.
    /// </summary>
    ElementStressPoints,
    /// <summary>
    /// Declaration order fixes the underlying values, so new members belong at the end.
    /// </summary>
    ElementSurfaces,
    ElementCorners,
    /// <summary>
    /// Places a centre checkpoint in the centre of each element.
    /// </summary>
    CentreStressPoints,
    CentreSurfacePoints,
    /// <summary>
    /// Places three screening checkpoints in the centre of each element.
    /// </summary>
    ElementMiddlePlane,
    ElementMembrane,
    CentroidElement,
    CentroidMembrane
}
