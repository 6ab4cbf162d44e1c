namespace MELVENIX.Sesam.CodeCheck.Plates.GirderChecks.Criteria
{
    using System;
    using MELVENIX.Sesam.CodeCheck.Core;
    using MELVENIX.Sesam.CodeCheck.Core.RuleModel;

    /// <summary> 
    /// The check criterion for tripping brackets.
    /// </summary>
    public class SimplifiedGirderCheckSubCriterionTrippingBrackets : CriterionDefinition<GirderCheckModel>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SimplifiedGirderCheckSubCriterionTrippingBrackets"/> class.
        /// </summary>
        public SimplifiedGirderCheckSubCriterionTrippingBrackets()
        {
            Reference = "Equation 7.63";
        }

        /// <inheritdoc />
        public override CriterionResult Check(EvaluationContext<GirderCheckModel> c)
        {
            // Check always throws, so the tripping bracket check never yields a result.
            throw new NotImplementedException("Girder check is not implemented.");
        }
    }
}
