using MathNet.Numerics;
using MathNet.Numerics.Distributions;

namespace MELVENIX.Sesam.Sif.CapacityModel
{
    /// <summary>
    /// Helpers of the circular (angle) statistics: angular distance in degrees, the modified Bessel
    /// functions of the von Mises model and the standard normal distribution.
    /// </summary>
    public static class CircularMathFunctions
    {
        /// <summary>Shortest distance in degrees between two angles on the circle, in [0, 180].</summary>
        public static double CircularDistance(double angle1Deg, double angle2Deg)
        {
            double d = Math.Abs(angle1Deg - angle2Deg) % 360.0;
            return d > 180.0 ? 360.0 - d : d;
        }

        public static double BesselI0(double x) => SpecialFunctions.BesselI0(x);

        public static double BesselI1(double x) => SpecialFunctions.BesselI1(x);

        /// <summary>Standard normal cumulative distribution.</summary>
        public static double NormalCdf(double x) => Normal.CDF(0.0, 1.0, x);

        /// <summary>Standard normal quantile (inverse cumulative distribution).</summary>
        public static double NormalQuantile(double p) => Normal.InvCDF(0.0, 1.0, p);
    }
}
