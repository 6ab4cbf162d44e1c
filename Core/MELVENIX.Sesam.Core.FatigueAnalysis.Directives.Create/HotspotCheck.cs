/*
 * Hot spot check point definition: a named hot spot with its identification, further
 * identifications for the T2 and T3 interpolation points, an auxiliary point and the coordinate
 * system they use.
 */
namespace MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Create;
public class HotspotCheck : IFatigueCheckPoints
{
    /// <summary>
    /// Type has neither an initializer nor a setter, so it always holds the enum's default value.
    /// </summary>
    public CreationType Type { get; }
    public HotspotSelectionType SelectionType { get; set; } = HotspotSelectionType.Unknown;
    public string HotspotName { get; set; }
    public string Description { get; set; }
    public IHotspotIdentification HotspotIdentification { get; set; }
    public IHotspotIdentification HotspotIdentificationInterpolationPointT2 { get; set; }
    public IHotspotIdentification HotspotIdentificationInterpolationPointT3 { get; set; }
    public IHotspotAuxiliaryPoint HotspotAuxiliaryPoint { get; set; }

    /// <summary>
    /// Coordinate system for hotspot identification coordinates.
    /// </summary>
    public CoordinateSystemType CoordinateSystemType { get; set; } = CoordinateSystemType.Unknown;
}
