/*
 * Turns an intact-stability check concept into script text. The text creates a StabilityRule under
 * /Workspace/Rules, named after ConceptType, with five predefined NMA-MODU intact criteria and six
 * parameters. It then creates a StabilityRuleCheck named after the concept whose
 * IntactStabilityRule refers to that rule by path. addStabilityAnalysis lines each append one
 * analysis reference to the check, using the variable the constructor output declares.
 */
using System;
using System.Text;

namespace GALDALOR.HydroD.HydroD4JsTranslate.HydroD4Concept
{
    public class StabilityCheckNMDIntact : H4ConceptBase
    {
        /// <summary>
        /// Registers the single line handler for addStabilityAnalysis.
        /// </summary>
        public StabilityCheckNMDIntact()
        {
            LineTranslators.Add("addStabilityAnalysis", TranslateMethod_addStabilityAnalysis);
        }

        /// <summary>
        /// Returns a format string in which {0} is the rule's variable and object name. Any literal
        /// brace added here must be doubled, or string.Format throws FormatException. The indexed
        /// lines refer to the item added just before them, so the indices must follow the Add
        /// order.
        /// </summary>
        public static string GetCreateScriptFormat()
        {
            // The metacentric-height and area-margin criteria each receive two parameters, one for
            // column-stabilized units and one for other units. Each parameter names its criterion
            // by definition string, so those names must match the criteria added above.
            return @"Rules = Reference(""/Workspace/Rules"");
{0} = new StabilityRule(Rules, ""{0}"");
{0}.StabilityRuleCategory = StabilityRuleCategory.Intact;
{0}.CriteriaSource = CriteriaSource.PredefinedCriteria;
{0}.CriteriaList =  StabilityRuleUtilities.GetRuleSet(""NMA-MODU.Intact-StabilityRule"");
{0}.StabilityRuleReference = ""Norwegian Maritime Authority - Regulations for Mobile Offshore Units (2003 Edition) - General Regulations V1-3-878/91-p20"";
{0}.StabilityCriteria.Clear();
//
{0}.StabilityCriteria.Add(new StabilityCriterion(""NMA-MODU.Intact-StabilityRule"", ""Common.CheckEquilibriumInclinationAngleWithWind""));
{0}.StabilityCriteria[0].StabilityCriteriaList = ""NMA-MODU.Intact-StabilityRule"";
{0}.StabilityCriteria[0].StabilityCriterionDefinition = ""Common.CheckEquilibriumInclinationAngleWithWind"";
//
{0}.StabilityCriteria.Add(new StabilityCriterion(""NMA-MODU.Intact-StabilityRule"", ""NMA.CheckSecondRightingHeelingIntercept""));
{0}.StabilityCriteria[1].StabilityCriteriaList = ""NMA-MODU.Intact-StabilityRule"";
{0}.StabilityCriteria[1].StabilityCriterionDefinition = ""NMA.CheckSecondRightingHeelingIntercept"";
//
{0}.StabilityCriteria.Add(new StabilityCriterion(""NMA-MODU.Intact-StabilityRule"", ""Common.CheckPositiveRightingMomentStabilityCriterion""));
{0}.StabilityCriteria[2].StabilityCriteriaList = ""NMA-MODU.Intact-StabilityRule"";
{0}.StabilityCriteria[2].StabilityCriterionDefinition = ""Common.CheckPositiveRightingMomentStabilityCriterion"";
//
{0}.StabilityCriteria.Add(new StabilityCriterion(""NMA-MODU.Intact-StabilityRule"", ""NMA.CheckMetaCentricHeight""));
{0}.StabilityCriteria[3].StabilityCriteriaList = ""NMA-MODU.Intact-StabilityRule"";
{0}.StabilityCriteria[3].StabilityCriterionDefinition = ""NMA.CheckMetaCentricHeight"";
//
{0}.StabilityCriteria.Add(new StabilityCriterion(""NMA-MODU.Intact-StabilityRule"", ""Common.CheckRightingAreaExcessOfHeelingAreaStabilityCriterion""));
{0}.StabilityCriteria[4].StabilityCriteriaList = ""NMA-MODU.Intact-StabilityRule"";
{0}.StabilityCriteria[4].StabilityCriterionDefinition = ""Common.CheckRightingAreaExcessOfHeelingAreaStabilityCriterion"";
{0}.StabilityCriterionParameters.Clear();
//
{0}.StabilityCriterionParameters.Add(new StabilityCriterionParameter());
//
{0}.StabilityCriterionParameters[0].StabilityCriteria.Add(""Common.CheckEquilibriumInclinationAngleWithWind"");
{0}.StabilityCriterionParameters[0].ParameterName = ""MaxInclination"";
{0}.StabilityCriterionParameters[0].ParameterValue = 17;
{0}.StabilityCriterionParameters[0].DefaultValue = 17;
{0}.StabilityCriterionParameters[0].Unit = ""deg"";
{0}.StabilityCriterionParameters[0].Description = ""Maximum equilibrium inclination angle with wind."";
{0}.StabilityCriterionParameters[0].QuantityType = ""Angle"";
//
{0}.StabilityCriterionParameters.Add(new StabilityCriterionParameter());
//
{0}.StabilityCriterionParameters[1].StabilityCriteria.Add(""NMA.CheckSecondRightingHeelingIntercept"");
{0}.StabilityCriterionParameters[1].ParameterName = ""MinSecondIntercept"";
{0}.StabilityCriterionParameters[1].ParameterValue = 30;
{0}.StabilityCriterionParameters[1].DefaultValue = 30;
{0}.StabilityCriterionParameters[1].Unit = ""deg"";
{0}.StabilityCriterionParameters[1].Description = ""The required minimum second righting/heeling moment intercept angle."";
{0}.StabilityCriterionParameters[1].QuantityType = ""Angle"";
//
{0}.StabilityCriterionParameters.Add(new StabilityCriterionParameter());
//
{0}.StabilityCriterionParameters[2].StabilityCriteria.Add(""NMA.CheckMetaCentricHeight"");
{0}.StabilityCriterionParameters[2].ParameterName = ""MinGM_IfColumnStabUnit"";
{0}.StabilityCriterionParameters[2].ParameterValue = 1;
{0}.StabilityCriterionParameters[2].DefaultValue = 1;
{0}.StabilityCriterionParameters[2].Unit = ""m"";
{0}.StabilityCriterionParameters[2].Description = ""The required minimum GM for column stabilized units."";
{0}.StabilityCriterionParameters[2].QuantityType = ""Length"";
//
{0}.StabilityCriterionParameters.Add(new StabilityCriterionParameter());
//
{0}.StabilityCriterionParameters[3].StabilityCriteria.Add(""NMA.CheckMetaCentricHeight"");
{0}.StabilityCriterionParameters[3].ParameterName = ""MinGM_AnyUnit"";
{0}.StabilityCriterionParameters[3].ParameterValue = 0.5;
{0}.StabilityCriterionParameters[3].DefaultValue = 0.5;
{0}.StabilityCriterionParameters[3].Unit = ""m"";
{0}.StabilityCriterionParameters[3].Description = ""The required minimum GM for non column stabilized units."";
{0}.StabilityCriterionParameters[3].QuantityType = ""Length"";
//
{0}.StabilityCriterionParameters.Add(new StabilityCriterionParameter());
//
{0}.StabilityCriterionParameters[4].StabilityCriteria.Add(""Common.CheckRightingAreaExcessOfHeelingAreaStabilityCriterion"");
{0}.StabilityCriterionParameters[4].ParameterName = ""AreaMargin_IfColumnStabUnit"";
{0}.StabilityCriterionParameters[4].ParameterValue = 0.3;
{0}.StabilityCriterionParameters[4].DefaultValue = 0.3;
{0}.StabilityCriterionParameters[4].Unit = """";
{0}.StabilityCriterionParameters[4].Description = ""The required mininum area ratio margin for column stabilized units."";
{0}.StabilityCriterionParameters[4].QuantityType = ""Ratio"";
//
{0}.StabilityCriterionParameters.Add(new StabilityCriterionParameter());
//
{0}.StabilityCriterionParameters[5].StabilityCriteria.Add(""Common.CheckRightingAreaExcessOfHeelingAreaStabilityCriterion"");
{0}.StabilityCriterionParameters[5].ParameterName = ""AreaMargin_AnyUnit"";
{0}.StabilityCriterionParameters[5].ParameterValue = 0.4;
{0}.StabilityCriterionParameters[5].DefaultValue = 0.4;
{0}.StabilityCriterionParameters[5].Unit = """";
{0}.StabilityCriterionParameters[5].Description = ""The required area ratio margin for other (non-column stabilized) types."";
{0}.StabilityCriterionParameters[5].QuantityType = ""Ratio"";";
        }

