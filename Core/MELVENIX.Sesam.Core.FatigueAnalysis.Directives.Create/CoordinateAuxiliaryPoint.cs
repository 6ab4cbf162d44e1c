/*
 * Auxiliary point entered as an X, Y, Z position; its Type is fixed to Coordinates at
 * construction.
 */
namespace MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Create;

public class CoordinateAuxiliaryPoint : IEnterAuxiliaryPoint
{
    public EnterAuxiliaryPoint Type { get; } = EnterAuxiliaryPoint.Coordinates;
    public float XCoordinate { get; set; }
    public float YCoordinate { get; set; }
    public float ZCoordinate { get; set; }
}
