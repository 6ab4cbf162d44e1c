/*
 * Tests the moment of inertia Is of a longitudinal web stiffener against a minimum from Formula.
 * That minimum is built from the stiffener area, the plating Stl × Tw, the span Ltl and fy / E.
 * Condition stores the Utilization that Check later returns, so the two must be called in that
 * order for each model.
 */
using MELVENIX.Sesam.CodeCheck.Core;
using MELVENIX.Sesam.CodeCheck.Core.RuleModel;
using System;

namespace MELVENIX.Sesam.CodeCheck.Plates.StiffenerGirderLocalBuckling.Criteria;

/// <summary>
/// Checks geometry of longitudinal web stiffener of a stiffener/girder.
/// </summary>
public class StiffenerGirderCriterionLongitudinalWebStiffener : CriterionDefinition<StiffenerGirderModel>
{
    private Utilization utilization;
    public StiffenerGirderCriterionLongitudinalWebStiffener()
    {
        this.Description = ("Which limit the web stiffener moment of inertia I_s should satisfy.");
        this.Reference = ("Equation 8.4");
    }

    public override bool Condition(EvaluationContext<StiffenerGirderModel> evaluationContext)
    {
        var limit = Formula(evaluationContext.Model);
        this.utilization = new Utilization(limit, evaluationContext.Model.Is, this, evaluationContext.Model.CapacityModelId);

        // The comparison is strict, so Is equal to the limit fails.
        if (evaluationContext.Model.Is > limit)
        {
            return true;
        }

        return false;
    }

    public override CriterionResult Check(EvaluationContext<StiffenerGirderModel> c)
    {
        return new CriterionResult(this, this.utilization);
    }

    /// <summary>
    /// Calculate Limit for longitudinal web stiffener.
    /// </summary>
    public static double Formula(StiffenerGirderModel model)
    {
        // Example: As = 2000, Stl = 800, Tw = 10, Ltl = 3000 and fy / E = 235 / 210000 give 10000
        // × 2250000 × 0.00112 ≈ 2.52e7.
        return (model.As + model.Stl * model.Tw) * (0.25 * Math.Pow(model.Ltl, 2)) * model.MaterialParameter;
    }
}