        /// <summary>
        /// Emits the rule block named after ConceptType, a separator, and then the check named
        /// after conceptName; dataInfo and the two paths are not used.
        /// </summary>
        public override string TranslateConstructor(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            StringBuilder sb = new StringBuilder();

            // Every {0} in the template becomes ConceptType, so the rule variable, the rule name
            // and the path below all share that value.
            sb.AppendLine(string.Format(GetCreateScriptFormat(), ConceptType));
            sb.AppendLine("//////");
            sb.AppendLine("Analyses = Reference(\"/Workspace/Analyses\");");
            sb.AppendLine($"{conceptName} = new StabilityRuleCheck(Analyses, \"{conceptName}\");");
            // Only the intact slot is attached; the damage slot is written as null, the reverse of
            // the damage concept.
            sb.AppendLine($"{conceptName}.DamageStabilityRule = null;");
            // The path must agree with the /Workspace/Rules parent and {0} name in the template.
            sb.AppendLine($"{conceptName}.IntactStabilityRule = DeferredReference(\"/Workspace/Rules/{ConceptType}\");");

            return sb.ToString();
        }

        public string TranslateMethod_addStabilityAnalysis(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            StringBuilder sb = new StringBuilder();
            // dataInfo is trimmed and used as the analysis name under /Workspace/Analyses, and a
            // null dataInfo throws NullReferenceException. Each call emits one Add line.
            sb.AppendLine($"{conceptName}.StabilityAnalyses.Add(DeferredReference(\"/Workspace/Analyses/{dataInfo.Trim()}\"));");
            return sb.ToString();
        }
    }
}
