/*
 * Rule that evaluates only the longitudinal web stiffener criterion and wraps its single result in
 * a RuleCheckResult. That criterion compares the stiffener's Is with the minimum from its Formula.
 * The criterion is registered once in the constructor and reused for every model checked by this
 * rule.
 */
using MELVENIX.Sesam.CodeCheck.Core;
using MELVENIX.Sesam.CodeCheck.Core.RuleModel;
using MELVENIX.Sesam.Sif.Json;

namespace MELVENIX.Sesam.CodeCheck.Plates.StiffenerGirderLocalBuckling;

/// <summary>
/// Geometric check longitudinal web stiffener
/// Checks criteria: <see cref="StiffenerGirderCriterionLongitudinalWebStiffener"/>
/// </summary>
public class StiffenerGirderCheckLongitudinalWebStiffener : CodeCheckRule<StiffenerGirderModel>
{

    private readonly IConditionalCriterionDefinition<StiffenerGirderModel> stiffenerGirderCriterionLongitudinalWebStiffener;


    public StiffenerGirderCheckLongitudinalWebStiffener()
    {
        this.Reference = "MELVENIX-RP-C201, Section 8.1 Local buckling of stiffeners and girders.";
        this.Description = "Geometry check longitudinal web stiffener, Section 8.1.3";
        this.RuleId = this.GetType().Name;

        this.stiffenerGirderCriterionLongitudinalWebStiffener = DefineCriterion<Criteria.StiffenerGirderCriterionLongitudinalWebStiffener>();
    }

    public override RuleCheckResult Check(EvaluationContext<StiffenerGirderModel> evaluationContext)
    {        
        // Called for its side effect: it stores the Utilization that Check on the next line
        // returns. The bool verdict is discarded here.
        this.stiffenerGirderCriterionLongitudinalWebStiffener.Condition(evaluationContext);
        var result = this.stiffenerGirderCriterionLongitudinalWebStiffener.Check(evaluationContext);

        return new RuleCheckResult(this, new[] { result });
    }
}
