/*
 * Converts a hot spot definition from JSON. It copies the side, type and method enums and wraps
 * the angular tolerance, the alpha and each SnCurve entry in their SifSrl types.
 */
using System.Collections.Generic;
using MELVENIX.Sesam.Sif.Json;
using MELVENIX.Sesam.SifApi.ResultInterpreter;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.Sif.ResultInterpreter;

public class SifSrlHotSpotDefinition : ISifSrlHotSpotDefinition
{
    public SifSrlHotSpotDefinition(HotSpotDefinitionJson other)
    {
        FatigueCheckPointSide = other.FatigueCheckPointSide;
        HotSpotType = other.HotSpotType;
        HotSpotMethod = other.HotSpotMethod;
        AngularTolerance = new SifSrlAngularTolerance(other.AngularTolerance);
        Alpha = new SifSrlAlpha(other.Alpha);
        // A fresh list is filled in JSON order, with one SifSrlSnCurve per entry. An empty JSON
        // list gives an empty list, while a null one makes the constructor throw.
        SnCurve = new List<ISifSrlSnCurve>();
        foreach (var item in other.SnCurve)
        {
            SnCurve.Add(new SifSrlSnCurve(item));
        }
    }
    public SesamFatigueCheckPointSide FatigueCheckPointSide { get; set; }
    public SesamFatigueHotSpotType HotSpotType { get; set; }
    public SesamFatigueHotSpotEffectiveStressMethodS4341 HotSpotMethod { get; set; }
    public ISifSrlAngularTolerance AngularTolerance { get; set; }
    public ISifSrlAlpha Alpha { get; set; }
    public List<ISifSrlSnCurve> SnCurve { get; set; }
}
