/*
 * Runs the bracket buckling geometry check and picks the criteria from the model's stiffener
 * count. The constructor creates three criterion handles once. Check then switches on Stiffeners:
 * One evaluates criterion 2 alone, Two evaluates criteria 2 and 3, and any other value, Zero
 * included, evaluates criterion 1. Each branch wraps only its own results in a RuleCheckResult for
 * this rule.
 */
using MELVENIX.Sesam.CodeCheck.Core;
using MELVENIX.Sesam.CodeCheck.Core.RuleModel;
using MELVENIX.Sesam.CodeCheck.Plates.BracketLocalBuckling.Criteria;

namespace MELVENIX.Sesam.CodeCheck.Plates.BracketLocalBuckling
{
  public class BracketCheck : CodeCheckRule<BracketModel>
  {
    private readonly IConditionalCriterionDefinition<BracketModel> bracketCheckCriterion1;
    private readonly IConditionalCriterionDefinition<BracketModel> bracketCheckCriterion2;
    private readonly IConditionalCriterionDefinition<BracketModel> bracketCheckCriterion3;

    public BracketCheck()
    {
      Reference = RPC201References.BracketCriteriaReference.Section82;
      Description = "Buckling geometry check bracket";
      // RuleId uses the runtime type name, so a subclass reports its own class name, not
      // BracketCheck.
      RuleId = this.GetType().Name;
      
      // These handles are the only criteria Check can evaluate; a new criterion must be defined
      // here before a switch branch can use it.
      bracketCheckCriterion1 = DefineCriterion<Criteria.BracketCheckCriterion1>();
      bracketCheckCriterion2 = DefineCriterion<Criteria.BracketCheckCriterion2>();
      bracketCheckCriterion3 = DefineCriterion<Criteria.BracketCheckCriterion3>();
    }
    public override RuleCheckResult Check(EvaluationContext<BracketModel> evaluationContext)
    {
      CriterionResult result1;
      switch(evaluationContext.Model.Stiffeners)
      {
        // one-sided stiffening
        case Stiffeners.One:
          CriterionResult result21 = bracketCheckCriterion2.Check(evaluationContext);
          return new RuleCheckResult(this, new[] { result21 });
        // symmetric stiffening
        case Stiffeners.Two:
          CriterionResult result22 = bracketCheckCriterion2.Check(evaluationContext);
          CriterionResult result3 = bracketCheckCriterion3.Check(evaluationContext);
          return new RuleCheckResult(this, new[] { result22, result3 });
        // No stiffeners
        default:
          result1 = bracketCheckCriterion1.Check(evaluationContext);
          return new RuleCheckResult(this, new[] { result1 });
      }
    }
  }
}
