/*
 * Computes the utilization for Equation 6.73 by combining axial force with the plate-side lateral
 * load, using the plate-side capacities NkpRd and MpRd. GetABCD builds the coefficients from the
 * resistance parameters, the shear resistance and the design lateral load. Formula passes them,
 * with the third component of CrossSectionDistanceXyzStar, to ComputeUsageFactor, and Check wraps
 * the result in a Utilization.
 */
using System;
using MELVENIX.Sesam.CodeCheck.Core;
using MELVENIX.Sesam.CodeCheck.Core.RuleModel;

namespace MELVENIX.Sesam.CodeCheck.Plates.StiffenerChecks.Criteria
{
    public class ContinuousStiffenerCheckSubCriterion2 : CriterionDefinition<StiffenerCheckModel, StiffenerLoads>
    {
        public ContinuousStiffenerCheckSubCriterion2()
        {
            Reference = "Equation 6.73";
        }

        public override CriterionResult Check(EvaluationContext<StiffenerCheckModel, StiffenerLoads> c)
        {
            return new CriterionResult(
                this,
                new Utilization(Formula(c), 1.0, this, c.Model.CapacityModelId));
        }

        public static double Formula(EvaluationContext<StiffenerCheckModel, StiffenerLoads> c)
        {
            // v_s
            double z = c.Loads.CrossSectionDistanceXyzStar[2];
            // (A,B,C,D)
            var abcd = GetABCD(c);
            double v_E = abcd.A;
            double v_F = abcd.B;
            double v_G = abcd.C;
            double z2 = abcd.D;

            // Calculate usage factor
            double usageFactor = ContinuousStiffenerCheckCriterion.ComputeUsageFactor(z, v_E, v_F, v_G, z2);

            return usageFactor;
        }

        /// <summary>
        /// Calculate parameters of the Equation 6.68..6.70 for determining utilization factor.
        /// </summary>
        public static (double A, double B, double C, double D) GetABCD(EvaluationContext<StiffenerCheckModel, StiffenerLoads> c)
        {
            var rp = StiffenerCheck.ResistanceParametersStiffeners(c);
            double N_Sd = c.Loads.Nsd;
            // On plate side, we use Nkp
            double N_kRd = rp.NkpRd;
            double N_RdE = rp.NRd;
            double M_pRd = rp.MpRd;
            double N_E = rp.NE;

            var css = StiffenerCheck.GetIndependentProperties(c);

            // * Calculate tau_Rd, tau_Rdy
            var tauRd = StiffenerCheck.ResistanceStiffenedPanelToShear(c.Model, css);
            var tau_Rd = tauRd.TauRd;
            var tau_Rdy = tauRd.TauRdy;

            // * Calculate B1 parameter 
            double tau_Sd = c.Loads.TauSd;
            double l = c.Model.StiffenerLength;
            // tau_Rd and tau_Rdy are used only here; the returned D is this tension field
            // parameter, not a distance.
            double b1 = UtilityStiffenerFormulas.TensionFieldParameter(c.Model.TensionField, tau_Sd, tau_Rd, tau_Rdy);

            var designLateralLoad = StiffenerCheck.GetDesignLateralLoad(c);
            // The sign of the load is dropped: q = -10 and l = 3 give Q_sd = 10·9/12 = 7.5.
            double Q_sd = Math.Abs(designLateralLoad.QSdPlateSide) * Math.Pow(l, 2.0) / 12.0;

            // b2 scales by 1/(1 − N_Sd/N_E): N_Sd = 100, N_E = 1000 and M_pRd = 50 give csa = 0.9
            // and b2 = 1/45 ≈ 0.0222; N_Sd equal to N_E makes csa zero and b2 infinite.
            var csa = 1.0 - N_Sd / N_E;
            var b2 = 1.0 / (M_pRd * csa);

            // The sign is negative here, unlike in Equation 6.74, so the example above gives v_A =
            // −100/45 ≈ −2.22.
            var v_A = -N_Sd * b2;
            var v_B = -2.0 * N_Sd / N_RdE;
            var v_C = N_Sd / N_kRd + Q_sd * b2;

            return new(v_A, v_B, v_C, b1);
        }
    }
}
