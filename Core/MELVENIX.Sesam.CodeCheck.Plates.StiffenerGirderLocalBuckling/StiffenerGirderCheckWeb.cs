/*
 * Rule that evaluates only the web height criterion, Hw against 42 × Tw × Epsilon, and returns
 * that result on its own. The constructor registers the criterion and sets RuleId to the class
 * name.
 */
using MELVENIX.Sesam.CodeCheck.Core;
using MELVENIX.Sesam.CodeCheck.Core.RuleModel;

namespace MELVENIX.Sesam.CodeCheck.Plates.StiffenerGirderLocalBuckling;

/// <summary>
/// Geometric check web
/// Checks criterion: <see cref="StiffenerGirderCriterionWeb"/>.
/// </summary>
public class StiffenerGirderCheckWeb : CodeCheckRule<StiffenerGirderModel>
{
    private readonly IConditionalCriterionDefinition<StiffenerGirderModel> stiffenerGirderCriterionWeb;

    public StiffenerGirderCheckWeb()
    {
        this.Reference = "MELVENIX-RP-C201, Section 8.1 Local buckling of stiffeners and girders.";
        this.Description = "Geometry check web, Section 8.1.1";
        this.RuleId = this.GetType().Name;

        this.stiffenerGirderCriterionWeb = DefineCriterion<Criteria.StiffenerGirderCriterionWeb>();
    }

    public override RuleCheckResult Check(EvaluationContext<StiffenerGirderModel> evaluationContext)
    {
        // The pass or fail bool is ignored. The call matters because it stores the Utilization
        // that Check reads next.
        this.stiffenerGirderCriterionWeb.Condition(evaluationContext);
        var result = this.stiffenerGirderCriterionWeb.Check(evaluationContext);

        return new RuleCheckResult(this, new[] { result });
    }
}
