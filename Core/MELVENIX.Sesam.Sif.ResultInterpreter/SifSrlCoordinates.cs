/*
 * Copies the X, Y and Z values of a CoordinatesJson into an ISifSrlCoordinates as plain doubles.
 */
using MELVENIX.Sesam.Sif.Json;
namespace MELVENIX.Sesam.Sif.ResultInterpreter;

public class SifSrlCoordinates:MELVENIX.Sesam.SifApi.ResultInterpreter.ISifSrlCoordinates
{

    public SifSrlCoordinates(CoordinatesJson other)
    {
        X = other.X;
        Y = other.Y;
        Z = other.Z;

    }
    public double X { get; set; }
    public double Y { get; set; }
    public double Z { get; set; }
}
