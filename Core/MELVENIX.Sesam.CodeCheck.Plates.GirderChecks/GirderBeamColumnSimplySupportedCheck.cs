using MELVENIX.Sesam.CodeCheck.Core;
using MELVENIX.Sesam.CodeCheck.Core.RuleModel;
using MELVENIX.Sesam.CodeCheck.Plates.GirderChecks.Criteria;

namespace MELVENIX.Sesam.CodeCheck.Plates.GirderChecks
{
  public class GirderBeamColumnSimplySupportedCheck : CodeCheckRule<GirderResistanceParameterModel, GirderLoads>
  {
    private readonly IConditionalCriterionDefinition<GirderResistanceParameterModel, GirderLoads> girderBeamColumnSimplySupportedCheckCriterionGirderSide;
    private readonly IConditionalCriterionDefinition<GirderResistanceParameterModel, GirderLoads> girderBeamColumnSimplySupportedCheckCriterionPlateSide;

    public GirderBeamColumnSimplySupportedCheck()
    {
      this.Reference = "Section 7.7.2 Beam column check of simply supported girder";
      this.Description = "Beam column check of simply supported girder";
      this.RuleId = this.GetType().Name;

      // Both side criteria are defined here, but each call runs at most one of them.
      this.girderBeamColumnSimplySupportedCheckCriterionPlateSide = this.DefineCriterion<GirderBeamColumnSimplySupportedCheckCriterionPlateSide>();
      this.girderBeamColumnSimplySupportedCheckCriterionGirderSide = this.DefineCriterion<GirderBeamColumnSimplySupportedCheckCriterionGirderSide>();
    }

    /// <summary>
    /// The girder side takes precedence; the plate side is evaluated only when CheckGirderSide is
    /// false. The chosen criterion's result is returned whether or not it is satisfied; if neither
    /// flag is set, the default result is returned.
    /// </summary>
    public override RuleCheckResult Check(EvaluationContext<GirderResistanceParameterModel, GirderLoads> evaluationContext)
    {
      if (evaluationContext.Model.CheckGirderSide)
      {
        CriterionResult r = this.girderBeamColumnSimplySupportedCheckCriterionGirderSide.Check(evaluationContext);
        return new RuleCheckResult(this, new[] { r });
      }
      else if (evaluationContext.Model.CheckPlateSide)
      {
        CriterionResult r = this.girderBeamColumnSimplySupportedCheckCriterionPlateSide.Check(evaluationContext);
        return new RuleCheckResult(this, new[] { r });
      }
      return default(RuleCheckResult);
    }
  }
}
