/*
 * Computes the utilization for Equation 6.77 with the same coefficient pattern as Equation 6.73,
 * but with a positive v_A. It uses NksRd, NRd and MstRd together with the stiffener-side lateral
 * load over l²/12. GetABCD returns the coefficients and the tension field parameter, Formula
 * passes them with the z component of CrossSectionDistanceXyzStar to ComputeUsageFactor, and Check
 * turns the result into a Utilization.
 */
using System;
using MELVENIX.Sesam.CodeCheck.Core;
using MELVENIX.Sesam.CodeCheck.Core.RuleModel;

namespace MELVENIX.Sesam.CodeCheck.Plates.StiffenerChecks.Criteria
{
    public class ContinuousStiffenerCheckSubCriterion5 : CriterionDefinition<StiffenerCheckModel, StiffenerLoads>
    {
        public ContinuousStiffenerCheckSubCriterion5()
        {
            Reference = "Equation 6.77";
        }

        public override CriterionResult Check(EvaluationContext<StiffenerCheckModel, StiffenerLoads> c)
        {
            return new CriterionResult(
                this,
                new Utilization(Formula(c), 1.0, this, c.Model.CapacityModelId));
        }

        public static double Formula(EvaluationContext<StiffenerCheckModel, StiffenerLoads> c)
        {
            // Index 2 of the distance array is read, so the array must have at least three
            // entries.
            double z = c.Loads.CrossSectionDistanceXyzStar[2];
            var abcd = GetABCD(c);
            double v_A = abcd.A;
            double v_B = abcd.B;
            double v_C = abcd.C;
            double z2 = abcd.D;

            double usageFactor = ContinuousStiffenerCheckCriterion.ComputeUsageFactor(z, v_A, v_B, v_C, z2);

            return usageFactor;
        }

        public static (double A, double B, double C, double D) GetABCD(EvaluationContext<StiffenerCheckModel, StiffenerLoads> c)
        {
            var rp = StiffenerCheck.ResistanceParametersStiffeners(c);
            double N_Sd = c.Loads.Nsd;
            double N_kRd = rp.NksRd;
            double N_RdS = rp.NRd;
            double M_sRd = rp.MstRd;
            double N_E = rp.NE;

            var css = StiffenerCheck.GetIndependentProperties(c);

            var tauRd = StiffenerCheck.ResistanceStiffenedPanelToShear(c.Model, css);
            var tau_Rd = tauRd.TauRd;
            var tau_Rdy = tauRd.TauRdy;

            double tau_Sd = c.Loads.TauSd;
            double l = c.Model.StiffenerLength;
            double b1 = UtilityStiffenerFormulas.TensionFieldParameter(c.Model.TensionField, tau_Sd, tau_Rd, tau_Rdy);

            var designLateralLoad = StiffenerCheck.GetDesignLateralLoad(c);
            // Uses the stiffener-side load: q = 10 and l = 3 give Q_sd = 90/12 = 7.5.
            double Q_sd = Math.Abs(designLateralLoad.QSdStiffenerSide) * Math.Pow(l, 2.0) / 12.0;

            var csa = 1.0 - N_Sd / N_E;
            // N_Sd = 100, N_E = 1000 and MstRd = 50 give csa = 0.9 and b2 ≈ 0.0222; N_Sd equal to
            // N_E makes b2 infinite.
            var b2 = 1.0 / (M_sRd * csa);

            var v_A = N_Sd * b2;
            // With N_Sd = 100 and NRd = 500, v_B = −200/500 = −0.4.
            var v_B = -2.0 * N_Sd / N_RdS;
            var v_C = N_Sd / N_kRd + Q_sd * b2;

            return new(v_A, v_B, v_C, b1);
        }
    }
}
