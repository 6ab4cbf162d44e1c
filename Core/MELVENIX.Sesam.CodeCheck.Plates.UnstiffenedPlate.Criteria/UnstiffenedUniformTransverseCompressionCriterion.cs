/*
 * Checks transverse buckling of an unstiffened plate. Condition admits only loads classified as
 * transverse compression on plates above a slenderness threshold. Check then compares the average
 * transverse edge stress with a design resistance, built in order from kp (the lateral load
 * factor), lambdac, miu and kappa using UtilityUnstiffenedFormulas. The biaxial-with-shear
 * criterion also runs this check and reads its value and limit.
 */
using MELVENIX.Sesam.CodeCheck.Core;
using MELVENIX.Sesam.CodeCheck.Core.RuleModel;
using CoreMath = System.Math;

namespace MELVENIX.Sesam.CodeCheck.Plates.UnstiffenedPlate.Criteria
{
    /// <summary>
    /// Buckling in unstiffened plate in transverse direction.
    /// </summary>
    public class UnstiffenedUniformTransverseCompressionCriterion : CriterionDefinition<UnstiffenedPlateModel, LoadsUnstiffenedPlate>
    {
        /// <summary>
        /// Defines the criterion.
        /// </summary>
        public UnstiffenedUniformTransverseCompressionCriterion()
        {
            Reference = "RP-C201, Section 4.3";
            Description = "Buckling of un-stiffened plate under uniform transverse compression";
        }

        /// <summary>
        /// Condition to test. Should be true to be evaluated.
        /// </summary>
        /// <param name="c">The c.</param>
        /// <returns><c>true</c> if the specified condition was successfully checked otherwise, <c>false</c>.</returns>
        public override bool Condition(EvaluationContext<UnstiffenedPlateModel, LoadsUnstiffenedPlate> c)
        {
            // Epsilon is sqrt(235e6 / fy), so with fy = 355e6 the threshold is 5.4 × 0.814 ≈ 4.39.
            return UnstiffenedPlateCheck.LoadType(c) == LoadTypeEnum.TransverseCompression &&
                   UnstiffenedPlateCheck.WidthThicknessRatio(c) > 5.4 * UnstiffenedPlateCheck.Epsilon(c);
        }

        public override CriterionResult Check(EvaluationContext<UnstiffenedPlateModel, LoadsUnstiffenedPlate> c)
        {
            var material = c.Model.Material;
            var widthThicknessRatio = c.Model.WidthThicknessRatio;
            var fy = material.fy;
            // halpha = max(0, 0.05 × ratio − 0.75), so a ratio of 60 gives 2.25 and any ratio up
            // to 15 gives 0. ComputeKp uses it to cut kp once Psd reaches 2 fy / ratio².
            var halpha = UtilityUnstiffenedFormulas.ComputeHalpha(widthThicknessRatio);
            var plate = c.Model;
            var thickness = plate.Thickness;
            var pLength = plate.PlateLength;
            var load = c.Loads;
            var sigmax1 = load.SigmaY1Sd;
            var sigmax2 = load.SigmaY2Sd;
            var E = material.E;

            // Formula 4.17
            var kp = UtilityUnstiffenedFormulas.ComputeKp(load.Psd, widthThicknessRatio, fy, halpha);
            // Formula 4.18
            var lambdac = UtilityUnstiffenedFormulas.ComputeLambdac(widthThicknessRatio, fy, E);
            // Formula 4.19
            var miu = UtilityUnstiffenedFormulas.ComputeMiu(lambdac);
            // Formula 4.20
            var kappa = UtilityUnstiffenedFormulas.ComputeKappa(lambdac, miu);
            // Formula 4.16, RP-C201
            var fxRd = UtilityUnstiffenedFormulas.ComputeBucklingResistanceUnstiffenedPlate(thickness, pLength,
                material,
                kp, kappa);
            // Signs are kept, so edge stresses of −100 and −60 average to −80.
            var average_SigmaY = 0.5 * (sigmax1 + sigmax2);
            return ValueLimit(average_SigmaY, fxRd);
        }
    }
}
