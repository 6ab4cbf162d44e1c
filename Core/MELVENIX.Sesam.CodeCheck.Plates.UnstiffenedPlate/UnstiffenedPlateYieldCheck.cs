using MELVENIX.Sesam.CodeCheck.Core;
using MELVENIX.Sesam.CodeCheck.Core.RuleModel;
using MELVENIX.Sesam.CodeCheck.Plates.UnstiffenedPlate.Criteria;
using System.Collections.Generic;
using System.Linq;

namespace MELVENIX.Sesam.CodeCheck.Plates.UnstiffenedPlate
{
    /// <summary>
    /// Unstiffened plate yield check using MELVENIX-RP-C-201
    /// </summary>
    public class UnstiffenedPlateYieldCheck : CodeCheckRule<UnstiffenedPlateModel, LoadUnstiffenedPlateYield>
    {
        public UnstiffenedPlateYieldCheck()
        {
            Reference = "MELVENIX Rules for plate buckling, RP-C201, chapter 3 ";
            Description = "Code check for un-stiffened plates";
            // This RuleId is the same as the one used by UnstiffenedPlateCheck.
            RuleId = "Un-stiffenedPlateCheck";
            DefineCriterion<UnstiffenedPlateYieldCriterion>();
        }
    }
}

namespace MELVENIX.Sesam.CodeCheck.Plates.UnstiffenedPlate.Criteria
{
    /// <summary>
    /// Check if the plate has yield
    /// </summary>
    public class UnstiffenedPlateYieldCriterion : CriterionDefinition<UnstiffenedPlateModel, LoadUnstiffenedPlateYield>
    {
        /// <summary>
        /// Sub criterion 1
        /// </summary>
        private readonly UnstiffenedPlateYieldCriterionSubCriterion1 criterion1;

        /// <summary>
        /// The main criterion.
        /// </summary>
        public UnstiffenedPlateYieldCriterion()
        {
            Description = "RP-C201, Section 3, Laterally Loaded Plates";
            Reference = "MELVENIX-RP-C201, Section 3.3 Strength of laterally loaded plates.";
            criterion1 = Use<UnstiffenedPlateYieldCriterionSubCriterion1>();
        }

        private Utilization utilization;
        /// <summary>
        /// Runs the sub criterion and reports its value against a limit of 1.0.
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        public override CriterionResult Check(EvaluationContext<UnstiffenedPlateModel, LoadUnstiffenedPlateYield> c)
        {
            // The result of Condition is thrown away, so the check always runs whatever the
            // condition returns.
            criterion1.Condition(c);
            var result = criterion1.Check(c);
            
            // The limit 1.0 is wrapped around the sub criterion's own result value.
            double utilizationValue = result.Value;
            utilization = new Utilization(utilizationValue, 1.0, this, c.Model.CapacityModelId);
            return new CriterionResult(this, utilization);
        }
    }

    /// <summary>
    /// Sub check 1
    /// </summary>
    public class UnstiffenedPlateYieldCriterionSubCriterion1 : CriterionDefinition<UnstiffenedPlateModel, LoadUnstiffenedPlateYield>
    {
        private Utilization utilization;

        /// <summary>
        /// Defines the sub criterion.
        /// </summary>
        public UnstiffenedPlateYieldCriterionSubCriterion1()
        {
            Reference = "Equation 3.1";
        }

        /// <summary>
        /// Check 
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        public override CriterionResult Check(EvaluationContext<UnstiffenedPlateModel, LoadUnstiffenedPlateYield> c)
        {
            // The formula already gives a usage ratio, so the limit is 1.0.
            double usageFactor = Formula(c);
            utilization = new Utilization(usageFactor, 1.0, this, c.Model.CapacityModelId);
            return new CriterionResult(this, utilization);
        }

        /// <summary>
        /// Largest usage factor over all stress points.
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        public double Formula(EvaluationContext<UnstiffenedPlateModel, LoadUnstiffenedPlateYield> c)
        {
            var gammaM = c.Model.Material.GammaM;
            var fy = c.Model.Material.fy;
            var load = c.Loads;
            var stresses = load.Stresses;
            var plate = c.Model;
            // Results are keyed by point Id, so a duplicate Id throws when it is added.
            var results = new Dictionary<int, double>();
            foreach (var stress in stresses)
            {
                // Lambda-Al.
                var preOverLoadRatio = System.Math.Sqrt(System.Math.Pow(stress.SigmaX, 2) + System.Math.Pow(stress.SigmaY, 2) - stress.SigmaX * stress.SigmaY + 3 * System.Math.Pow(stress.Tau, 2));

                // Lambda-ALx
                var preverRatioX = 1 - System.Math.Pow(preOverLoadRatio / fy, 2);
                // Beyond yield the term under the square root can turn negative; such a point is
                // given an infinite usage below.
                var preRatioX = preverRatioX /
                    System.Math.Sqrt(1 - 0.75 * System.Math.Pow(stress.SigmaX / fy, 2) - 3 * System.Math.Pow(stress.Tau / fy, 2));

                // Lambda-ALy
                var preRatioY = preverRatioX /
                    System.Math.Sqrt(1 - 0.75 * System.Math.Pow(stress.SigmaY / fy, 2) - 3 * System.Math.Pow(stress.Tau / fy, 2));

                var thicknessOverWidthRatio = plate.Thickness / plate.PlateWidth;
                var plateWidthOverHeightRatio = plate.PlateWidth / plate.PlateLength;
                // This is the lateral pressure capacity. It grows with (t/b)² and is scaled by the
                // weighted sum of the two ratios from the preceding steps.
                var peltyImpactFactorPx = 4 * fy / gammaM * System.Math.Pow(thicknessOverWidthRatio, 2) *
                    (preRatioX + System.Math.Pow(plateWidthOverHeightRatio, 2) * preRatioY);
                // A point at or beyond yield has no lateral capacity left and governs.
                var resultYield = preverRatioX > 0 ? stress.Psd / peltyImpactFactorPx : double.PositiveInfinity;
                results.Add(stress.Id, resultYield);
            }

            // If Stresses is empty, Max throws.
            return results.Values.Max();
        }
    }
}
