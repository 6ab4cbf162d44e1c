/*
 * Computes a girder utilization by comparing two signed moment terms to choose between two
 * interaction formulas. Formula sums an axial term, an optional axial correction, a moment term
 * and the shear term u. Condition stores the result in a field and Check only wraps that stored
 * value, so Condition must run before Check.
 */
namespace MELVENIX.Sesam.CodeCheck.Plates.GirderChecks.Criteria
{
    using System;
    using MELVENIX.Sesam.CodeCheck.Core;
    using MELVENIX.Sesam.CodeCheck.Core.RuleModel;

    /// <summary>
    /// The criterion for girder resistance when (negative) lateral pressure acts on the girder side.
    /// </summary>
    public class GirderBeamColumnSimplySupportedCheckCriterionGirderSideGirder : CriterionDefinition<GirderResistanceParameterModel, GirderLoads>
    {
        /// <summary>
        /// Stays null until Condition has run. Check returns whatever this field holds at that
        /// moment.
        /// </summary>
        Utilization utilization;

        /// <summary>
        /// Initializes a new instance of the <see cref="GirderBeamColumnSimplySupportedCheckCriterionGirderSideGirder"/> class.
        /// </summary>
        public GirderBeamColumnSimplySupportedCheckCriterionGirderSideGirder()
        {
            this.Description = "Girder resistance when (negative) lateral pressure acts on the girder side.";
            this.Reference = "Equation 7.10, Equation 7.12";
        }

        /// <inheritdoc />
        public override bool Condition(EvaluationContext<GirderResistanceParameterModel, GirderLoads> evaluationContext)
        {
            var value = Formula(evaluationContext);
            this.utilization = new Utilization(value, 1.0, this, evaluationContext.Model.CapacityModelId);

            // The flag only reports whether the value is at most 1.0. The stored utilization is
            // the same either way.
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
            // The moment is signed: positive for Positive pressure, negative for Negative, and 0
            // otherwise. For qSd 2 and LGk 4 it is ±2·16/8 = ±4.
            var qsd = CriterionTerms.MaxMomentSimplySupportedBeam(evaluationContext.Loads.qSdAction, evaluationContext.Loads.qSd, evaluationContext.Model.LGk);
            var ySD = nxSd * evaluationContext.Model.zHat;
            var eSd = nxSd / evaluationContext.Loads.NE;
            var u = CriterionTerms.TheShearTermU(evaluationContext.Model.TensionFieldAction, evaluationContext.Loads.TauXYSd, evaluationContext.Model.TauRdy, evaluationContext.Model.TauRd);

            var first = CriterionTerms.FirstFraction(nxSd, nkGRd);
            double second;
            double third;

            // The signed moment only decides the branch, because both branches use its absolute
            // value. Example: a moment of 4 with NySd 100 and zHat 0.1 gives ySD 10, so the else
            // branch runs.
            if (qsd >= ySD)
            {
                var mG2Rd = evaluationContext.Model.MG2Rd;

                second = 0;
                // In this branch third is (|qsd| - ySD)/(MG2Rd·(1 - eSd)) and there is no
                // -2·NySd/NRd correction.
                third = CriterionTerms.ThirdFraction(Math.Abs(qsd), -ySD, mG2Rd, eSd);
             }
            else
            {
                var nRd = evaluationContext.Model.NRd;
                var mGRd = evaluationContext.Model.MGRd;

                second = CriterionTerms.SecondFraction(nxSd, nRd);
                // third is (ySD - |qsd|)/(MGRd·(1 - eSd)). With ySD 10, a moment of 4, MGRd 100
                // and eSd 0.1 (NE 1000), this gives 6/90 ≈ 0.067.
                third = CriterionTerms.ThirdFraction(ySD, -Math.Abs(qsd), mGRd, eSd);
            }

            // Continuing that example with NkGRd 500, NRd 1000 and u 0.25, the sum is 0.2 - 0.2 +
            // 0.067 + 0.25 ≈ 0.317.
            return first + second + third + u;
        }
    }
}
