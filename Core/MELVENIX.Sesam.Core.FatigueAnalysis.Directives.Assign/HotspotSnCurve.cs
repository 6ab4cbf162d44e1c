/*
 * Assignable directive naming the S-N curve for hot spot checks, stored as a collection and an id,
 * with a level and an algorithm. SnName is a view over the two stored parts. ToString writes the
 * level, the algorithm and the joined curve name after the base text.
 */
using System;
using MELVENIX.Sesam.Core.Directives;

namespace MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Assign;

public class HotspotSnCurve : ExecutionDirective<IAssignable>, IAssignable
{
    public HotspotSnCurve()
    {
        // ctor
    }

    public HotspotSnCurve(HotspotSnCurveLevel level, HotspotSnCurveAlgorithm algorithm, string snName)
    {
        Level = level;
        Algorithm = algorithm;
        SnName = snName;
    }

    public HotspotSnCurveLevel Level { get; set; }
    public HotspotSnCurveAlgorithm Algorithm { get; set; }

    public string SnCurveCollection { get; set; }
    public string SnCurveId { get; set; }
    public string SnName
    {
        // Rebuilds the name from both parts, so "MELVENIX-D-AIR" round-trips; with both parts
        // unset it returns "-".
        get => SnCurveCollection + "-" + SnCurveId;
        set
        {
            // Splitting at the first dash only, "MELVENIX-D-AIR" gives collection MELVENIX and id
            // D-AIR.
            var parsed = value.Split(new[] { '-' }, 2);
            // A value with no dash leaves both stored parts unchanged rather than clearing them.
            if (parsed.Length != 2)
                return;
            SnCurveCollection = parsed[0];
            SnCurveId = parsed[1];
        }
    }

    public override string GetMoniker() => "HOTSPOT-SN-CURVE";

    public override string ToString()
    {
        // Any level other than Low, including unlisted values, prints HIGH.
        var level = Level switch
        {
            HotspotSnCurveLevel.High => "HIGH",
            HotspotSnCurveLevel.Low => "LOW",
            _ => "HIGH"
        };

        // Every algorithm value prints HOTSPOT-MULTIAXIAL.
        var algo = Algorithm switch 
        {
            HotspotSnCurveAlgorithm.HotspotMultiaxial  => "HOTSPOT-MULTIAXIAL",
            _ => "HOTSPOT-MULTIAXIAL"
        };

        return $"{base.ToString()} {level} {algo} {SnCurveCollection}-{SnCurveId}";
    }
}
