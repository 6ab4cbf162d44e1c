/*
 * Groups the simplified girder sub-criteria for Equations 7.1 to 7.5 and the tripping bracket
 * check under one parent. It also declares shared inputs that the sub-criteria read from the
 * evaluation context. The names As and se match the variables that sub-criteria 3 and 4 require.
 * IndependentCrossSectionParameters is the key that sub-criteria 1 to 4 use to look up web and
 * flange dimensions.
 */
namespace MELVENIX.Sesam.CodeCheck.Plates.GirderChecks.Criteria
{
    using System;
    using MELVENIX.Sesam.CodeCheck.Core;
    using MELVENIX.Sesam.CodeCheck.Core.Exceptions;
    using MELVENIX.Sesam.CodeCheck.Core.RuleModel;
    using MELVENIX.Sesam.CodeCheck.Plates.Helpers;
    using MELVENIX.Sesam.CodeCheck.Plates.StiffenerChecks;

    /// <summary>
    /// The simplified girder check.
    /// </summary>
    public class SimplifiedGirderCheckCriterion : CriterionDefinition<GirderCheckModel, GirderLoads>
    {
        readonly SimplifiedGirderCheckSubCriterion1 criterion1; // 7.1
        readonly SimplifiedGirderCheckSubCriterion2 criterion2; // 7.2
        readonly SimplifiedGirderCheckSubCriterion3 criterion3; // 7.3
        readonly SimplifiedGirderCheckSubCriterion4 criterion4; // 7.4
        readonly SimplifiedGirderCheckSubCriterion5 criterion5; // 7.5
        readonly SimplifiedGirderCheckSubCriterionTrippingBrackets criterionTrippingBrackets; // 7.63

        readonly ScalarVariableDefinition definitionAs;
        readonly ScalarVariableDefinition definitionse;
        readonly VariableDefinition definitionIndependentParameters;


        /// <summary>
        /// Initializes a new instance of the <see cref="SimplifiedGirderCheckCriterion"/> class.
        /// </summary>
        public SimplifiedGirderCheckCriterion()
        {
            Reference = "Section 7.1";
            this.criterion1 = Use<SimplifiedGirderCheckSubCriterion1>();
            this.criterion2 = Use<SimplifiedGirderCheckSubCriterion2>();
            this.criterion3 = Use<SimplifiedGirderCheckSubCriterion3>();
            this.criterion4 = Use<SimplifiedGirderCheckSubCriterion4>();
            this.criterion5 = Use<SimplifiedGirderCheckSubCriterion5>();
            this.criterionTrippingBrackets = Use<SimplifiedGirderCheckSubCriterionTrippingBrackets>();

            // No unit is given here. The strings "As" and "se" must match the names that
            // sub-criteria 3 and 4 look up, or those checks throw.
            this.definitionAs = this.DefineVariable("As", null, "Stiffener cross-section area.");
            this.definitionse = this.DefineVariable("se", null, "Stiffener effective width.");
            // The sub-criteria pass this exact key to TryGetObject, so renaming it on one side
            // breaks the lookup.
            this.definitionIndependentParameters = VariableDefinition.DefineTypedVariable<IndependentCrossSectionParameters>("IndependentCrossSectionParameters");
        }

        /// <inheritdoc />
        public override CriterionResult Check(EvaluationContext<GirderCheckModel, GirderLoads> c)
        {
            throw new NotImplementedException("Girder check is not implemented.");
        }
    }
}
