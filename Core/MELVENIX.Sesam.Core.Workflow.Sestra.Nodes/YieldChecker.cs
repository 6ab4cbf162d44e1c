/*
 * Checks a list of stresses against one material's yield strength, GammaM and usage scaling
 * factor. The constructor builds a single YieldModel and registers the general yield criterion;
 * Check then pairs that shared model with a new load per stress and evaluates the criterion,
 * giving one result per stress.
 */
using MELVENIX.Sesam.CodeCheck.Core;
using MELVENIX.Sesam.CodeCheck.Core.RuleModel;
using MELVENIX.Sesam.Core.YieldCheck.Plates;
using MELVENIX.Sesam.Sif.Json;
using MELVENIX.Sesam.YieldCheck.Plates;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.Nodes;

public class YieldChecker
{
    private YieldModel model;

    private List<ICriterionDefinition> Criteria = [];

    public YieldChecker(Material material, double usageFactorScaling, string setName)
    {
        model = new YieldModel()
        {
            Yield = material.fy,
            GammaM = material.GammaM,
            UsageFactorScaling = usageFactorScaling
        };
        Criteria.Add(new GeneralYieldCheckCriterion());
        SetName = setName;
    }

    public IRuleDefinition RuleDefinition
    {
        get;
    }

    public IEnumerable<ICriterionDefinition> RuleCriteria
    {
        get => Criteria;
    }

    public string SetName { get; private set; }

    public double GammaM { get => model.GammaM; }

    public double UsageFactorScaling { get => model.UsageFactorScaling; }

    /// <summary>
    /// Results follow the input order, one per stress; an empty list returns an empty result list.
    /// </summary>
    public List<CriterionResult> Check(List<double> relevantStressForYieldCheck)
    {
        List<CriterionResult> results = [];
        foreach (var stress in relevantStressForYieldCheck)
        {
            var loads = new YieldLoads()
            {
                relevantStress = stress,
            };

            // The same model is reused for every stress; only the loads change between iterations.
            var context = new EvaluationContext<YieldModel, YieldLoads>(model, loads);

            // Only the first criterion is evaluated, which is the general yield criterion added in
            // the constructor.
            var result = ((CriterionDefinition<YieldModel, YieldLoads>)(Criteria.First() as GeneralYieldCheckCriterion))!.Check(context);
            results.Add(result);
        }


        return results;
    }
}
