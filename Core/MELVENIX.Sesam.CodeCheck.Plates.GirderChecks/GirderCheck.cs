/*
 * Wraps one simplified girder criterion as a rule. The constructor registers the criterion through
 * DefineCriterion, and Check runs it against the context's model and loads and packs its single
 * result into a RuleCheckResult.
 */
using MELVENIX.Sesam.CodeCheck.Core;
using MELVENIX.Sesam.CodeCheck.Core.RuleModel;
using MELVENIX.Sesam.CodeCheck.Plates.GirderChecks.Criteria;

namespace MELVENIX.Sesam.CodeCheck.Plates.GirderChecks
{
  public class GirderCheck : CodeCheckRule<GirderCheckModel, GirderLoads>
  {
    /// <summary>
    /// Set once in the constructor and reused by every Check call on this instance.
    /// </summary>
    private readonly IConditionalCriterionDefinition<GirderCheckModel, GirderLoads> simplifiedGirderCheckCriterion;

    public GirderCheck(bool simplifiedCheck)
    {
      this.Reference = "MELVENIX Rules for plate buckling, RP-C201, chapter 7.";
      this.Description = "Code check for girders.";
      this.RuleId = "GirderCheck";

      if (!simplifiedCheck)
        throw new System.NotImplementedException("Only simplified girder check is implemented for now.");
      
      this.simplifiedGirderCheckCriterion = this.DefineCriterion<SimplifiedGirderCheckCriterion>();
    }

    public override RuleCheckResult Check(EvaluationContext<GirderCheckModel, GirderLoads> evaluationContext)
    {
      // The criterion result is returned whatever its outcome.
      CriterionResult criterionResult = this.simplifiedGirderCheckCriterion.Check(evaluationContext);

      return new RuleCheckResult(this, new[] { criterionResult });
    }

  }
}
