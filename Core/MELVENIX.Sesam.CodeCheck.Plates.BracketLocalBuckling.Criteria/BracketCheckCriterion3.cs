using MELVENIX.Sesam.CodeCheck.Core;
using MELVENIX.Sesam.CodeCheck.Core.RuleModel;

namespace MELVENIX.Sesam.CodeCheck.Plates.BracketLocalBuckling.Criteria
{
  /// <summary>
  /// RPC201 
  /// Description: Which limit the bracket distance d_2 should satisfy.
  /// </summary>
  public class BracketCheckCriterion3 : CriterionDefinition<BracketModel>
  {
    public BracketCheckCriterion3()
      : base()
    {
      Description = "Which limit the bracket distance d_2 should satisfy.";
      Reference = RPC201References.BracketCriteriaReference.Formula87;
    }
    /// <summary>
    /// Only this criterion measures D2. It runs only when the bracket has two stiffeners.
    /// </summary>
    public override CriterionResult Check(EvaluationContext<BracketModel> model)
    {
      double capacity = Formula(model.Model);
      // D2 is the actual value and the Equation 8.7 limit is the capacity.
      Utilization utilization = new Utilization(model.Model.D2, capacity, this, model.Model.CapacityModelId);
      return new CriterionResult(this, utilization);
    }

    /// <summary>
    /// Evaluates the Rp201 ch “8.2”, equation "8.7"
    /// </summary>
    /// <param name="model">The bracket model.</param>
    /// <returns>is the distance l limit for the case research and two-sided stiffener</returns>
    public static double Formula(BracketModel model)
    {
      // For example, a parameter of 291.9 gives a limit of about 394.0.
      return 1.35 * model.BracketParameter;
    }
  }
}
