using MELVENIX.Sesam.CodeCheck.Core;
using MELVENIX.Sesam.CodeCheck.Core.RuleModel;

namespace MELVENIX.Sesam.CodeCheck.Plates.BracketLocalBuckling.Criteria
{
  /// <summary>
  /// MELVENIX-RP-C201, Section 8.2 Buckling of brackets.
  /// </summary>
  public class BracketCheckCriterion1 : CriterionDefinition<BracketModel>
  {
    public BracketCheckCriterion1()
      : base()
    {
      Description = "Which limit the bracket distance d_0 should satisfy.";
      Reference = RPC201References.BracketCriteriaReference.Formula85;
    }

    /// <summary>
    /// Utilization compares the actual distance D01 against the formula limit as its capacity.
    /// </summary>
    public override CriterionResult Check(EvaluationContext<BracketModel> model)
    {
      double capacity = Formula(model.Model);
      // The capacity model id is passed on so the result can be traced in reports.
      Utilization utilization = new Utilization(model.Model.D01, capacity, this, model.Model.CapacityModelId);
      return new CriterionResult(this, utilization);
    }

    /// <summary>
    /// Evaluates the RPC201 Ch 8.2, equation 8.5.
    /// </summary>
    /// <param name="model">The bracket model.</param>
    /// <returns>is the distance l limit for the case research and zero stiffeners</returns>
    public static double Formula(BracketModel model)
    {
      // Tightest limit of the three. For example, a parameter of 291.9 gives a limit of about
      // 204.3.
      return 0.7 * model.BracketParameter;
    }
  }
}
