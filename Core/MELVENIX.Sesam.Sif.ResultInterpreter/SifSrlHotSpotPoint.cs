/*
 * Copies the check point id and node of a HotSpotJson and wraps its coordinates in a
 * SifSrlCoordinates.
 */
using MELVENIX.Sesam.Sif.Json;
namespace MELVENIX.Sesam.Sif.ResultInterpreter;

public class SifSrlHotSpotPoint : MELVENIX.Sesam.SifApi.ResultInterpreter.ISifSrlHotSpotPoint
{
    public SifSrlHotSpotPoint(HotSpotJson other)
    {
        CheckPointId = other.CheckPointId;
        Node = other.Node;
        // Null coordinates in the JSON make this constructor throw.
        Coordinates = new SifSrlCoordinates(other.Coordinates);
    }
    public int CheckPointId { get; set; }
    public int Node { get; set; }
    public MELVENIX.Sesam.SifApi.ResultInterpreter.ISifSrlCoordinates Coordinates { get; set; }
}
