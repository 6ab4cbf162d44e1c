/*
 * Computes the utilization for Equation 6.74 in the same way as Equation 6.73, with three
 * differences: it uses the stiffener-side capacities NksRd and MstRd, divides the plate-side load
 * by 24 rather than 12, and gives v_A a positive sign. Formula reads the z component of
 * CrossSectionDistanceXyzStar, takes the four coefficients from GetABCD and hands them to
 * ComputeUsageFactor. Check turns the result into a Utilization.
 */
using System;
using MELVENIX.Sesam.CodeCheck.Core;
using MELVENIX.Sesam.CodeCheck.Core.RuleModel;

namespace MELVENIX.Sesam.CodeCheck.Plates.StiffenerChecks.Criteria
{
    public class ContinuousStiffenerCheckSubCriterion3 : CriterionDefinition<StiffenerCheckModel, StiffenerLoads>
    {
        public ContinuousStiffenerCheckSubCriterion3()
        {
            Reference = "Equation 6.74";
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
            // Mixes the stiffener-side axial capacity NksRd and moment MstRd with the plate-side
            // lateral load read below.
            double N_kRd = rp.NksRd;
            double N_RdE = rp.NRd;
            double M_pRd = rp.MstRd;
            double N_E = rp.NE;

            var css = StiffenerCheck.GetIndependentProperties(c);

            // * Calculate tau_Rd, tau_Rdy
            var tauRd = StiffenerCheck.ResistanceStiffenedPanelToShear(c.Model, css);
            var tau_Rd = tauRd.TauRd;
            var tau_Rdy = tauRd.TauRdy;

            // * Calculate B1 parameter 
            double tau_Sd = c.Loads.TauSd;
            double l = c.Model.StiffenerLength;
            double b1 = UtilityStiffenerFormulas.TensionFieldParameter(c.Model.TensionField, tau_Sd, tau_Rd, tau_Rdy);

            var designLateralLoad = StiffenerCheck.GetDesignLateralLoad(c);
            // |q| and l² are both nonnegative, so the result equals the single-Abs form; q = 10
            // and l = 3 give 90/24 = 3.75.
            double Q_sd = Math.Abs(Math.Abs(designLateralLoad.QSdPlateSide) * Math.Pow(l, 2.0) / 24.0);   //Takes magnitude

            // With N_Sd = 100, N_E = 1000 and MstRd = 50, csa = 0.9 and b2 ≈ 0.0222, so v_A ≈
            // +2.22; N_Sd equal to N_E makes b2 infinite.
            var csa = 1.0 - N_Sd / N_E;
            var b2 = 1.0 / (M_pRd * csa);

            var v_A = N_Sd * b2;
            var v_B = -2.0 * N_Sd / N_RdE;
            // v_C = N_Sd/NksRd + Q_sd·b2; with NksRd = 400, the example gives 0.25 + 3.75·0.0222 ≈
            // 0.333.
            var v_C = N_Sd / N_kRd + Q_sd * b2;

            return new(v_A, v_B, v_C, b1);
        }
    }
}
