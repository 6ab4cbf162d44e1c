/*
 * Tests the flange outstand C of a T or L stiffener or girder against flange thickness times
 * Epsilon, times 15 for rolled sections and 14 otherwise. Condition computes the limit, keeps a
 * Utilization of C against it and returns the verdict. Check only wraps that kept Utilization, so
 * Condition must run first on the same instance.
 */
using MELVENIX.Sesam.CodeCheck.Core;
using MELVENIX.Sesam.CodeCheck.Core.RuleModel;
using MELVENIX.Sesam.Sif.Json;

namespace MELVENIX.Sesam.CodeCheck.Plates.StiffenerGirderLocalBuckling.Criteria;

/// <summary>
/// Checks geometry of flange for a stiffener/girder.
/// Stiffener/Girder geometry check, Section 8.1.1
/// </summary>
public class StiffenerGirderCriterionFlange : CriterionDefinition<StiffenerGirderModel>
{
    private Utilization utilization;
       
    public StiffenerGirderCriterionFlange()
    {
        this.Description = "Which limit the flange outstand c for T or L stiffeners or girders should satisfy.";
        this.Reference = "Equation 8.1";        
    }

    public override bool Condition(EvaluationContext<StiffenerGirderModel> model)
    {
        double limitvalue = UtilityStiffenerGirderLocalBuckling.LocalBucklingStiffenerGirderFlangeLimitValue(model.Model.Tf, model.Model.Epsilon, model.Model.SectionType);
        this.utilization = new Utilization(model.Model.C, limitvalue, this, model.Model.CapacityModelId);

        // Equality passes. With Tf = 10 and Epsilon = 1 a rolled section gets a limit of 150, so C
        // = 150 returns true.
        if (model.Model.C <= limitvalue)
        {
            return true;
        }

        return false;
    }

    public override CriterionResult Check(EvaluationContext<StiffenerGirderModel> c)
    {
        return new CriterionResult(this , this.utilization);
    }
}
