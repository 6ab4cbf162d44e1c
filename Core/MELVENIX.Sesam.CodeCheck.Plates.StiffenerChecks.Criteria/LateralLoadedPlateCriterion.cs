using MELVENIX.Sesam.CodeCheck.Core;
using MELVENIX.Sesam.CodeCheck.Core.RuleModel;

namespace MELVENIX.Sesam.CodeCheck.Plates.StiffenerChecks.Criteria
{
    /// <summary>
    /// RP-C201, Section 3, Laterally Loaded Plates
    /// </summary>
    public class LateralLoadedPlateCriterion : CriterionDefinition<StiffenerCheckModel, StiffenerLoads>
    {
        //RP-C201, Section 3, Laterally Loaded Plates
        private readonly LateralLoadedPlateCriterionSubCriterion1 criterion1;

        public LateralLoadedPlateCriterion()
        {
            Description = "RP-C201, Section 3, Laterally Loaded Plates";
            Reference = "Equation 3.1";

            criterion1 = Use<LateralLoadedPlateCriterionSubCriterion1>();
        }

        /// <summary>
        /// Combines one sub-criterion into a single utilization against a limit of 1.0.
        /// </summary>
        public override CriterionResult Check(EvaluationContext<StiffenerCheckModel, StiffenerLoads> c)
        {
            // Condition for the sub-criterion
            criterion1.Condition(c);

            // RP-C201, Section 3, Laterally Loaded Plates
            var r1 = criterion1.Check(c);
            var r1Utilization = r1.Value;
            var utilization = new Utilization(r1Utilization, 1.0, this, c.Model.CapacityModelId);

            // Prepare criterion result
            return new CriterionResult(this, utilization);
        }
    }
}
