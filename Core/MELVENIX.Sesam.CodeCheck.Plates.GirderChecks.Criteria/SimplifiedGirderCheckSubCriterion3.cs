/*
 * Computes the Equation 7.3 utilization from web height, span, lateral pressure and stiffener
 * data. It needs the cross-section object, As and se to be present in the context, and throws if
 * any of them is missing. I_limit is reused from the context or computed and recorded there.
 */
namespace MELVENIX.Sesam.CodeCheck.Plates.GirderChecks.Criteria
{
    using System;
    using MELVENIX.Sesam.CodeCheck.Core;
    using MELVENIX.Sesam.CodeCheck.Core.RuleModel;
    using MELVENIX.Sesam.CodeCheck.Plates.Helpers;
    using MELVENIX.Sesam.CodeCheck.Plates.StiffenerChecks;

    /// <summary> 
    /// The check criterion for the secondary stresses caused by shear lag effects.
    /// </summary>
    public class SimplifiedGirderCheckSubCriterion3 : CriterionDefinition<GirderCheckModel, GirderLoads>
    {
        ScalarVariableDefinition Ilimit;

        /// <summary>
        /// Initializes a new instance of the <see cref="SimplifiedGirderCheckSubCriterion3"/> class.
        /// </summary>
        public SimplifiedGirderCheckSubCriterion3()
        {
            Reference = "Equation 7.3";

            Ilimit = this.DefineVariable("I_limit");
        }

        /// <inheritdoc />
        public override CriterionResult Check(EvaluationContext<GirderCheckModel, GirderLoads> c)
        {
            if (!c.TryGetObject<IndependentCrossSectionParameters>("IndependentCrossSectionParameters", out var csc))
                throw new Exception("The cross section parameters could not be found.");

            // As and se are not computed here, so an earlier step must record them under these
            // exact names.
            if(!c.TryGetVariableValue("As", out double As))
            {
                throw new Exception("The stiffener cross-section area could not be found.");
            }

            if(!c.TryGetVariableValue("se", out double se))
            {
                throw new Exception("The stiffener effective flange with could not be found.");
            }

            var hw = csc.WebHeight;
            var tp = c.Model.PlateThickness;
            var tw = csc.WebThickness;
            var tf = csc.FlangeThickness;
            var bf = csc.FlangeWidth;
            // The plate thickness is the thickness that multiplies the effective width se.
            var tpr = tp;
            var l = c.Model.GirderSpan;
            // This is the mean of the plate geometry's S1 and S2. For example, 600 and 800 give
            // 700.
            var a = 0.5 * (c.Model.StiffenerCheckModel.PlateGeometry.S1 + c.Model.StiffenerCheckModel.PlateGeometry.S2);
            var fy = c.Model.Material.fy;
            var p = c.Loads.pSd;
            var ls = c.Model.StiffenerCheckModel.StiffenerLength;

            if (!(c.TryGetVariableValue(Ilimit.VariableName, out double ilimit)))
            {
                ilimit = Formulas.ILimit(tp, hw, tf, bf, tw);
                c.RecordVariableValue(this.Ilimit, ilimit);
            }

            // Example: hw 1, span 4, p·ls/fy 0.001, As + se·tp 0.01, a 0.7 and I_limit 0.01 give
            // 2·(0.001 + 0.000286)/0.01 ≈ 0.257.
            var val = 0.125 * hw * l * l * (p * ls / fy + 0.02 * ((As + se * tpr) / a)) / ilimit;

            var result = new CriterionResult(this, new Utilization(val));
            // Unlike sub-criterion 1, this records only I_limit.
            result.RecordVariableValue(Ilimit, ilimit);
            return result;
        }
    }
}
