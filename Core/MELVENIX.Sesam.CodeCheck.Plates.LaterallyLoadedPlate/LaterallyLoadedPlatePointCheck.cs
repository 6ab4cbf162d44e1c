/*
 * Runs the laterally loaded plate criterion for one corner load point. Check calls Condition
 * first, which computes and stores the utilization inside the criterion. It then reads that stored
 * value into the single result; the pass or fail flag from Condition is discarded.
 */
using MELVENIX.Sesam.CodeCheck.Core;
using MELVENIX.Sesam.CodeCheck.Core.RuleModel;
using MELVENIX.Sesam.CodeCheck.Plates.LaterallyLoadedPlate.Criteria;

namespace MELVENIX.Sesam.CodeCheck.Plates.LaterallyLoadedPlate
{
  public class LaterallyLoadedPlatePointCheck : CodeCheckRule<LaterallyLoadedPlateModel, LaterallyLoadedPlateLoadPoint>
  {
    private readonly IConditionalCriterionDefinition<LaterallyLoadedPlateModel, LaterallyLoadedPlateLoadPoint> laterallyLoadedPlateCriterion;

    public LaterallyLoadedPlatePointCheck()
    {
      this.Reference = "MELVENIX-RP-C201, Section 3.3 Strength of laterally loaded plates.";
      this.Description = "Strength of laterally loaded plates, MELVENIX-RP-C201, Section 3.3 Strength of laterally loaded plates.";
      this.RuleId = this.GetType().Name;

      this.laterallyLoadedPlateCriterion = this.DefineCriterion<LaterallyLoadedPlateCriterion>();
    }

    public override RuleCheckResult Check(EvaluationContext<LaterallyLoadedPlateModel, LaterallyLoadedPlateLoadPoint> evaluationContext)
    {
      // Must precede Check, since the criterion's Check reads the utilization cached by this call.
      _ = this.laterallyLoadedPlateCriterion.Condition(evaluationContext);
      CriterionResult criterionResult = this.laterallyLoadedPlateCriterion.Check(evaluationContext);

      return new RuleCheckResult(this, new[] { criterionResult });
    }
  }
}
