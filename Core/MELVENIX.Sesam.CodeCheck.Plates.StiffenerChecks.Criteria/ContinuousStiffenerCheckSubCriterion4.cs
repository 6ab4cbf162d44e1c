/*
 * Computes the utilization for Equation 6.75 from the plate-side capacities NkpRd and MpRd and the
 * plate-side lateral load over l²/24. It differs from Equation 6.73 in two ways: v_A is positive,
 * and v_B is fixed at zero, so no NRd term enters. Formula feeds the z component of
 * CrossSectionDistanceXyzStar and the GetABCD coefficients to ComputeUsageFactor, and Check wraps
 * the result in a Utilization.
 */
using System;
using MELVENIX.Sesam.CodeCheck.Core;
using MELVENIX.Sesam.CodeCheck.Core.RuleModel;

namespace MELVENIX.Sesam.CodeCheck.Plates.StiffenerChecks.Criteria
{
    public class ContinuousStiffenerCheckSubCriterion4 : CriterionDefinition<StiffenerCheckModel, StiffenerLoads>
    {
        public ContinuousStiffenerCheckSubCriterion4()
        {
            Reference = "Equation 6.75";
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
            // D is the tension field parameter computed from the shear stress and the two shear
            // resistances; the shear values serve no other purpose here.
            double b1 = UtilityStiffenerFormulas.TensionFieldParameter(c.Model.TensionField, tau_Sd, tau_Rd, tau_Rdy);

            var designLateralLoad = StiffenerCheck.GetDesignLateralLoad(c);
            // q = 10 and l = 3 give Q_sd = 90/24 = 3.75; the sign of the plate-side load is
            // dropped.
            double Q_sd = Math.Abs(designLateralLoad.QSdPlateSide) * Math.Pow(l, 2.0) / 24.0;

            var csa = 1.0 - N_Sd / N_E;
            // N_Sd = 100, N_E = 1000 and MpRd = 50 give b2 = 1/45 ≈ 0.0222; N_Sd equal to N_E
            // makes b2 infinite.
            var b2 = 1.0 / (M_pRd * csa);

            var v_A = N_Sd * b2;
            // No NRd is read in this method, so the B coefficient is a constant zero for this
            // equation.
            var v_B = 0.0;
            var v_C = N_Sd / N_kRd + Q_sd * b2;

            return new(v_A, v_B, v_C, b1);
        }
    }
}
