/*
 * Computes an arc length between a first and a last scalar point.
 */
namespace MELVENIX.Sesam.SifApi.CapacityModel
{
    public interface IFatigueArcLengthComputer
    {
        double ArcLength(double firstPoint, double lastPoint);
    }
}
