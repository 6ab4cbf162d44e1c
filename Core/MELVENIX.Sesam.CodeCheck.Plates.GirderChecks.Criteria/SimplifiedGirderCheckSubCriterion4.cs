/*
 * Computes Equation 7.4 as a bending part plus an axial part and compares the sum with 0.85. Its
 * inputs match sub-criterion 3, plus NSdSimp and GammaM. I_limit and Ag_simp are reused from the
 * context or computed and recorded there for later sub-criteria.
 */
namespace MELVENIX.Sesam.CodeCheck.Plates.GirderChecks.Criteria
{
    using System;
    using MELVENIX.Sesam.CodeCheck.Core;
    using MELVENIX.Sesam.CodeCheck.Core.RuleModel;
    using MELVENIX.Sesam.CodeCheck.Plates.Helpers;
    using MELVENIX.Sesam.CodeCheck.Plates.StiffenerChecks;

    /// <summary>
    /// The check criterion for the capacity in compression and bending based on buckling mode.
    /// </summary>
    public class SimplifiedGirderCheckSubCriterion4 : CriterionDefinition<GirderCheckModel, GirderLoads>
    {
        ScalarVariableDefinition Agsimp;
        ScalarVariableDefinition Ilimit;

        /// <summary>
        /// Initializes a new instance of the <see cref="SimplifiedGirderCheckSubCriterion4"/> class.
        /// </summary>
        public SimplifiedGirderCheckSubCriterion4()
        {
            Reference = "Equation 7.4";

            Agsimp = this.DefineVariable("Ag_simp");
            Ilimit = this.DefineVariable("I_limit");
        }

        /// <inheritdoc />
        public override CriterionResult Check(EvaluationContext<GirderCheckModel, GirderLoads> c)
        {
            // Missing cross-section data, As or se each raise a plain Exception.
            if (!c.TryGetObject<IndependentCrossSectionParameters>("IndependentCrossSectionParameters", out var csc))
                throw new Exception("The cross section parameters could not be found.");

            if (!c.TryGetVariableValue("As", out double As))
            {
                throw new Exception("The stiffener cross-section area could not be found.");
            }

            if (!c.TryGetVariableValue("se", out double se))
            {
                throw new Exception("The stiffener effective flange with could not be found.");
            }

            var hw = csc.WebHeight;
            var tp = c.Model.PlateThickness;
            var tw = csc.WebThickness;
            var tf = csc.FlangeThickness;
            var bf = csc.FlangeWidth;
            var tpr = tp;
            var l = c.Model.GirderSpan;
            var a = 0.5 * (c.Model.StiffenerCheckModel.PlateGeometry.S1 + c.Model.StiffenerCheckModel.PlateGeometry.S2);
            var fy = c.Model.Material.fy;
            var p = c.Loads.pSd;
            var ls = c.Model.StiffenerCheckModel.StiffenerLength;

            if (!(c.TryGetVariableValue(Ilimit.VariableName, out double ilimit)))
            {
                ilimit = Formulas.ILimit(tp, hw, tf, bf, tw);
                c.RecordVariableValue(this.Ilimit, ilimit);
            }

            // A recorded Ag_simp from sub-criterion 1 or 2 is reused here, so all three use the
            // same value.
            if (!(c.TryGetVariableValue(Agsimp.VariableName, out double agsimp)))
            {
                agsimp = Formulas.Agsimp(tp, hw, tf, bf, tw);
                c.RecordVariableValue(this.Agsimp, agsimp);
            }

            // This is the same bracket as Equation 7.3 but with 0.0625 instead of 0.125. For
            // identical inputs, this part is half of sub-criterion 3's value.
            var val = 0.0625 * hw * l * l * (p * ls / fy + 0.02 * ((As + se * tpr) / a)) / ilimit;

            // Adds NSdSimp divided by Ag_simp·fy/GammaM. For example, Ag_simp 10000, fy 355 and
            // GammaM 1.15 give about 3087000, so NSdSimp 308700 adds 0.1.
            val += c.Loads.NSdSimp / (agsimp * fy / c.Model.Material.GammaM);

            // The 0.85 passed here differs from sub-criteria 1 to 3, which construct Utilization
            // with the value alone.
            var result = new CriterionResult(this, new Utilization(val, 0.85));
            result.RecordVariableValue(Ilimit, ilimit);
            result.RecordVariableValue(Agsimp, agsimp);
            return result;
        }
    }
}
