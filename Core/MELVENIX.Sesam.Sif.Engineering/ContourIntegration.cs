/*
 * Gives exact integrals of polynomials built from linear functions. Two methods work over an
 * axis-aligned rectangle in y and z: one for the product of two linear functions and one for a
 * single linear function. The other two work in x from 0 to L, for the product of two or of three
 * linear functions. Each method first multiplies out the coefficients and then applies the exact
 * antiderivative of each power, so no numerical quadrature is used. The methods do not call one
 * another.
 */
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.Engineering
{
    public static class ContourIntegration
    {
        /// <summary>
        /// Integrates (a1+b1*y+c1*z) × (a2+b2*y+c2*z) over the region y1<=y<=y2, z1<=z<=z2
        /// </summary>
        public static double IntegrateProductOfLinearFunctions(double a1, double b1, double c1, double a2, double b2, double c2, double y1, double y2, double z1, double z2)
        {
            // Widths and end powers of both ranges. Despite their names, y1_2_sum and y1_3_sum
            // hold y2 squared and cubed, and z1_2_sum and z1_3_sum hold the powers of z2. Reversed
            // bounds give a negative width and flip the sign of the result.
            double e21 = y2 - y1;
            double e32 = z2 - z1;
            double y1_2 = y1 * y1;
            double y1_2_sum = y2 * y2;
            double y1_3 = y1_2 * y1;
            double y1_3_sum = y1_2_sum * y2;
            double z1_2 = z1 * z1;
            double z1_2_sum = z2 * z2;
            double z1_3 = z1_2 * z1;
            double z1_3_sum = z1_2_sum * z2;

            // Coefficients of the expanded product: ss1 is the constant term, ss2 the y term, ss3
            // the y squared term, ss4 the z squared term, ss5 the yz term and ss6 the z term.
            double ss1 = a1 * a2;
            double ss2 = a1 * b2 + b1 * a2;
            double ss3 = b1 * b2;
            double ss4 = c1 * c2;
            double ss5 = b1 * c2 + c1 * b2;
            double ss6 = a1 * c2 + c1 * a2;
            double dy3 = (y1_3_sum - y1_3) / 3.0;
            double dy2 = (y1_2_sum - y1_2) / 2.0;
            double dz3 = (z1_3_sum - z1_3) / 3.0;
            double dz2 = (z1_2_sum - z1_2) / 2.0;

            // The integral of each monomial splits into a y factor times a z factor. Example: with
            // both functions equal to y (b1 = b2 = 1, all else zero) over 0..1 by 0..2, only q3 is
            // nonzero, q3 = 1 × 1/3 × 2 = 2/3.
            double q1 = ss1 * e21 * e32;
            double q2 = ss2 * dy2 * e32;
            double q3 = ss3 * dy3 * e32;
            double q4 = ss6 * e21 * dz2;
            double q5 = ss4 * e21 * dz3;
            double q6 = ss5 * dy2 * dz2;
            double contour_reinforcement = q1 + q2 + q3 + q4 + q5 + q6;

            return contour_reinforcement;
        }

        /// <summary>
        /// Integrates a+b*y+c*z within the domain y1<y<y2, z1<z<z2
        /// </summary>
        public static double IntegrateLinearFunction(double a, double b, double c, double y1, double y2, double z1, double z2)
        {
            double e21 = y2 - y1;
            double e32 = z2 - z1;
            double y1_2 = y1 * y1;
            double y2_2 = y2 * y2;
            double z1_2 = z1 * z1;
            double z2_2 = z2 * z2;

            // Example: a = 1, b = 2, c = 0 over the unit square gives q1 = 1 and q2 = 2 × 0.5 × 1
            // = 1, so the integral is 2.
            double q1 = a * e21 * e32;
            double dy2 = (y2_2 - y1_2) / 2.0;
            double dz2 = (z2_2 - z1_2) / 2.0;
            double q2 = b * dy2 * e32;
            double q3 = c * e21 * dz2;
            double q123 = q1 + q2 + q3;

            return q123;
        }

        /// <summary>
        /// Integrates (a1+b1*x)*(a2+b2*x) from 0 to L
        /// </summary>
        public static double IntegrateProductOfTwoLinearFunctions(double a1, double b1, double a2, double b2, double L)
        {
            double L2 = L * L;
            double L3 = L2 * L;
            // Example: for (1 + x)² with L = 1, a = 1, b = 2 and c = 1, giving 1 + 2/2 + 1/3 =
            // 7/3.
            double a = a1 * a2;
            double b = a1 * b2 + b1 * a2;
            double c = b1 * b2;
            return a * L + b * L2 / 2 + c * L3 / 3;
        }

        /// <summary>
        /// Integrates (a1+b1*x)*(a2+b2*x)*(a3+b3*x) from 0 to L
        /// </summary>
        public static double IntegrateProductOfThreeLinearFunctions(double a1, double b1, double a2, double b2, double a3, double b3, double L)
        {
            double L2 = L * L;
            double L3 = L2 * L;
            double L4 = L3 * L;
            // The first two factors are expanded into a12, b12 and c12, and that quadratic is then
            // multiplied by the third factor. For (1 + x)³ with L = 1, a = 1, b = 3, c = 3 and d =
            // 1, giving 1 + 1.5 + 1 + 0.25 = 3.75.
            double a12 = a1 * a2;
            double b12 = a1 * b2 + b1 * a2;
            double c12 = b1 * b2;
            double a = a12 * a3;
            double b = a12 * b3 + b12 * a3;
            double c = b12 * b3 + c12 * a3;
            double d = c12 * b3;
            return a * L + b * L2 / 2 + c * L3 / 3 + d * L4 / 4;
        }
    }
}
