/*
 * Combines two sub-criteria into one beam-column check. It evaluates a girder-resistance formula
 * and a plate-resistance formula against the same context and reports the larger utilization.
 * Check runs Condition before Check on each child, because each child computes and stores its
 * utilization in Condition and only hands that stored value back from Check. The result is an And
 * combination that carries both child results.
 */
namespace MELVENIX.Sesam.CodeCheck.Plates.GirderChecks.Criteria
{
    using System;
    using MELVENIX.Sesam.CodeCheck.Core;
    using MELVENIX.Sesam.CodeCheck.Core.RuleModel;

    /// <summary>
    /// The girder beam column simply supported check criterion.
    /// </summary>
    public class GirderBeamColumnSimplySupportedCheckCriterionGirderSide : CriterionDefinition<GirderResistanceParameterModel, GirderLoads>
    {
        private readonly GirderBeamColumnSimplySupportedCheckCriterionGirderSideGirder criterion1; // code ref 7.10, 7.12
        private readonly GirderBeamColumnSimplySupportedCheckCriterionGirderSidePlate criterion2;
        /// <summary>
        /// Overwritten on every call to Check and holds the combined utilization of the last
        /// evaluation.
        /// </summary>
        Utilization utilization;


        /// <summary>
        /// Initializes a new instance of the <see cref="GirderBeamColumnSimplySupportedCheckCriterionGirderSide"/>
        /// class.
        /// </summary>
        public GirderBeamColumnSimplySupportedCheckCriterionGirderSide()
        {
            this.criterion1 = this.Use<GirderBeamColumnSimplySupportedCheckCriterionGirderSideGirder>();
            this.criterion2 = this.Use<GirderBeamColumnSimplySupportedCheckCriterionGirderSidePlate>();
        }

        /// <inheritdoc />
        public override CriterionResult Check(EvaluationContext<GirderResistanceParameterModel, GirderLoads> c)
        {
            // The boolean from Condition is ignored here. The call is needed only because it
            // stores the child's utilization, which the next line reads back.
            this.criterion1.Condition(c);
            var resultGirderResistance = this.criterion1.Check(c);

            var val = resultGirderResistance.Utilization.Value;

            this.criterion2.Condition(c);
            var resultPlateResistance = this.criterion2.Check(c);
            var val2 = resultPlateResistance.Utilization.Value;

            // The larger child value governs. For example, 0.62 on the girder side and 0.91 on the
            // plate side give 0.91.
            utilization = new Utilization(Math.Max(val, val2), 1.0, this, c.Model.CapacityModelId);
            return new CriterionResult(CriterionType.And, this, utilization, resultGirderResistance, resultPlateResistance);
        }
    }
}
