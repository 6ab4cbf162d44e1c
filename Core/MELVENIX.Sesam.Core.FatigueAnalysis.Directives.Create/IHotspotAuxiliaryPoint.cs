namespace MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Create;

/// <summary>
/// Interface for types that may hold an optional hotspot auxillary point.
/// </summary>
public interface IHotspotAuxiliaryPoint
{
    /// <summary>
    /// Should the optional auxiliary point be entered or skipped.
    /// </summary>
    HotspotAuxiliaryPointType Type { get; }
}
