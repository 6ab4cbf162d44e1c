namespace MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Create;

/// <summary>
/// Coordinate systems that may be used in fatigue checks.
/// </summary>
public enum CoordinateSystemType
{

    /// <summary>
    /// Unknown is the last member, not the zero value.
    /// </summary>
    CurrentSuperElement,
    TopLevelSuperElement,
    Unknown
}
