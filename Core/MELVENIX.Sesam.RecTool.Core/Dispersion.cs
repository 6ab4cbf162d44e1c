using System;
using MELVENIX.Sesam.RecTool.Core;

namespace MELVENIX.Sesam.RecTool.Core
{
    /// <summary>
    /// Provides methods for calculating dispersion relationships in fluid dynamics.
    /// </summary>
    /// <remarks>The Dispersion class offers iterative algorithms for determining wave number and angular frequency
    /// relationships under user-specified physical parameters such as depth, wave number, and angular frequency. It is
    /// typically used in oceanography and coastal engineering to analyze water wave propagation, with results selected
    /// according to real-world constraints (e.g., positive depth and angular frequency).</remarks>
    ///
    public static class Dispersion
    {
        /// <summary> Solves the dispersion relation with an iterative Newton algorithm. </summary>
        /// <returns> The corresponding wave number </returns>
        /// <exception cref="Exception">Thrown when the frequency or the depth is not positive.</exception>
        public static double GetWaveNumber(double h, double g, double omega)
        {
            // Zero frequency returns zero before the positivity check, so omega = 0 never throws
            // while a non-positive depth with nonzero frequency does.
            if(omega == 0) return 0;
            if (!DepthAndFrequencyIsNonZero(h, omega)) throw new Exception("The specified frequency and depth must be positive.");

            // Deep-water start value k = omega^2/g; for omega = 1 and g = 9.81 it is about 0.102.
            double omega2h = omega * omega / g;
            double k = omega2h;

            const int iterations = 100;
            const double tol = 1e-6;

            for (int i = 0; i < iterations; i++)
            {
                double t = Math.Tanh(k * h);
                // F is the residual k*tanh(kh) - omega^2/g, which is zero at the solution.
                double F = k * t - omega * omega / g;
                // Derivative of k*tanh(kh) with respect to k, using 1 - tanh^2 for the derivative
                // of tanh.
                double dFdk = t + k * h * (1.0 - t * t);
                double kNew = k - F / dFdk;
                // Stops once a step changes k by less than 1e-6 in absolute terms; after 100 steps
                // the last iterate is returned without any error.
                if (NearlyEqual(kNew, k, tol))
                {
                    k = kNew;
                    break;
                }
                k = kNew;
            }
            return k;
        }

        /// <summary> Solves the dispersion relation with an explicit approximation. </summary>
        /// <returns> The corresponding wave number </returns>
        /// <exception cref="Exception">Thrown when the frequency or the depth is not positive.</exception>
        public static double GetWaveNumberApproximate(double h, double g, double omega)
        {
            if (omega == 0) return 0;
            if (!DepthAndFrequencyIsNonZero(h, omega)) throw new Exception("The specified frequency and depth must be positive.");

            double omega2g = omega * omega / g;
            double x = omega2g * h;

            // Caps the exponent at 30 so Exp(-2x) does not underflow for large x.
            double o = 30;
            if (2.0 * x < o) o = 2.0 * x;
            double e = Math.Exp(-o);
            double f;
            // Uses a shallow-water series for x up to 2 and a deep-water correction above it; both
            // give f as the dimensionless kh.
            if (x <= 2)
            {
                f = Math.Sqrt(x) * ((0.031 * x + 0.169) * x + 1);
            }
            else
            {
                f = x + x * e * (2 - 12 * e);
            }

            // One refinement step, applied only below 4.8, where the first estimate is least
            // accurate.
            if (x < 4.8)
            {
                double a = x * x - f * f;
                double b = 1 / (x - a);
                double c = b * (0.5 * Math.Log((f + x) / (f - x)) - f);
                f -= c * a * (1 + c * f * x * b);
            }

            // Converts the dimensionless f back to a wave number, since x = omega^2*h/g gives k =
            // f/h = omega2g*f/x.
            return omega2g * f / x;
        }

        private static bool DepthAndFrequencyIsNonZero(double h, double omega)
        {
            return omega > 0 && h > 0;
        }

        private static bool NearlyEqual(double a, double b, double tol)
        {
            return Math.Abs(a - b) < tol;
        }
    }
}
