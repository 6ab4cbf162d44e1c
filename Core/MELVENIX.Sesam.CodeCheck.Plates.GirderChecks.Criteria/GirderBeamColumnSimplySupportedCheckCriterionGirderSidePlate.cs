/*
 * Computes the plate-resistance partner of the girder-side girder formula. It uses the same loads,
 * but its resistances are NkpRd and MpRd. Condition evaluates Formula and caches the utilization
 * in a field. Check only wraps that cached value, so Condition must be called first.
 */
namespace MELVENIX.Sesam.CodeCheck.Plates.GirderChecks.Criteria
{
    using System;
    using MELVENIX.Sesam.CodeCheck.Core;
    using MELVENIX.Sesam.CodeCheck.Core.RuleModel;

    /// <summary>
    /// The criterion for plate resistance when (negative) lateral pressure acts on the girder side.
    /// </summary>
    public class GirderBeamColumnSimplySupportedCheckCriterionGirderSidePlate : CriterionDefinition<GirderResistanceParameterModel, GirderLoads>
    {
        /// <summary>
        /// Null until Condition has run once.
        /// </summary>
        Utilization utilization;

        /// <summary>
        /// Initializes a new instance of the <see cref="GirderBeamColumnSimplySupportedCheckCriterionGirderSidePlate"/> class.
        /// </summary>
        public GirderBeamColumnSimplySupportedCheckCriterionGirderSidePlate()
        {
            this.Description = "Plate resistance when lateral pressure acts on the girder side.";
            this.Reference = "Equation 7.13, Equation 7.16";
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
            var nkpRd = evaluationContext.Model.NkpRd;
            var qSd = CriterionTerms.MaxMomentSimplySupportedBeam(evaluationContext.Loads.qSdAction, evaluationContext.Loads.qSd, evaluationContext.Model.LGk);
            var ySd = nxSd * evaluationContext.Model.zHat;
            var mpRd = evaluationContext.Model.MpRd;
            var eSd = nxSd / evaluationContext.Loads.NE;
            var u = CriterionTerms.TheShearTermU(evaluationContext.Model.TensionFieldAction, evaluationContext.Loads.TauXYSd, evaluationContext.Model.TauRdy, evaluationContext.Model.TauRd);

            var first = CriterionTerms.FirstFraction(nxSd, nkpRd);
            double second;
            double third;

            // These branches mirror the girder formula. Here the -2·NySd/NRd correction applies
            // when the moment reaches ySd and is dropped otherwise. Both branches divide by MpRd.
            if (qSd >= ySd)
            {
                var nRd = evaluationContext.Model.NRd;

                second = CriterionTerms.SecondFraction(nxSd, nRd);
                // Example: a moment of 12, ySd 10, MpRd 50 and eSd 0.2 give (12 - 10)/(50·0.8) =
                // 0.05.
                third = CriterionTerms.ThirdFraction(Math.Abs(qSd), -ySd, mpRd, eSd);
            }
            else
            {
                second = 0;
                // Math.Abs removes the sign of a negative moment. For a moment of -4 and ySd 10,
                // the numerator is 10 - 4 = 6.
                third = CriterionTerms.ThirdFraction(ySd, -Math.Abs(qSd), mpRd, eSd);
            }

            // If NySd equals NE, eSd is 1, so the third term divides by zero and yields an
            // infinite or NaN double instead of throwing.
            return first + second + third + u;
        }
    }
}
