/*
 * Checks one plate corner by dividing its design pressure by a pressure capacity reduced by the
 * in-plane stresses there. Condition computes the utilization, caches it in a field and reports
 * whether it is at most 1.0. Check only wraps that cached value, so Condition must run first for
 * the same context, as LaterallyLoadedPlatePointCheck does.
 */
using System;
using MELVENIX.Sesam.CodeCheck.Core;
using MELVENIX.Sesam.CodeCheck.Core.RuleModel;

namespace MELVENIX.Sesam.CodeCheck.Plates.LaterallyLoadedPlate.Criteria
{
  public class LaterallyLoadedPlateCriterion : CriterionDefinition<LaterallyLoadedPlateModel, LaterallyLoadedPlateLoadPoint>
  {
    /// <summary>
    /// Holds the last utilization from Condition and is read by Check on the same instance.
    /// </summary>
    Utilization utilization;

    public LaterallyLoadedPlateCriterion()
    {      
      this.Description = "The limit for the design pressure versus the in-plane stresses.";      
      this.Reference = "Equation 3.1";
    }


    public override bool Condition(EvaluationContext<LaterallyLoadedPlateModel, LaterallyLoadedPlateLoadPoint> evaluationContext)
    {
      double utilizationValue = LaterallyLoadedPlateCriterion.Formula(evaluationContext.Model, evaluationContext.Loads);
      this.utilization = new Utilization(utilizationValue, 1.0, this, evaluationContext.Model.CapacityModelId);

      if (utilizationValue <= 1.0)
        return true;
      else
        return false;
    }

    public override CriterionResult Check(EvaluationContext<LaterallyLoadedPlateModel, LaterallyLoadedPlateLoadPoint> evaluationContext)
    {
      return new CriterionResult(this, utilization);
    }

    /// <summary>
    /// Sdi must hold at least three values, in the order sxx, syy, txy.
    /// </summary>
    public static double Formula(LaterallyLoadedPlateModel laterallyLoadedPlateModel, LaterallyLoadedPlateLoadPoint laterallyLoadedPlateLoadAtCorner)
    {
      // Pdi is the local design pressure at one of the four corners
      // Sdi is the local biaxial stress at a corresponding corner (local corner stresses), three values per corner
      double sxx = laterallyLoadedPlateLoadAtCorner.Sdi[0];
      double syy = laterallyLoadedPlateLoadAtCorner.Sdi[1];
      double txy = laterallyLoadedPlateLoadAtCorner.Sdi[2];
      double s2o2 = laterallyLoadedPlateModel.SoL2;
      double t2o2 = laterallyLoadedPlateModel.ToS2;
      double oneOfFy = 1.0 / laterallyLoadedPlateModel.Material.fy;

      // Squared von Mises stress of the three corner components.
      double sj2 = sxx * sxx + syy * syy - sxx * syy + 3.0 * txy * txy;

      if (sj2 < 0)
        throw new Exception($"{nameof(LaterallyLoadedPlateCriterion)}.{nameof(Formula)}: von Mises stress cannot be computed because " +
                            $"(sj2 = sxx * sxx + syy * syy - sxx * syy + 3.0d * txy * txy) is " +
                            $"less than zero, sj2 = {sj2.ToString(System.Globalization.CultureInfo.InvariantCulture)}");
      double sj = Math.Sqrt(sj2);

      double fy = laterallyLoadedPlateModel.Material.fy;
      double fyoGM = laterallyLoadedPlateModel.FoG;
      // Stresses above fy throw before the capacity is formed, which keeps the numerator 1 -
      // (sj/fy)^2 at or above zero.
      if (sj > fy)
        throw new Exception($"{nameof(LaterallyLoadedPlateCriterion)}.{nameof(Formula)}: von Mises stress (sj) is larger than the yield stress (fy), " +
                            $"sj = {sj.ToString(System.Globalization.CultureInfo.InvariantCulture)}, " +
                            $"fy = {fy.ToString(System.Globalization.CultureInfo.InvariantCulture)}");

      double numerator = 1.0 - Math.Pow(sj * oneOfFy, 2.0);
      double denominatorPart = 3.0 * Math.Pow(txy * oneOfFy, 2.0);
      // Example: sxx = syy = txy = 0 makes both terms 1, so the capacity is 4 * fy/GammaM *
      // (Tp/Sp)^2 * (1 + (Sp/Lp)^2).
      double denominatorY = numerator / Math.Sqrt(1.0 - 0.75 * Math.Pow(syy * oneOfFy, 2.0) - denominatorPart);
      double denominatorX = numerator / Math.Sqrt(1.0 - 0.75 * Math.Pow(sxx * oneOfFy, 2.0) - denominatorPart);
      double designPressureCapacity = 4.0 * fyoGM * t2o2 * (denominatorY + s2o2 * denominatorX);
      double p = laterallyLoadedPlateLoadAtCorner.Pdi;
      // A negative pressure yields a negative utilization, which Condition counts as passing.
      return p / designPressureCapacity;
    }
  }
}
