/*
 * Computes the utilization for Equation 6.80 from the plate-side capacities NkpRd, NRd and MpRd
 * combined with the stiffener-side lateral load over l²/24. v_A is negative and v_B carries the
 * −2·N_Sd/NRd term. This is the same coefficient pattern as Equation 6.73, with a different load
 * side and divisor. Formula passes the z component of CrossSectionDistanceXyzStar and the GetABCD
 * coefficients to ComputeUsageFactor, and Check wraps the result in a Utilization.
 */
using System;
using MELVENIX.Sesam.CodeCheck.Core;
using MELVENIX.Sesam.CodeCheck.Core.RuleModel;

namespace MELVENIX.Sesam.CodeCheck.Plates.StiffenerChecks.Criteria
{
    public class ContinuousStiffenerCheckSubCriterion8 : CriterionDefinition<StiffenerCheckModel, StiffenerLoads>
    {
        public ContinuousStiffenerCheckSubCriterion8()
        {
            Reference = "Equation 6.80";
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
            double N_kRd = rp.NkpRd;
            double N_RdE = rp.NRd;
            double M_pStiff_Rd = rp.MpRd;
            double N_E = rp.NE;

            var css = StiffenerCheck.GetIndependentProperties(c);

            var tauRd = StiffenerCheck.ResistanceStiffenedPanelToShear(c.Model, css);
            var tau_Rd = tauRd.TauRd;
            var tau_Rdy = tauRd.TauRdy;

            double tau_Sd = c.Loads.TauSd;
            double l = c.Model.StiffenerLength;
            double b1 = UtilityStiffenerFormulas.TensionFieldParameter(c.Model.TensionField, tau_Sd, tau_Rd, tau_Rdy);

            var designLateralLoad = StiffenerCheck.GetDesignLateralLoad(c);
            // q = 10 and l = 3 give Q_sd = 90/24 = 3.75; the load sign is dropped.
            double Q_sd = Math.Abs(designLateralLoad.QSdStiffenerSide) * Math.Pow(l, 2.0) / 24.0;

            var csa = 1.0 - N_Sd / N_E;
            // N_Sd equal to N_E makes csa zero and b2 infinite; N_Sd = 100, N_E = 1000 and MpRd =
            // 50 give b2 ≈ 0.0222.
            var b2 = 1.0 / (M_pStiff_Rd * csa);

            var v_A = -N_Sd * b2;
            // N_Sd = 100 and NRd = 500 give v_B = −0.4.
            var v_B = -2.0 * N_Sd / N_RdE;
            var v_C = N_Sd / N_kRd + Q_sd * b2;

            return new(v_A, v_B, v_C, b1);
        }
    }
}
