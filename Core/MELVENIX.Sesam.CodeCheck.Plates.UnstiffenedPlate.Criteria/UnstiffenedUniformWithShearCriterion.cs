using MELVENIX.Sesam.CodeCheck.Core;
using MELVENIX.Sesam.CodeCheck.Core.RuleModel;

namespace MELVENIX.Sesam.CodeCheck.Plates.UnstiffenedPlate.Criteria
{
    /// <summary>
    /// Criteria for un-stiffened plate that  is subjected to inplane shear.
    /// </summary>
    public class UnstiffenedUniformWithShearCriterion : CriterionDefinition<UnstiffenedPlateModel, LoadsUnstiffenedPlate>
    {
#pragma warning disable 1591
        /// <summary>
        /// Initializes a new instance of the <see cref="UnstiffenedUniformWithShearCriterion"/> class.
        /// </summary>
        public UnstiffenedUniformWithShearCriterion()
        {
            Reference = "RP-C201, Section 4.4";
            Description = "Buckling of un-stiffened plate with shear";
        }

        /// <summary>
        /// Conditions to be met in order to run the check.
        /// </summary>
        /// <param name="c">Context (see Core.EvaluationContext</param>
        /// <returns></returns>
        public override bool Condition(EvaluationContext<UnstiffenedPlateModel, LoadsUnstiffenedPlate> c)
        {
            // This criterion applies only above b/t = 70 epsilon, which is a higher threshold than
            // the other criteria use.
            return UnstiffenedPlateCheck.LoadType(c) == LoadTypeEnum.ShearCompression &&
                   UnstiffenedPlateCheck.WidthThicknessRatio(c) > 70 * UnstiffenedPlateCheck.Epsilon(c);
        }

        /// <summary>
        /// Performs the criterion checking.
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        public override CriterionResult Check(EvaluationContext<UnstiffenedPlateModel, LoadsUnstiffenedPlate> c)
        {
            // This uses TauRd rather than the positive transverse variant, because no transverse
            // stress is present in this load type.
            var tauRD = UnstiffenedPlateCheck.TauRd(c);
            var tauSD = c.Loads.TauSd;
            return ValueLimit(tauSD, tauRD);
        }
    }
#pragma warning restore 1591
}
