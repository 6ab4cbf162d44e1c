/*
 * Copies the angle and its unit from an AngularToleranceJson into an ISifSrlAngularTolerance,
 * storing the angle as given without converting its unit.
 */
using MELVENIX.Sesam.Sif.Json;
namespace MELVENIX.Sesam.Sif.ResultInterpreter;

public class SifSrlAngularTolerance : MELVENIX.Sesam.SifApi.ResultInterpreter.ISifSrlAngularTolerance
{
    public SifSrlAngularTolerance(AngularToleranceJson other)
    {
        Unit = other.Unit;
        Angle = other.Angle;
    }
    public MELVENIX.Sesam.SifApi.Core.CoreDefinitions.SesamFatigueAngleUnit Unit { get; set; }
    public double Angle { get; set; }
}
