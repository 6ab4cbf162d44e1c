/*
 * Rule that runs only the flange outstand criterion and returns its result as a one-element rule
 * result. The constructor registers the criterion through DefineCriterion and uses the class name
 * as RuleId.
 */
using MELVENIX.Sesam.CodeCheck.Core;
using MELVENIX.Sesam.CodeCheck.Core.RuleModel;

namespace MELVENIX.Sesam.CodeCheck.Plates.StiffenerGirderLocalBuckling;

/// <summary>
/// Geometry check flange.
/// Checks criterion:  <see cref="StiffenerGirderCriterionFlange"/>
/// </summary>
public class StiffenerGirderCheckFlange : CodeCheckRule<StiffenerGirderModel>
{
    private readonly IConditionalCriterionDefinition<StiffenerGirderModel> stiffenerGirderCriterionFlange;

    public StiffenerGirderCheckFlange()
    {
        this.Reference = "MELVENIX-RP-C201, Section 8.1 Local buckling of stiffeners and girders.";
        this.Description = "Geometry check flange, Section 8.1.1";
        this.RuleId = this.GetType().Name;

        this.stiffenerGirderCriterionFlange = DefineCriterion<Criteria.StiffenerGirderCriterionFlange>();
    }

    public override RuleCheckResult Check(EvaluationContext<StiffenerGirderModel> evaluationContext)
    {
        // The returned bool is not used. The call is still needed because it stores the
        // Utilization that the following Check reads.
        this.stiffenerGirderCriterionFlange.Condition(evaluationContext);
        var result = this.stiffenerGirderCriterionFlange.Check(evaluationContext);

        return new RuleCheckResult(this, new[] { result });
         
    }
}
