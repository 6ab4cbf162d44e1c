/*
 * Copies the element ids of a HotSpotPatchJson into a new list, so later changes to either list do
 * not affect the other.
 */
using System.Collections.Generic;
using MELVENIX.Sesam.Sif.Json;
namespace MELVENIX.Sesam.Sif.ResultInterpreter;

public class SifSrlHotSpotPatch : MELVENIX.Sesam.SifApi.ResultInterpreter.ISifSrlHotSpotPatch
{
    public SifSrlHotSpotPatch(HotSpotPatchJson other)
    {
        Elements = new List<int>(other.Elements);
    }
    public List<int> Elements { get; set; }
}
