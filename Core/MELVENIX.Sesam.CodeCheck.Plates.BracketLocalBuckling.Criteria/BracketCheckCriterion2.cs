using MELVENIX.Sesam.CodeCheck.Core;
using MELVENIX.Sesam.CodeCheck.Core.RuleModel;

namespace MELVENIX.Sesam.CodeCheck.Plates.BracketLocalBuckling.Criteria
{
  /// <summary>
  /// MELVENIX-RP-C201, Section 8.2 Buckling of brackets.
  /// Description: Which limit the bracket distance d_1 should satisfy.
  /// </summary>
  public class BracketCheckCriterion2 : CriterionDefinition<BracketModel>
  {
    public BracketCheckCriterion2()
      : base()
    {
      Description = "Which limit the bracket distance d_1 should satisfy.";
      Reference = RPC201References.BracketCriteriaReference.Formula86;
    }
    /// <summary>
    /// Compares D01 against the one-sided limit. BracketCheck also runs this for two stiffeners.
    /// </summary>
    public override CriterionResult Check(EvaluationContext<BracketModel> model)
    {
      double capacity = Formula(model.Model);
      // Uses D01 even though the description speaks of d_1.
      Utilization utilization = new Utilization(model.Model.D01, capacity, this, model.Model.CapacityModelId);
      return new CriterionResult(this, utilization);
    }

    /// <summary>
    /// Evaluates the RPC201 Ch 8.2, equation 8.6.
    /// </summary>
    /// <param name="model">The bracket model.</param>
    /// <returns>is the distance l limit for the case research and one-sided stiffener</returns>
    public static double Formula(BracketModel model)
    {
      // Loosest limit of the three. For example, a parameter of 291.9 gives a limit of about
      // 481.6.
      return 1.65 * model.BracketParameter;
    }
  }
}
