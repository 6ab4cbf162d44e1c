/*
 * Copies the method and value of an AlphaJson into an ISifSrlAlpha; a null argument makes the
 * constructor throw.
 */
using MELVENIX.Sesam.Sif.Json;
namespace MELVENIX.Sesam.Sif.ResultInterpreter;

public class SifSrlAlpha : MELVENIX.Sesam.SifApi.ResultInterpreter.ISifSrlAlpha
{
    public SifSrlAlpha(AlphaJson other)
    {
        Method = other.Method;
        Value = other.Value;
    }
    public MELVENIX.Sesam.SifApi.Core.CoreDefinitions.SesamFatigueHotSpotRpc203AlphaMethod Method { get; set; }
    public double Value { get; set; }
}
