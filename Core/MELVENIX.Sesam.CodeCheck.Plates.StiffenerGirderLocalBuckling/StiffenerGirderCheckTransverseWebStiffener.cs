/*
 * Rule that evaluates only the transverse web stiffener criterion and returns its single result.
 * It reuses one criterion instance registered in the constructor. Each Check therefore first calls
 * that criterion's Condition to refresh the Utilization its Check reports.
 */
using MELVENIX.Sesam.CodeCheck.Core;
using MELVENIX.Sesam.CodeCheck.Core.RuleModel;

namespace MELVENIX.Sesam.CodeCheck.Plates.StiffenerGirderLocalBuckling;

/// <summary>
/// Geometric check transverse web stiffener
/// Checks criteria: <see cref="StiffenerGirderCriterionTransverseWebStiffener"/>
/// </summary>
public class StiffenerGirderCheckTransverseWebStiffener : CodeCheckRule<StiffenerGirderModel>
{

    private readonly IConditionalCriterionDefinition<StiffenerGirderModel> stiffenerGirderCriterionTransverseWebStiffener;



    public StiffenerGirderCheckTransverseWebStiffener()
    {
        this.Reference = "MELVENIX-RP-C201, Section 8.1 Local buckling of stiffeners and girders.";
        this.Description = "Geometry check transverse web stiffener, Section 8.1.2";
        this.RuleId = this.GetType().Name;

        this.stiffenerGirderCriterionTransverseWebStiffener = DefineCriterion<Criteria.StiffenerGirderCriterionTransverseWebStiffener>();
    }

    public override RuleCheckResult Check(EvaluationContext<StiffenerGirderModel> evaluationContext)
    {        
        // Without this call, the next line would report the Utilization left by a previous model,
        // or whatever the criterion's field held before any model.
        this.stiffenerGirderCriterionTransverseWebStiffener.Condition(evaluationContext);
        var result = this.stiffenerGirderCriterionTransverseWebStiffener.Check(evaluationContext);

        return new RuleCheckResult(this, new[] { result });        
    }    
}
