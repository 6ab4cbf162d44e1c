using System;
using MELVENIX.Sesam.CodeCheck.Core;
using MELVENIX.Sesam.CodeCheck.Core.RuleModel;
using static System.Math;

namespace MELVENIX.Sesam.CodeCheck.Plates.UnstiffenedPlate.Criteria
{
    /// <summary>
    /// Buckling of un-stiffened plate under uniform longitudinal compression.
    /// </summary>
    public class UnstiffenedUniformLongitudinalCompressionCriterion : CriterionDefinition<UnstiffenedPlateModel, LoadsUnstiffenedPlate>
    {
        /// <summary>
        /// Constants that define lambdaP, Cx values in RP-C201 Section 4.2
        /// </summary>
        public static class Variables
        {
            /// <summary>
            /// Name of the lambdaP variable.
            /// </summary>
            public const string Lambdap = "lambdap";

            /// <summary>
            /// Name of the Cx variable.
            /// </summary>
            public const string Cx = "Cx";
        }

        private readonly ScalarVariableDefinition lamdapVariable;
        private ScalarVariableDefinition cxVariable;

        /// <summary>
        /// Defines the criterion and its variables.
        /// </summary>

        public UnstiffenedUniformLongitudinalCompressionCriterion()
            : base()
        {
            Reference = "RP-C201, Section 4.2";
            Description = "Buckling of un-stiffened plate under uniform longitudinal compression";

            lamdapVariable = DefineVariable(Variables.Lambdap);
            cxVariable = DefineVariable(Variables.Cx);
        }

        /// <summary>
        /// Condition to test. Should be true to be evaluated.
        /// <para> Applicable when loads are only in longitudinal direction.</para>
        /// </summary>
        /// <param name="c">The c.</param>
        /// <returns><c>true</c> if the specified condition was successfully checked otherwise, <c>false</c>.</returns>
        public override bool Condition(EvaluationContext<UnstiffenedPlateModel, LoadsUnstiffenedPlate> c)
        {
            var loadType = UnstiffenedPlateCheck.LoadType(c);
            var widthThicknessRatio = UnstiffenedPlateCheck.WidthThicknessRatio(c);
            // Plates with b/t at or below 42 epsilon fail this condition and are not evaluated by
            // this criterion.
            var conditionCheck = loadType == LoadTypeEnum.LongitudinalCompression &&
                                 widthThicknessRatio > 42 * UnstiffenedPlateCheck.Epsilon(c);
            return conditionCheck;
        }

#pragma warning disable CS1591 // Missing XML comment for publicly visible type or member
        public override CriterionResult Check(EvaluationContext<UnstiffenedPlateModel, LoadsUnstiffenedPlate> context)
#pragma warning restore CS1591 // Missing XML comment for publicly visible type or member
        {
            var plate = context.Model;
            var material = plate.Material;
            var widthThicknessRatio = plate.WidthThicknessRatio;
            var fy = material.fy;
            var load = context.Loads;
            var sigmax1 = load.SigmaX1Sd;
            var sigmax2 = load.SigmaX2Sd;

            var E = material.E;
            var gammaM = material.GammaM;
            // Computation of lambdaP. Formula 4.9 in Ref MELVENIX-RP-C201
            var lamdap = 0.525 * widthThicknessRatio * Sqrt(fy / E);
            
            // Compute Cx. Formula 4.12, Ref MELVENIX-RP-C201
            var Cx = 1.0;
            if (lamdap > 0.673)
            {
                // This applies only when lambda p exceeds 0.673, where it gives a value below 1;
                // for lambda p = 1.295, Cx ≈ 0.641.
                Cx = (lamdap - 0.22) / Pow(lamdap, 2);
            }

            var fxrd = Cx * fy / gammaM;

            var averageSigmax = 0.5 * (sigmax1 + sigmax2);
            // The average of the two edge stresses is checked, so linear variation along the edge
            // is reduced to its mean.
            var result = ValueLimit(averageSigmax, fxrd);
            // Lambda p is recorded both on the result and on the context, so that other criteria
            // can read it.
            result.RecordVariableValue(lamdapVariable,lamdap);
            context.RecordVariableValue(lamdapVariable, lamdap);
            return result;
        }
    }
}
