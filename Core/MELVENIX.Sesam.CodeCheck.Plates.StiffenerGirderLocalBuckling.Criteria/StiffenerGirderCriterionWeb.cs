/*
 * Tests the web height Hw of a stiffener or girder against 42 × Tw × Epsilon from the utility
 * class. Condition keeps a Utilization of Hw against that limit and returns whether Hw is at or
 * below it. Check returns the kept Utilization, so Condition must have run first for the same
 * model.
 */
using MELVENIX.Sesam.CodeCheck.Core;
using MELVENIX.Sesam.CodeCheck.Core.RuleModel;

namespace MELVENIX.Sesam.CodeCheck.Plates.StiffenerGirderLocalBuckling.Criteria;

/// <summary>
/// Checks geometry of web for a stiffener/girder.
/// </summary>
public class StiffenerGirderCriterionWeb : CriterionDefinition<StiffenerGirderModel>
{
    private Utilization utilization;
    public StiffenerGirderCriterionWeb()
    {
        this.Description = "Which limit the web height h_w of stiffeners and girders should satisfy.";
        this.Reference = "Equation 8.2";        
    }

    public override bool Condition(EvaluationContext<StiffenerGirderModel> evaluationContext)
    {
        var limit = UtilityStiffenerGirderLocalBuckling.LocalBucklingStiffenerGirderWebLimitValue(evaluationContext.Model.Tw, evaluationContext.Model.Epsilon);
        this.utilization = new Utilization(evaluationContext.Model.Hw, limit, this, evaluationContext.Model.CapacityModelId);

        // With Tw = 10 and fy = 235, Epsilon is 1 and the limit is 420, so Hw = 420 passes and 421
        // fails.
        if (evaluationContext.Model.Hw <= limit)
        {
            return true;
        }

        return false;
    }

    public override CriterionResult Check(EvaluationContext<StiffenerGirderModel> c)
    {
        return new CriterionResult(this, this.utilization);
    }
}
