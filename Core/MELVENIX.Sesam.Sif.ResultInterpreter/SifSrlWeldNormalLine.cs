/*
 * Wraps the vector of a WeldNormalLineJson in a SifSrlCoordinates; a null vector makes the
 * constructor throw.
 */
using MELVENIX.Sesam.Sif.Json;
namespace MELVENIX.Sesam.Sif.ResultInterpreter;

public class SifSrlWeldNormalLine:MELVENIX.Sesam.SifApi.ResultInterpreter.ISifSrlWeldNormalLine
{
    public SifSrlWeldNormalLine(WeldNormalLineJson other)
    {
        Vector = new SifSrlCoordinates(other.Vector);
    }
    public MELVENIX.Sesam.SifApi.ResultInterpreter.ISifSrlCoordinates Vector { get; set; }
}
