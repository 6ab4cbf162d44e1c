/*
 * Checks the simplified axial force NSdSimp against 0.05·Ag_simp·fy for Equation 7.2. Ag_simp is
 * taken from the context cache if present. Otherwise it is computed and recorded, and sub-criteria
 * 1 and 4 share the same cached value.
 */
namespace MELVENIX.Sesam.CodeCheck.Plates.GirderChecks.Criteria
{
    using MELVENIX.Sesam.CodeCheck.Core;
    using MELVENIX.Sesam.CodeCheck.Core.RuleModel;
    using MELVENIX.Sesam.CodeCheck.Plates.Helpers;
    using MELVENIX.Sesam.CodeCheck.Plates.StiffenerChecks;

    /// <summary> 
    /// The check criterion for the girder calculation.
    /// </summary>
    public class SimplifiedGirderCheckSubCriterion2 : CriterionDefinition<GirderCheckModel, GirderLoads>
    {
        ScalarVariableDefinition Agsimp;

        /// <summary>
        /// Initializes a new instance of the <see cref="SimplifiedGirderCheckSubCriterion2"/> class.
        /// </summary>
        public SimplifiedGirderCheckSubCriterion2()
        {
            Reference = "Equation 7.2";

            Agsimp = this.DefineVariable("Ag_simp");
        }

        /// <inheritdoc />
        public override CriterionResult Check(EvaluationContext<GirderCheckModel, GirderLoads> c)
        {
            c.TryGetObject<IndependentCrossSectionParameters>("IndependentCrossSectionParameters", out var csc);

            var hw = csc.WebHeight;
            var tp = c.Model.PlateThickness;
            var tw = csc.WebThickness;
            var tf = csc.FlangeThickness;
            var bf = csc.FlangeWidth;

            // When another sub-criterion has already recorded Ag_simp, that value is reused.
            if (!(c.TryGetVariableValue(Agsimp.VariableName, out double agsimp)))
            {
                agsimp = Formulas.Agsimp(tp, hw, tf, bf, tw);
                c.RecordVariableValue(this.Agsimp, agsimp);
            }

            // Example: Ag_simp 10000 and fy 355 give a divisor of 177500, so NSdSimp 88750 yields
            // 0.5.
            double val = c.Loads.NSdSimp / (0.05 * agsimp * c.Model.Material.fy);

            var result = new CriterionResult(this, new Utilization(val));
            result.RecordVariableValue(Agsimp, agsimp);
            return result;
        }
    }
}
