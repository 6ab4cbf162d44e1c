/*
 * Converts an SnCurve from JSON, keeping its institution and name and wrapping its start and end
 * angular tolerances.
 */
using MELVENIX.Sesam.Sif.Json;
namespace MELVENIX.Sesam.Sif.ResultInterpreter;

public class SifSrlSnCurve : MELVENIX.Sesam.SifApi.ResultInterpreter.ISifSrlSnCurve
{
    public SifSrlSnCurve(SnCurveJson other)
    {
        // Start and End are separate objects, each built from its own JSON part; a null part
        // throws.
        Start = new SifSrlAngularTolerance(other.Start);
        End = new SifSrlAngularTolerance(other.End);
        Institution = other.Institution;
        Name = other.Name;
    }

    public MELVENIX.Sesam.SifApi.ResultInterpreter.ISifSrlAngularTolerance Start { get; set; }
    public MELVENIX.Sesam.SifApi.ResultInterpreter.ISifSrlAngularTolerance End { get; set; }
    public string Institution { get; set; }
    public string Name { get; set; }
}
