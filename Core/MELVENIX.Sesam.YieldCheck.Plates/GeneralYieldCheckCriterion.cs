/*
 * Turns a plate's stress and its yield model into a utilization against a factored yield limit,
 * returned as this criterion's result.
 */
using MELVENIX.Sesam.CodeCheck.Core.RuleModel;
using MELVENIX.Sesam.Core.YieldCheck.Plates;

namespace MELVENIX.Sesam.YieldCheck.Plates
{
    public class GeneralYieldCheckCriterion : CriterionDefinition<YieldModel, YieldLoads>
    {
        public GeneralYieldCheckCriterion() { Reference = string.Empty; }
        public override CriterionResult Check(CodeCheck.Core.EvaluationContext<YieldModel, YieldLoads> c)
        {
            var usefactormodscaling = c.Model.Yield * c.Model.UsageFactorScaling;
            // Holds the limit Yield * UsageFactorScaling / GammaM, e.g. 355 * 0.9 / 1.15 ≈ 277.8.
            var gammaM = usefactormodscaling / c.Model.GammaM;

            var u = new Utilization(c.Loads.relevantStress, gammaM);
            return new CriterionResult(this,u);
        }
    }
}
