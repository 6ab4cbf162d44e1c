/*
 * Hot spot identified by X, Y, Z coordinates plus an external element number; Type is fixed to
 * Coordinates and cannot be set.
 */
namespace MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Create;

public class CoordinatesIdentification : IHotspotIdentification
{
    public HotspotIdentificationType Type { get; } = HotspotIdentificationType.Coordinates;
    public float XCoordinate { get; set; }
    public float YCoordinate { get; set; }
    public float ZCoordinate { get; set; }
    public int ExternalElementNumber { get; set; }
}
