/*
 * Computes the plate counterpart of the plate-side girder formula. It adds NySd/NkpRd, a moment
 * term against MpRd and the shear term u, with no -2·NySd/NRd correction. Condition computes and
 * caches the value, and Check returns the cache.
 */
namespace MELVENIX.Sesam.CodeCheck.Plates.GirderChecks.Criteria
{
    using MELVENIX.Sesam.CodeCheck.Core;
    using MELVENIX.Sesam.CodeCheck.Core.RuleModel;

    /// <summary>
    /// The girder beam column simply supported check criterion.
    /// </summary>
    public class GirderBeamColumnSimplySupportedCheckCriterionPlateSidePlate : CriterionDefinition<GirderResistanceParameterModel, GirderLoads>
    {
        /// <summary>
        /// Null until Condition has run.
        /// </summary>
        Utilization utilization;

        /// <summary>
        /// Initializes a new instance of the <see cref="GirderBeamColumnSimplySupportedCheckCriterionPlateSidePlate"/>
        /// class.
        /// </summary>
        public GirderBeamColumnSimplySupportedCheckCriterionPlateSidePlate()
        {
            this.Description = "Plate resistance when (positive, negative or zero) lateral pressure acts on the plate side.";
            this.Reference = "Equation 7.9";
        }

        /// <inheritdoc />
        public override bool Condition(EvaluationContext<GirderResistanceParameterModel, GirderLoads> evaluationContext)
        {
            var value = Formula(evaluationContext);
            // The integer 1 converts to the same 1.0 passed by the other criteria.
            this.utilization = new Utilization(value, 1, this, evaluationContext.Model.CapacityModelId);

            if (value <= 1.0)
            {
                return true;
            }

            return false;
        }

        /// <inheritdoc />
        public override CriterionResult Check(EvaluationContext<GirderResistanceParameterModel, GirderLoads> c)
        {
            return new CriterionResult(this, this.utilization);
        }

        /// <summary>
        /// The girder beam column simply supported check criterion.
        /// </summary>
        public static double Formula(EvaluationContext<GirderResistanceParameterModel, GirderLoads> evaluationContext)
        {
            var nxSd = evaluationContext.Loads.NySd;
            var nkpRd = evaluationContext.Model.NkpRd;
            var qSd = CriterionTerms.MaxMomentSimplySupportedBeam(evaluationContext.Loads.qSdAction, evaluationContext.Loads.qSd, evaluationContext.Model.LGk);
            var ySd = nxSd * evaluationContext.Model.zHat;
            var mpRd = evaluationContext.Model.MpRd;
            // eSd reduces the moment denominator through 1 - eSd. For NySd 200 and NE 1000 it is
            // 0.2, so MpRd is in effect multiplied by 0.8.
            var eSd = nxSd / evaluationContext.Loads.NE;
            var u = CriterionTerms.TheShearTermU(evaluationContext.Model.TensionFieldAction, evaluationContext.Loads.TauXYSd, evaluationContext.Model.TauRdy, evaluationContext.Model.TauRd);

            var first = CriterionTerms.FirstFraction(nxSd, nkpRd);
            var third = CriterionTerms.ThirdFraction(qSd, ySd, mpRd, eSd);

            // Example: NySd 100, NkpRd 400, ySd 10, a moment of 4, MpRd 70 and eSd 0.1 give 0.25 +
            // 14/63 ≈ 0.472, plus u.
            return first + third + u;
        }
    }
}
