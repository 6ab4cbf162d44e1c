/*
 * Aggregates two sub-criteria in the same way as the girder-side combination. Here the children
 * use one unbranched formula that holds for any pressure sign. Each child's Condition runs before
 * its Check, the larger utilization is kept, and an And result is returned holding both children.
 */
namespace MELVENIX.Sesam.CodeCheck.Plates.GirderChecks.Criteria
{
    using System;
    using MELVENIX.Sesam.CodeCheck.Core;
    using MELVENIX.Sesam.CodeCheck.Core.RuleModel;
    using MELVENIX.Sesam.CodeCheck.Plates;

    /// <summary>
    /// The girder beam column simply supported check criterion.
    /// </summary>
    public class GirderBeamColumnSimplySupportedCheckCriterionPlateSide : CriterionDefinition<GirderResistanceParameterModel, GirderLoads>
    {
        private readonly GirderBeamColumnSimplySupportedCheckCriterionPlateSideGirder criterion1; // local code ref 7.9
        private readonly GirderBeamColumnSimplySupportedCheckCriterionPlateSidePlate criterion2;

        /// <summary>
        /// Replaced on each Check call.
        /// </summary>
        Utilization utilization;

        /// <summary>
        /// Initializes a new instance of the <see cref="GirderBeamColumnSimplySupportedCheckCriterionPlateSide"/> class.
        /// </summary>
        public GirderBeamColumnSimplySupportedCheckCriterionPlateSide()
        {
            this.criterion1 = this.Use<GirderBeamColumnSimplySupportedCheckCriterionPlateSideGirder>();
            this.criterion2 = this.Use<GirderBeamColumnSimplySupportedCheckCriterionPlateSidePlate>();
        }

        /// <inheritdoc />
        public override CriterionResult Check(EvaluationContext<GirderResistanceParameterModel, GirderLoads> c)
        {
            // This must precede the child's Check, because that method only returns what Condition
            // stored.
            this.criterion1.Condition(c);
            var resultGirderResistance = this.criterion1.Check(c);

            var val = resultGirderResistance.Utilization.Value;

            this.criterion2.Condition(c);
            var resultPlateResistance = this.criterion2.Check(c);
            var val2 = resultPlateResistance.Utilization.Value;

            // The larger child value wins. For example, 0.4 and 0.7 give 0.7.
            utilization = new Utilization(Math.Max(val, val2), 1.0, this, c.Model.CapacityModelId);
            return new CriterionResult(CriterionType.And, this, utilization, resultGirderResistance, resultPlateResistance);
        }
    }
}
