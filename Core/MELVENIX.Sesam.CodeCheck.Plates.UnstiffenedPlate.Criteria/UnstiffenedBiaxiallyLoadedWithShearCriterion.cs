using System;
using MELVENIX.Sesam.CodeCheck.Core;
using MELVENIX.Sesam.CodeCheck.Core.RuleModel;

namespace MELVENIX.Sesam.CodeCheck.Plates.UnstiffenedPlate.Criteria
{
    /// <summary>
    /// Criterion for un-stiffened plate with combined inplane compresseion stress and shear
    /// </summary>
    public class UnstiffenedBiaxiallyLoadedWithShearCriterion : CriterionDefinition<UnstiffenedPlateModel, LoadsUnstiffenedPlate>
    {
        private readonly UnstiffenedUniformTransverseCompressionCriterion unstiffenedUniformTransverseCompressionCriterion;
        private readonly UnstiffenedUniformLongitudinalCompressionCriterion uniformLongitudinalCompressionCriterion;

        /// <summary>
        /// Defines the criterion and the criteria it uses.
        /// </summary>
        public UnstiffenedBiaxiallyLoadedWithShearCriterion()
            : base()
        {
            Reference = "RP-C201, Section 4.5";
            Description = "Buckling of un-stiffened bi-axially loaded plates with shear";
            uniformLongitudinalCompressionCriterion = Use<UnstiffenedUniformLongitudinalCompressionCriterion>();
            unstiffenedUniformTransverseCompressionCriterion = Use<UnstiffenedUniformTransverseCompressionCriterion>();
        }

        /// <summary>
        /// Condition to test. Should be true to be evaluated.
        /// </summary>
        /// <param name="c"></param>
        /// <returns><c>true</c> if the specified condition was successfully checked otherwise, <c>false</c>.</returns>
        public override bool Condition(EvaluationContext<UnstiffenedPlateModel, LoadsUnstiffenedPlate> c)
        {
            return UnstiffenedPlateCheck.LoadType(c) == LoadTypeEnum.CombinedInplaneConstant && UnstiffenedPlateCheck.WidthThicknessRatio(c) > 5.4 * UnstiffenedPlateCheck.Epsilon(c);
        }

#pragma warning disable 1591
        /// <summary>
        /// Interaction of longitudinal, transverse and shear utilization for a bi-axially loaded plate with shear.
        /// <para> RP-C201.    Section 4.5</para>
        /// </summary>
        /// <param name="c">context (see Core.EvaluationContext)</param>
        /// <returns>The usage factor.</returns>
        public override CriterionResult Check(EvaluationContext<UnstiffenedPlateModel, LoadsUnstiffenedPlate> c)
        {
            var widthThicknessRatio = c.Model.WidthThicknessRatio;
            var load = c.Loads;
            var sigmax1 = load.SigmaX1Sd;
            var sigmax2 = load.SigmaX2Sd;
            var sigmay1 = load.SigmaY1Sd;
            var sigmay2 = load.SigmaY2Sd;
            var tauSd = load.TauSd;

            double ha = 0;
            if (widthThicknessRatio <= 120.0)
            {
                // For b/t above 120, ha remains 0.
                ha = 1.0 - widthThicknessRatio/120.0;
            }

            var average_Sigmax1 = 0.5*(sigmax1 + sigmax2);
            var average_Sigmax2 = 0.5*(sigmay1 + sigmay2);
            // When the average stresses in both directions are below zero, ha is set to 1, which
            // overrides the slenderness-based value.
            if (average_Sigmax1 < 0.0 && average_Sigmax2 < 0.0)
            {
                ha = 1.0;
            }

            // The two uniform criteria are called directly, without their Conditions, so this
            // sidesteps their load-type gates.
            var longitudinalResult = uniformLongitudinalCompressionCriterion.Check(c);
            var sigmaXSd = longitudinalResult.Utilization.Value;
            var sigmaXRd = longitudinalResult.Utilization.Limit;

            var transverseResult = unstiffenedUniformTransverseCompressionCriterion.Check(c);
            var sigmaYSd = transverseResult.Value;
            var sigmaYRd = transverseResult.Limit;

            // The shear resistance depends on the sign of the average transverse stress: stresses
            // at or below zero switch to TauRd.
            var tauRd = UnstiffenedPlateCheck.ShearResistancePositiveTransverseStress(c);
            if (average_Sigmax2 <= 0.0)
            {
                tauRd = UnstiffenedPlateCheck.TauRd(c);
            }

            // The interaction is (x)² + (y)² − ha·x·y + (tau)², with each term taken as a ratio of
            // applied stress to resistance.
            var usage = Math.Pow(sigmaXSd / sigmaXRd, 2) + Math.Pow(sigmaYSd / sigmaYRd, 2)
                        - ha * (sigmaXSd / sigmaXRd) * (sigmaYSd / sigmaYRd) + Math.Pow(tauSd / tauRd, 2);
            return UsageFactor(usage);
        }
#pragma warning restore 1591
    }
}
