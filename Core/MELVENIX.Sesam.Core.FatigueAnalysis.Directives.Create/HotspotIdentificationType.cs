namespace MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Create;

/// <summary>
/// Controls how hotspots are identified by the user.
/// </summary>
public enum HotspotIdentificationType
{
    /// <summary>
    /// Use a node number to identify the hotspot location.
    /// </summary>
    Node,
    /// <summary>
    /// Use x, y and z coordinates as a criterion for hotspot identification.
    /// </summary>
    Coordinates,
    /// <summary>
    /// Identify the hotspot location by the node number of the element followed by a local
    /// x, y, and z coordinate within the element.
    /// </summary>
    ElementCoordinates
}
