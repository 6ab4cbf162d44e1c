namespace MELVENIX.Sesam.CodeCheck.Plates.UnstiffenedPlate
{
    /// <summary>
    /// Shared formulas for un-stiffened plate checks.
    /// </summary>
    public class UtilityUnstiffenedFormulas
    {

        /// <summary>
        /// Computes the kp.
        /// </summary>
        /// <param name="psd">The psd.</param>
        /// <param name="widthThicknessRatio">Width thickness ratio.</param>
        /// <param name="fy">The fy.</param>
        /// <param name="halpha">The h alpha.</param>
        /// <returns>System.Double.</returns>
        public static double ComputeKp(double psd, double widthThicknessRatio, double fy, double halpha)
        {
            double kp;
            // Below a pressure of 2 fy / (b/t)², lateral load causes no reduction; for b/t = 50
            // and fy = 355 that threshold is 0.284.
            if (psd < 2 * System.Math.Pow(widthThicknessRatio, -2) * fy)
            {
                kp = 1.0;
            }
            else
            {
                // The floor at zero keeps a large pressure from making the resistance negative.
                kp = System.Math.Max(0.0, 1.0 - halpha * (psd / fy - 2 * System.Math.Pow(widthThicknessRatio, -2)));
            }

            return kp;
        }

        /// <summary>
        /// Computes the lambdac.
        /// </summary>
        /// <param name="widthThicknessRatio">Width thickness ratio.</param>
        /// <param name="fy">The fy.</param>
        /// <param name="E">The e.</param>
        /// <returns>System.Double.</returns>
        public static double ComputeLambdac(double widthThicknessRatio, double fy, double E)
        {
            var lambdac = 1.1 * widthThicknessRatio * System.Math.Sqrt(fy / E);

            return lambdac;
        }

        /// <summary>
        /// Computes the miu.
        /// </summary>
        /// <param name="lambdac">The lambdac.</param>
        /// <returns>System.Double.</returns>
        public static double ComputeMiu(double lambdac)
        {
            var miu = 0.21 * (lambdac - 0.2);
            return miu;
        }

        /// <summary>
        /// Computes the kappa.
        /// </summary>
        /// <param name="lambdac">The lambdac.</param>
        /// <param name="miu">The miu.</param>
        /// <returns>System.Double.</returns>
        public static double ComputeKappa(double lambdac, double miu)
        {
            double kappa = 1.0;
            // The curve applies only between 0.2 and 2. At 0.2 or below, kappa stays 1.
            if (lambdac > 0.2 && lambdac < 2)
            {
                var a = 1.0 + miu + System.Math.Pow(lambdac, 2);
                kappa = (1.0 / (2 * System.Math.Pow(lambdac, 2))) *
                        (a - System.Math.Sqrt(System.Math.Pow(a, 2) - 4 * System.Math.Pow(lambdac, 2)));
            }
            else if (lambdac >= 2.0)
            {
                // The branch above 2 is a separate closed form, so the value is not necessarily
                // continuous at exactly 2.
                kappa = 1.0 / (2 * System.Math.Pow(lambdac, 2)) + 0.07;
            }

            return kappa;
        }

        /// <summary>
        /// Computes the buckling resitance unstiffened plate.
        /// </summary>
        /// <param name="thickness">The thickness.</param>
        /// <param name="plateLength">Length of the plate.</param>
        /// <param name="material">The material.</param>
        /// <param name="kp">The kp.</param>
        /// <param name="kappa">The kappa.</param>
        /// <returns>System.Double.</returns>
        public static double ComputeBucklingResistanceUnstiffenedPlate(double thickness, double plateLength, Material material, double kp, double kappa)
        {
            var E = material.E;
            var fy = material.fy;
            var gammaM = material.GammaM;
            // The value of tik is used as computed and is not capped at 1.
            var tik = 1.3 * (thickness / plateLength) * System.Math.Sqrt(E / fy);
            var fxRd = (tik + kappa * (1 - tik)) * fy * kp / gammaM;
            return fxRd;
        }

        /// <summary>
        /// Computes the h alpha.
        /// </summary>
        /// <param name="widthThicknessRatio">Width thickness ratio.</param>
        /// <returns>System.Double.</returns>
        public static double ComputeHalpha(double widthThicknessRatio)
        {
            // Halpha is zero for b/t up to 15 and then rises by 0.05 for each unit; b/t = 60 gives
            // 2.25.
            var halpha = System.Math.Max(0.0, 0.05 * widthThicknessRatio - 0.75);
            return halpha;
        }
    }
}
