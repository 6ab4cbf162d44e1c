/*
 * Hot spot identified by an external element number and a position in Xi, Yi, Zi coordinates; Type
 * is fixed to ElementCoordinates.
 */
namespace MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Create;

public class ElementCoordinatesIdentification : IHotspotIdentification
{
    public HotspotIdentificationType Type { get; } = HotspotIdentificationType.ElementCoordinates;
    public int ExternalElementNumber { get; set; }
    public float XiCoordinate { get; set; }
    public float YiCoordinate { get; set; }
    public float ZiCoordinate { get; set; }
}
