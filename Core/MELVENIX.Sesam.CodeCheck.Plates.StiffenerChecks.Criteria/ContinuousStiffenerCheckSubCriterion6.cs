/*
 * Computes the utilization for Equation 6.78 from the plate-side capacities NkpRd and MpRd
 * combined with the stiffener-side lateral load over l²/12. v_A is positive and v_B is fixed at
 * zero, so no NRd term enters. Formula hands the z component of CrossSectionDistanceXyzStar and
 * the GetABCD coefficients to ComputeUsageFactor, and Check wraps the result in a Utilization.
 */
using System;
using MELVENIX.Sesam.CodeCheck.Core;
using MELVENIX.Sesam.CodeCheck.Core.RuleModel;

namespace MELVENIX.Sesam.CodeCheck.Plates.StiffenerChecks.Criteria
{
    public class ContinuousStiffenerCheckSubCriterion6 : CriterionDefinition<StiffenerCheckModel, StiffenerLoads>
    {
        public ContinuousStiffenerCheckSubCriterion6()
        {
            Reference = "Equation 6.78";
        }

        public override CriterionResult Check(EvaluationContext<StiffenerCheckModel, StiffenerLoads> c)
        {
            return new CriterionResult(
                this,
                new Utilization(Formula(c), 1.0, this, c.Model.CapacityModelId));
        }

        public static double Formula(EvaluationContext<StiffenerCheckModel, StiffenerLoads> c)
        {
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
            // Plate-side capacities are used here, even though the lateral load read below is the
            // stiffener-side value.
            double N_kRd = rp.NkpRd;
            double M_pRd = rp.MpRd;
            double N_E = rp.NE;

            var css = StiffenerCheck.GetIndependentProperties(c);

            var tauRd = StiffenerCheck.ResistanceStiffenedPanelToShear(c.Model, css);
            var tau_Rd = tauRd.TauRd;
            var tau_Rdy = tauRd.TauRdy;

            double tau_Sd = c.Loads.TauSd;
            double l = c.Model.StiffenerLength;
            double b1 = UtilityStiffenerFormulas.TensionFieldParameter(c.Model.TensionField, tau_Sd, tau_Rd, tau_Rdy);

            var designLateralLoad = StiffenerCheck.GetDesignLateralLoad(c);
            // Only the magnitude is kept, so q = −10 and l = 3 give Q_sd = 10·9/12 = 7.5.
            double Q_sd = Math.Abs(designLateralLoad.QSdStiffenerSide) * Math.Pow(l, 2.0) / 12.0;

            var csa = 1.0 - N_Sd / N_E;
            // b2 grows without bound as N_Sd approaches N_E; with N_Sd = 100, N_E = 1000 and MpRd
            // = 50, it is ≈ 0.0222.
            var b2 = 1.0 / (M_pRd * csa);

            var v_A = N_Sd * b2;
            var v_B = 0.0;
            var v_C = N_Sd / N_kRd + Q_sd * b2;

            return new(v_A, v_B, v_C, b1);
        }
    }
}
