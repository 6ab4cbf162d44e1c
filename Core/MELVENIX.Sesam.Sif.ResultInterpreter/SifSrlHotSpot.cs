/*
 * Builds a hot spot from its JSON form, keeping the name and wrapping each nested JSON part in its
 * SifSrl counterpart. The whole tree is converted during construction.
 */
using MELVENIX.Sesam.Sif.Json;
namespace MELVENIX.Sesam.Sif.ResultInterpreter;

public class SifSrlHotSpot:MELVENIX.Sesam.SifApi.ResultInterpreter.ISifSrlHotSpot
{
    /// <summary>
    /// Each nested constructor reads from its argument, so a null patch, point, weld normal line or
    /// definition in the JSON makes this constructor throw.
    /// </summary>
    public SifSrlHotSpot(SifHotSpotJson other)
    {
        Name = other.Name;
        HotSpot = new SifSrlHotSpotPoint(other.HotSpot);
        HotSpotPatch = new SifSrlHotSpotPatch(other.HotSpotPatch);
        WeldNormalLine = new SifSrlWeldNormalLine(other.WeldNormalLine);
        HotSpotDefinition = new SifSrlHotSpotDefinition(other.HotSpotDefinition);
    }
    public string Name { get; set; }
    public MELVENIX.Sesam.SifApi.ResultInterpreter.ISifSrlHotSpotPoint HotSpot { get; set; }
    public MELVENIX.Sesam.SifApi.ResultInterpreter.ISifSrlHotSpotPatch HotSpotPatch { get; set; }
    public MELVENIX.Sesam.SifApi.ResultInterpreter.ISifSrlWeldNormalLine WeldNormalLine { get; set; }
    public MELVENIX.Sesam.SifApi.ResultInterpreter.ISifSrlHotSpotDefinition HotSpotDefinition { get; set; }
}
