/*
 * Computes girder utilization as a single sum that holds for positive, negative or zero pressure.
 * The sum has an axial term against NkGRd, the -2·NySd/NRd correction, a moment term against MGRd
 * and the shear term u. Condition computes and caches the value, and Check returns the cached
 * value.
 */
namespace MELVENIX.Sesam.CodeCheck.Plates.GirderChecks.Criteria
{
    using MELVENIX.Sesam.CodeCheck.Core;
    using MELVENIX.Sesam.CodeCheck.Core.RuleModel;

    /// <summary>
    /// The girder beam column simply supported check criterion.
    /// </summary>
    public class GirderBeamColumnSimplySupportedCheckCriterionPlateSideGirder : CriterionDefinition<GirderResistanceParameterModel, GirderLoads>
    {
        /// <summary>
        /// Null until Condition runs.
        /// </summary>
        Utilization utilization;

        /// <summary>
        /// Initializes a new instance of the <see cref="GirderBeamColumnSimplySupportedCheckCriterionPlateSideGirder"/>
        /// class.
        /// </summary>
        public GirderBeamColumnSimplySupportedCheckCriterionPlateSideGirder()
        {
            this.Description = "Girder resistance when (positive, negative or zero) lateral pressure acts on the plate side.";
            this.Reference = "Equation 7.9";
        }

        /// <inheritdoc />
        public override bool Condition(EvaluationContext<GirderResistanceParameterModel, GirderLoads> evaluationContext)
        {
            var value = Formula(evaluationContext);
            this.utilization = new Utilization(value, 1.0, this, evaluationContext.Model.CapacityModelId);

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
            var nkGRd = evaluationContext.Model.NkGRd;
            var nRd = evaluationContext.Model.NRd;
            // This is 0 when qSdAction is neither Positive nor Negative. The third term then
            // contains only ySd.
            var qsd = CriterionTerms.MaxMomentSimplySupportedBeam(evaluationContext.Loads.qSdAction, evaluationContext.Loads.qSd, evaluationContext.Model.LGk);
            var ySd = nxSd * evaluationContext.Model.zHat;
            var mRd = evaluationContext.Model.MGRd;
            var eSd = nxSd / evaluationContext.Loads.NE;
            var u = CriterionTerms.TheShearTermU(evaluationContext.Model.TensionFieldAction, evaluationContext.Loads.TauXYSd, evaluationContext.Model.TauRdy, evaluationContext.Model.TauRd);

            var first = CriterionTerms.FirstFraction(nxSd, nkGRd);
            var second = CriterionTerms.SecondFraction(nxSd, nRd);
            // The signed moment is added directly, so negative pressure reduces the numerator.
            // With ySd 10, a moment of 4 gives 14 and a moment of -4 gives 6, each divided by
            // MGRd·(1 - eSd).
            var third = CriterionTerms.ThirdFraction(qsd, ySd, mRd, eSd);

            // u is 0 unless the tension field option is ExternalTensionField or
            // InternalTensionField.
            return first + second + third + u;
        }
    }
}
