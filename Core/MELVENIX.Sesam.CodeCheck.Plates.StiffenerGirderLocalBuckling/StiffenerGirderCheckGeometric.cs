/*
 * Rule that always evaluates the flange and web criteria and, for a standalone beam check, adds
 * one web stiffener criterion chosen by Direction. Flange and web criteria are registered in the
 * constructor. The stiffener criterion is requested inside Check, so only the variant matching the
 * current model's Direction is defined. Each criterion's Condition runs before its Check, because
 * Check returns the Utilization that Condition stored. Description is rewritten on each call to
 * name the mode that produced the result.
 */
using MELVENIX.Sesam.CodeCheck.Core;
using MELVENIX.Sesam.CodeCheck.Core.RuleModel;

namespace MELVENIX.Sesam.CodeCheck.Plates.StiffenerGirderLocalBuckling;

/// <summary>
/// Geometric check of stiffener/girder
/// Checks criterion: <see cref="StiffenerGirderCriterionFlange"/> and <see cref="StiffenerGirderCriterionWeb"/>
/// </summary>
public class StiffenerGirderCheckGeometric : CodeCheckRule<StiffenerGirderModel>
{
    private readonly IConditionalCriterionDefinition<StiffenerGirderModel> stiffenerGirderCriterionFlange;
    private readonly IConditionalCriterionDefinition<StiffenerGirderModel> stiffenerGirderCriterionWeb;
    /// <summary>
    /// Not readonly because it is assigned inside Check. It stays null until a standalone
    /// transverse model has been checked.
    /// </summary>
    private IConditionalCriterionDefinition<StiffenerGirderModel> stiffenerGirderCriterionTransverseWebStiffener;
    private IConditionalCriterionDefinition<StiffenerGirderModel> stiffenerGirderCriterionLongitudinalWebStiffener;

    public StiffenerGirderCheckGeometric()
    {
        this.Reference = "MELVENIX-RP-C201, Section 8.1 Local buckling of stiffeners and girders.";
        this.Description = "Stiffener/Girder geometry check, Section 8.1.1";
        this.RuleId = this.GetType().Name;

        this.stiffenerGirderCriterionFlange = DefineCriterion<Criteria.StiffenerGirderCriterionFlange>();
        this.stiffenerGirderCriterionWeb = DefineCriterion<Criteria.StiffenerGirderCriterionWeb>();
    }

    public override RuleCheckResult Check(EvaluationContext<StiffenerGirderModel> evaluationContext)
    {
        this.stiffenerGirderCriterionFlange.Condition(evaluationContext);
        var resultFlange = this.stiffenerGirderCriterionFlange.Check(evaluationContext);

        this.stiffenerGirderCriterionWeb.Condition(evaluationContext);
        var resultWeb = this.stiffenerGirderCriterionWeb.Check(evaluationContext);


        if (evaluationContext.Model.StandAloneCheck)
        {
            CriterionResult resultFlangeWebStiffener;
            // Any Direction other than Transverse selects the longitudinal web stiffener
            // criterion.
            if (evaluationContext.Model.Direction == SectionDirection.Transverse)
            {
                this.stiffenerGirderCriterionTransverseWebStiffener = DefineCriterion<Criteria.StiffenerGirderCriterionTransverseWebStiffener>();
                this.stiffenerGirderCriterionTransverseWebStiffener.Condition(evaluationContext);
                resultFlangeWebStiffener = this.stiffenerGirderCriterionTransverseWebStiffener.Check(evaluationContext);
            }
            else
            {
                this.stiffenerGirderCriterionLongitudinalWebStiffener = DefineCriterion<Criteria.StiffenerGirderCriterionLongitudinalWebStiffener>();
                this.stiffenerGirderCriterionLongitudinalWebStiffener.Condition(evaluationContext);
                resultFlangeWebStiffener = this.stiffenerGirderCriterionLongitudinalWebStiffener.Check(evaluationContext);
            }

            // Description is set on every call.
            this.Description = "Stiffener/Girder geometry check, Section 8.1.1, standalone check.";

            // Standalone mode yields three results in the order flange, web, stiffener. The
            // refined-analysis branch below yields only the first two.
            return new RuleCheckResult(this, new[] { resultFlange, resultWeb, resultFlangeWebStiffener });
        }
        else
        {
             // Until the first Check call, Description still holds the constructor text without
             // either mode suffix.
             this.Description = "Stiffener/Girder geometry check, Section 8.1.1, as part of refined analysis.";

            return new RuleCheckResult(this, new[] { resultFlange, resultWeb});
        }        
    }
}
