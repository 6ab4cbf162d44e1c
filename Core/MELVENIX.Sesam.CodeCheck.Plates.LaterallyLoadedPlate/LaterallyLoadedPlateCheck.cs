using System.Collections.Generic;
using MELVENIX.Sesam.CodeCheck.Core;
using MELVENIX.Sesam.CodeCheck.Core.RuleModel;
using MELVENIX.Sesam.CodeCheck.Plates.LaterallyLoadedPlate.Criteria;

namespace MELVENIX.Sesam.CodeCheck.Plates.LaterallyLoadedPlate
{
  /// <summary>
  /// Splits a plate load into corner load points, runs the point check on each, and gathers every
  /// corner's criterion results into one rule result.
  /// </summary>
  public class LaterallyLoadedPlateCheck : CodeCheckRule<LaterallyLoadedPlateModel, LaterallyLoadedPlateLoad>
  {
    public LaterallyLoadedPlateCheck()
    {
      this.Reference = "MELVENIX-RP-C201, Section 3.3 Strength of laterally loaded plates.";
      this.Description = "Strength of laterally loaded plates, MELVENIX-RP-C201, Section 3.3 Strength of laterally loaded plates.";
      this.RuleId = this.GetType().Name;
    }

    public override RuleCheckResult Check(EvaluationContext<LaterallyLoadedPlateModel, LaterallyLoadedPlateLoad> evaluationContext)
    {
      // Defaults to four corners, so Ssd must then hold at least four stress triples. Psd is
      // expected to hold either one value or four.
      int loadpointCount = 4;
      #region Cases for a rectangular plate field

      // len(Psd) == 1 && len(Ssd) == 1 => One rectangular plate field
      if (evaluationContext.Loads.Psd.Count == 1 && evaluationContext.Loads.Ssd.Count == 1)
        loadpointCount = 1;

      // len(Psd) == 1 && len(Ssd) == 4 => One rectangular plate field with different in-plane stresses for the individual plate corners
      //   --> No special handling needed, the single pressure is used for all four load points below

      // len(Psd) == 4 && len(Ssd) == 4 => One rectangular plate field
      //   --> Load points corresponding to the individual plate corners will be checked below

      #endregion

      bool useOneToOneLoads = evaluationContext.Loads.Psd.Count == 4;
      List<CriterionResult> criterionResults = new List<CriterionResult>();
      LaterallyLoadedPlatePointCheck check = new LaterallyLoadedPlatePointCheck();

      // One load point struct is reused. Both fields are reassigned at the top of every pass
      // before the new context is built.
      LaterallyLoadedPlateLoadPoint loadpoint = new LaterallyLoadedPlateLoadPoint();
      // Stays at 0 unless Psd has exactly four items, so a single pressure is applied at every
      // corner.
      var psdIdx = 0;
      for (int i = 0; i < loadpointCount; i++)
      {
        loadpoint.Pdi = evaluationContext.Loads.Psd[psdIdx];
        loadpoint.Sdi = evaluationContext.Loads.Ssd[i];
        EvaluationContext<LaterallyLoadedPlateModel, LaterallyLoadedPlateLoadPoint> newEvaluationContext = new EvaluationContext<LaterallyLoadedPlateModel, LaterallyLoadedPlateLoadPoint>(evaluationContext.Model, loadpoint);
        // Results are appended in corner order, so result i belongs to Ssd[i].
        criterionResults.AddRange(check.Check(newEvaluationContext).CriteriaResults);

        // iterate psdIdx if needed
        if (useOneToOneLoads)
          psdIdx++;
      }
      return new RuleCheckResult(this, criterionResults);
    }
  }
}
