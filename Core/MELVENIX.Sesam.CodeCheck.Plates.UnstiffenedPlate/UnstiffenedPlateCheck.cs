using System;

using MELVENIX.Sesam.CodeCheck.Core;
using MELVENIX.Sesam.CodeCheck.Core.RuleModel;
using MELVENIX.Sesam.CodeCheck.Plates.UnstiffenedPlate.Criteria;
using MELVENIX.Sesam.SifApi.Core;
using CoreMath = System.Math;

namespace MELVENIX.Sesam.CodeCheck.Plates.UnstiffenedPlate
{
    /// <summary>
    /// Code check rule for un-stiffened plates.
    /// </summary>
    public class UnstiffenedPlateCheck : CodeCheckRule<UnstiffenedPlateModel, LoadsUnstiffenedPlate>
    {
        /// <summary>
        /// Defines the rule and its criteria.
        /// </summary>
        public UnstiffenedPlateCheck()
        {
            // Every criterion is registered here, and the Condition of each one selects it by load
            // type and slenderness.
            Reference = "MELVENIX Rules for plate buckling, RP-C201, chapter 4.";
            Description = "Code check for un-stiffened plates";
            RuleId = "Un-stiffenedPlateCheck";
            DefineCriterion<UnstiffenedUniformLongitudinalCompressionCriterion>();
            DefineCriterion<UnstiffenedUniformTransverseCompressionCriterion>();
            DefineCriterion<UnstiffenedUniformWithShearCriterion>();
            DefineCriterion<UnstiffenedBiaxiallyLoadedWithShearCriterion>();
            DefineCriterion<UnstiffenedVaryingLongitudinalCompressionCriterion>();
            DefineCriterion<UnstiffenedVaryingTransverseCompressionCriterion>();
            DefineCriterion<UnstiffenedVaryingLongitudinalTransverseWithShearCriterion>();
        }

        /// <summary>
        /// Loads the type.
        /// </summary>
        /// <param name="c">Data context</param>
        /// <returns>LoadTypeEnum.</returns>
        public static LoadTypeEnum LoadType(EvaluationContext<UnstiffenedPlateModel, LoadsUnstiffenedPlate> c)
        {
            return c.Loads.ClassifyLoads();
        }

        /// <summary>
        /// Define formula to retrieve the width-thickness ratio of the object.
        /// This is common to all criteria.
        /// <para>Improves readability of the formulas in the criteria.</para>
        /// </summary>
        /// <param name="c">context (see Core.EvaluationContext)</param>
        /// <returns></returns>
        public static double WidthThicknessRatio(EvaluationContext<UnstiffenedPlateModel, LoadsUnstiffenedPlate> c)
        {
            var model = c.Model;
            var width = model.PlateWidth;
            var thickness = model.Thickness;
            return width / thickness;
        }
        /// <summary>
        /// Gets the epsilon.
        /// </summary>
        /// <param name="c">Data context</param>
        /// <returns>System.Double.</returns>
        public static double Epsilon(EvaluationContext<UnstiffenedPlateModel, LoadsUnstiffenedPlate> c)
        {
            var fy = c.Model.Material.fy;
            // Epsilon scales the slenderness limits to the steel grade. It assumes fy is in Pa, so
            // fy = 355e6 gives about 0.814.
            var epsilon = CoreMath.Sqrt(235e6 / fy);
            return epsilon;
        }

        /// <summary>
        /// Define formula for the tau-RD according to local plate capacity. Ref RP-C-201, section 4.4.
        /// <para>Improves readability of the formulas in the criteria.</para>
        /// </summary>
        /// <param name="c">context (see Core.EvaluationContext)</param>
        /// <returns></returns>
        public static double TauRd(EvaluationContext<UnstiffenedPlateModel, LoadsUnstiffenedPlate> c)
        {
            var material = c.Model.Material;
            var widthThicknessRatio = c.Model.WidthThicknessRatio;
            var fy = material.fy;
            var plate = c.Model;
            var pLength = plate.PlateLength;
            var pWidth = plate.PlateWidth;
            var E = material.E;
            var gammaM = material.GammaM;
            // The aspect ratio is width over length. The two buckling coefficient formulas swap
            // when the length is smaller than the width.
            var aspectRatio = pWidth/pLength;
            var tauCr = 5.34 + 4 * CoreMath.Pow(aspectRatio,2);
            if (pLength < pWidth)
            {
                tauCr = 5.34 * CoreMath.Pow(aspectRatio,2) + 4;
            }

            // The reduction factor is 1 up to a lamda bar of 0.8, falls linearly to 1.2, and is
            // 0.9 / lamdaBar beyond that. Both branches give 0.75 at 1.2.
            var lamdaBar = 0.795 * widthThicknessRatio * CoreMath.Sqrt(fy / (E * tauCr));
            var CTau = 1.0;
            if (lamdaBar > 0.8 && lamdaBar <= 1.2)
            {
                CTau = 1.0 - 0.625*(lamdaBar - 0.8);
            }
            else if (lamdaBar >= 1.2)
            {
                CTau = 0.9 / lamdaBar;
            }

            // Shear yield is taken as fy divided by the square root of 3, further reduced by the
            // buckling factor and the material factor.
            return CTau * fy / (CoreMath.Sqrt(3) * gammaM);
        }

        /// <summary>
        /// Gets the shear resistance positive transverse stress.
        /// </summary>
        /// <param name="c">The context.</param>
        /// <returns>shear resistance positive transverse stress</returns>
        public static double ShearResistancePositiveTransverseStress(EvaluationContext<UnstiffenedPlateModel, LoadsUnstiffenedPlate> c)
        {
            var material = c.Model.Material;

            var widthThicknessRatio = c.Model.WidthThicknessRatio;
            var fy = material.fy;
            var plate = c.Model;
            var pLength = plate.PlateLength;
            var pWidth = plate.PlateWidth;
            var E = material.E;
            var gammaM = material.GammaM;
            // Formula 4.41
            var aspectRatio = pWidth / pLength;
            var tauCr = 5.34 + 4 * CoreMath.Pow(aspectRatio, 2);
            if (pLength < pWidth)
            {
                tauCr = 5.34 * CoreMath.Pow(aspectRatio, 2) + 4;
            }

            // The steps repeat TauRd, but with a different reduction curve: linear up to 1.25 and
            // 1/lamdaBar² beyond. Both give 0.64 at 1.25.
            var lamdaBar = 0.795 * widthThicknessRatio * CoreMath.Sqrt(fy / (E * tauCr));
            var CTau = 1.0;
            if (lamdaBar > 0.8 && lamdaBar <= 1.25)
            {
                CTau = 1.0 - 0.8 * (lamdaBar - 0.8);
            }
            else if (lamdaBar >= 1.25)
            {
                CTau = 1.0 / CoreMath.Pow(lamdaBar, 2);
            }

            return CTau * fy / (CoreMath.Sqrt(3) * gammaM);
        }
    }
}
