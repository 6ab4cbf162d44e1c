namespace MELVENIX.Sesam.CodeCheck.Plates.GirderChecks.Criteria
{
    using System;
    using MELVENIX.Sesam.CodeCheck.Core;
    using MELVENIX.Sesam.CodeCheck.Core.RuleModel;

    /// <summary> 
    /// The check criterion for the girder calculation.
    /// </summary>
    public class SimplifiedGirderCheckSubCriterion5 : CriterionDefinition<GirderCheckModel, GirderLoads>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SimplifiedGirderCheckSubCriterion5"/> class.
        /// </summary>
        public SimplifiedGirderCheckSubCriterion5()
        {
            Reference = "Equation 7.5";
        }

        /// <inheritdoc />
        public override CriterionResult Check(EvaluationContext<GirderCheckModel, GirderLoads> c)
        {
            // The shear force is divided by the design shear capacity A·fy/(γM·√3). The limit is
            // 0.5, so for example VSd equal to 40% of the capacity passes.
            var val = c.Loads.VSd / (c.Model.GirderNetShearArea * c.Model.Material.fy / (c.Model.Material.GammaM * Math.Sqrt(3)));
            return new CriterionResult(this, new Utilization(val, 0.5));
        }
    }

}
