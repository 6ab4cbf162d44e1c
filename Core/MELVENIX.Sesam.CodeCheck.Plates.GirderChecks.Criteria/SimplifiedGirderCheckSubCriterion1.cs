/*
 * Computes the Equation 7.1 utilization from cross-section dimensions, span, yield strength and
 * elastic modulus. I_limit and Ag_simp are read from the context if already recorded. Otherwise
 * they are computed with Formulas and recorded there, so sub-criteria 3 and 4 (I_limit) and 2 and
 * 4 (Ag_simp) reuse the first computed value.
 */
namespace MELVENIX.Sesam.CodeCheck.Plates.GirderChecks.Criteria
{
    using System;
    using MELVENIX.Sesam.CodeCheck.Core;
    using MELVENIX.Sesam.CodeCheck.Core.Exceptions;
    using MELVENIX.Sesam.CodeCheck.Core.RuleModel;
    using MELVENIX.Sesam.CodeCheck.Plates.Helpers;
    using MELVENIX.Sesam.CodeCheck.Plates.StiffenerChecks;

    /// <summary> 
    /// The check criterion for the girder calculation.
    /// </summary>
    public class SimplifiedGirderCheckSubCriterion1 : CriterionDefinition<GirderCheckModel>
    {
        ScalarVariableDefinition Ilimit;
        ScalarVariableDefinition Agsimp;

        /// <summary>
        /// Initializes a new instance of the <see cref="SimplifiedGirderCheckSubCriterion1"/> class.
        /// </summary>
        public SimplifiedGirderCheckSubCriterion1()
        {
            Reference = "Equation 7.1";

            Ilimit = this.DefineVariable("I_limit");
            Agsimp = this.DefineVariable("Ag_simp");
        }

       /// <inheritdoc />
        public override CriterionResult Check(EvaluationContext<GirderCheckModel> c)
        {
            // Throws a plain Exception, not a RuleException, when the cross-section object is
            // absent.
            if (!c.TryGetObject<IndependentCrossSectionParameters>("IndependentCrossSectionParameters", out var csc))
                throw new Exception("The cross section parameters could not be found.");

            var hw = csc.WebHeight;
            var tp = c.Model.PlateThickness;
            var tw = csc.WebThickness;
            var tf = csc.FlangeThickness;
            var bf = csc.FlangeWidth;

            // If an earlier sub-criterion recorded I_limit, that value is used and Formulas.ILimit
            // is skipped.
            if (!(c.TryGetVariableValue(Ilimit.VariableName, out double ilimit)))
            {
                ilimit = Formulas.ILimit(tp, hw, tf, bf, tw);
                c.RecordVariableValue(this.Ilimit, ilimit);
            }

            if (!(c.TryGetVariableValue(Agsimp.VariableName, out double agsimp)))
            {
                agsimp = Formulas.Agsimp(tp, hw, tf, bf, tw);
                c.RecordVariableValue(this.Agsimp, agsimp);
            }

            // This is the denominator π²·E·I_limit. A zero or negative E or I_limit is rejected
            // here, before any division.
            double l = Math.PI * Math.PI * c.Model.Material.E * ilimit;

            if (l <= 0)
            {
                throw new RuleException($"A zero or negative value detected in the denominator of a calculation for {this.Reference}. E = {c.Model.Material.E}, I_limit = {ilimit}.");
            }

            // Example: span 5, fy 355, Ag_simp 0.02, E 210000 and I_limit 0.001 give 4437.5/2072.6
            // ≈ 2.14.
            double val = 25 * c.Model.GirderSpan * c.Model.GirderSpan * c.Model.Material.fy * agsimp / l;

            var result = new CriterionResult(this, new Utilization(val));
            // Both values are also recorded on the result so they appear with this criterion's
            // output, even when they came from the context.
            result.RecordVariableValue(this.Ilimit, ilimit);
            result.RecordVariableValue(this.Agsimp, agsimp);
            return result;
        }
    }
}
