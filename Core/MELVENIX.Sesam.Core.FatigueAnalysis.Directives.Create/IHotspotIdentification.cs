namespace MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Create;

/// <summary>
/// Interface describing a type that uses hotspot identification.
/// </summary>
public interface IHotspotIdentification
{
    /// <summary>
    /// Controls how hotspots are identified by the user.
    /// </summary>
    HotspotIdentificationType Type { get; }
}
