/*
 * Defines a girder criterion that reuses the stiffener-girder geometric check as a nested criteria
 * set. Condition is false for cross-section classes I, II and III, so the criterion applies only
 * to IV and NotSet. Check runs a new StiffenerGirderCheckGeometric on the girder's embedded
 * StiffenerGirderModel and returns its criteria results unchanged as relevant results.
 */
using MELVENIX.Sesam.CodeCheck.Core;
using MELVENIX.Sesam.CodeCheck.Core.RuleModel;
using MELVENIX.Sesam.CodeCheck.Plates.StiffenerGirderLocalBuckling;

namespace MELVENIX.Sesam.CodeCheck.Plates.GirderChecks.Criteria
{
  /// <summary>
  /// Section 8.1
  /// </summary>
  public class SimplifiedGirderCheckSubCriterionClass1to3 : CriterionDefinition<GirderCheckModel>
  {
    public SimplifiedGirderCheckSubCriterionClass1to3()
      : base()
    {
      Reference = RPC201References.GirderCheckCriteriaReference.SimplifiedGirderCheckSubCriterionClass1to3;
    }
    public override bool Condition(EvaluationContext<GirderCheckModel> c)
    {
      // NotSet also returns true, so a model with no class assigned is still checked.
      if(c.Model.StiffenerGirderModel.CrossSectionClass == CrossSectionClass.I ||
        c.Model.StiffenerGirderModel.CrossSectionClass == CrossSectionClass.II ||
        c.Model.StiffenerGirderModel.CrossSectionClass == CrossSectionClass.III)
        return false;
      return true;
    }

    public override CriterionResult Check(EvaluationContext<GirderCheckModel> c)
    {
      // The nested rule gets a fresh evaluation context built from the inner model alone, so it
      // sees nothing else from the girder context.
      var results = new StiffenerGirderCheckGeometric().Check(new EvaluationContext<StiffenerGirderModel>(c.Model.StiffenerGirderModel)).CriteriaResults;

      return new CriterionResult(CriterionType.CriteriaSet, this, relevantResults: results);
    }
  }
}
