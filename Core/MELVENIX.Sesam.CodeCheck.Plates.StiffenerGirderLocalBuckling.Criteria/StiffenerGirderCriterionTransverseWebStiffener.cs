/*
 * Tests the moment of inertia Is of a transverse web stiffener against a minimum from Formula.
 * That minimum is built from the ratio of span Ltl to spacing Stl, the web thickness Tw and fy /
 * E. Condition stores the Utilization that Check returns, so Condition must run first on the same
 * instance.
 */
using MELVENIX.Sesam.CodeCheck.Core;
using MELVENIX.Sesam.CodeCheck.Core.RuleModel;
using System;

namespace MELVENIX.Sesam.CodeCheck.Plates.StiffenerGirderLocalBuckling.Criteria;

/// <summary>
/// Checks geometry of transverse web stiffener of a stiffener/girder.
/// </summary>
public class StiffenerGirderCriterionTransverseWebStiffener : CriterionDefinition<StiffenerGirderModel>
{
    private Utilization utilization;
    public StiffenerGirderCriterionTransverseWebStiffener()
    {
        this.Description = ("Which limit the web stiffener moment of inertia I_s should satisfy.");
        this.Reference = ("Equation 8.3");
    }

    public override bool Condition(EvaluationContext<StiffenerGirderModel> model)
    {       
        var limit = Formula(model.Model);
        this.utilization = new Utilization(limit, model.Model.Is, this, model.Model.CapacityModelId);

        // The comparison is strict, so Is equal to the limit fails.
        if (model.Model.Is > limit)
        {
            return true;
        }

        return false;
    }

    public override CriterionResult Check(EvaluationContext<StiffenerGirderModel> c)
    {
        return new CriterionResult(this , this.utilization);
    }

    /// <summary>
    /// Calculate Limit for transverse web stiffener.
    /// </summary>
    public static double Formula(StiffenerGirderModel model)
    {
        // Example: Ltl = 3000, Stl = 800, Tw = 10 and fy / E = 235 / 210000 give (9.375 − 0.533) ×
        // 5.76e9 × 0.00112 ≈ 5.70e7. Either spacing of zero yields NaN, and Is > NaN is false.
        return (2.5 * (model.Ltl / model.Stl) - 2 * (model.Stl / model.Ltl)) *
                    (0.3 * model.Ltl * model.Tw * Math.Pow(model.Stl, 2)) * model.MaterialParameter;
    }
}
