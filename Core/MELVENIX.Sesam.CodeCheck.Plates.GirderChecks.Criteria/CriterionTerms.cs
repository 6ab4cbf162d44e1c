namespace MELVENIX.Sesam.CodeCheck.Plates.GirderChecks.Criteria
{
    using System;
    using MELVENIX.Sesam.CodeCheck.Core.RuleModel;

    /// <summary>
    /// The girder beam column simply supported check criterion.
    /// </summary>
    public static class CriterionTerms
    {
        /// <summary>
        /// The first fraction in criterion equation.
        /// </summary>
        public static double FirstFraction(double nxSd, double nkRd)
        {
            // This is the axial force divided by the buckling resistance that is passed in. There
            // is no guard, so a zero resistance gives infinity or NaN.
            return nxSd / nkRd;
        }

        /// <summary>
        /// The second fraction in criterion 7.9.
        /// </summary>
        public static double SecondFraction(double nxSd, double nRd)
        {
            // The factor −2 makes this term reduce the total when nxSd is positive. For example,
            // nxSd = 10 and nRd = 100 give −0.2.
            return -2 * nxSd / nRd;
        }

        /// <summary>
        /// The third fraction in criterion equation.
        /// </summary>
        public static double ThirdFraction(double a1, double a2, double r1, double r2)
        {
            // This is the combined moment divided by the capacity times the amplification
            // denominator. For example, a1 + a2 = 60, r1 = 300 and r2 = 0.5 give 60/150 = 0.4.
            return (a1 + a2) / (r1 * (1 - r2));
        }

        /// <summary>
        /// The maximum moment for a simply supported beam.
        /// </summary>
        public static double MaxMomentSimplySupportedBeam(DesignLateralPressure designLateralPressure, double qSd,  double l)
        {
            // Only the sign of the pressure comes from the enum, and the magnitude of qSd is
            // always used. For example, qSd = 8 and l = 4 give 16 for positive pressure and −16
            // for negative pressure.
            if (designLateralPressure == DesignLateralPressure.Positive)
                return Math.Abs(qSd) * (Math.Pow(l, 2) / 8);
            if (designLateralPressure == DesignLateralPressure.Negative)
                return -Math.Abs(qSd) * (Math.Pow(l, 2) / 8);
            return 0;
        }

        /// <summary>
        /// The u term factor that include the shear term in some of the criterion.
        /// </summary>
        public static double TheShearTermU(StiffenerChecks.StiffenerCheckModel.TensionFieldOption tensionFieldAction, double tauXYSd, double tauRdy, double tauRd)
        {
            // The squared shear ratio uses TauRdy for an external tension field and TauRd for an
            // internal one. Any other option leaves shear out with a value of 0.
            if (tensionFieldAction == StiffenerChecks.StiffenerCheckModel.TensionFieldOption.ExternalTensionField)
                return Math.Pow(tauXYSd / tauRdy, 2.0);
            if (tensionFieldAction == StiffenerChecks.StiffenerCheckModel.TensionFieldOption.InternalTensionField)
                return Math.Pow(tauXYSd / tauRd, 2.0);
            return 0;
        }
    }
}
