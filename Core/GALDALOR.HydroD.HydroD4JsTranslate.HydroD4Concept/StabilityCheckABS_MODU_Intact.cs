/*
 * Translates an ABS MODU intact stability check concept into script. The script builds an
 * Intact-category StabilityRule with three criteria and two parameters, then a StabilityRuleCheck
 * bound to it by a deferred path under /Workspace/Rules built from ConceptType. Analyses are
 * attached one per addStabilityAnalysis line.
 */
using System;
using System.Text;

namespace GALDALOR.HydroD.HydroD4JsTranslate.HydroD4Concept
{
    public class StabilityCheckABS_MODU_Intact : H4ConceptBase
    {
        public StabilityCheckABS_MODU_Intact() : base()
        {
            LineTranslators.Add("addStabilityAnalysis", TranslateMethod_addStabilityAnalysis);
        }
        /// <summary>
        /// {0} is the only placeholder and stands for the rule name, so any literal brace added
        /// here would need doubling for string.Format.
        /// </summary>
        public static string GetCreateScriptFormat()
        {
            // Adds three criteria at indices 0 to 2 and two parameters at 0 and 1, each addressed
            // by a fixed index that follows the Add order after each Clear. Both parameters apply
            // only to the righting-area criterion. Per their descriptions, 0.3 is for
            // column-stabilized units and 0.4 is for any other unit.
            return "Rules = Reference(\"/Workspace/Rules\");\r\n{0} = new StabilityRule(Rules, \"{0}\");\r\n{0}.StabilityRuleCategory = StabilityRuleCategory.Intact;\r\n{0}.CriteriaSource = CriteriaSource.PredefinedCriteria;\r\n{0}.CriteriaList =  StabilityRuleUtilities.GetRuleSet(\"ABSMODUIntactRule\");\r\n{0}.StabilityRuleReference = \"ABS Rules for Building and Classing Mobile Offshore Drilling Units 2015, Part 3, Chapter 3, Section 2\";\r\n{0}.StabilityCriteria.Clear();\r\n//\r\n{0}.StabilityCriteria.Add(new StabilityCriterion(\"ABSMODUIntactRule\", \"ABS.MODU.CheckPositiveMetacentricHeight\"));\r\n{0}.StabilityCriteria[0].StabilityCriteriaList = \"ABSMODUIntactRule\";\r\n{0}.StabilityCriteria[0].StabilityCriterionDefinition = \"ABS.MODU.CheckPositiveMetacentricHeight\";\r\n//\r\n{0}.StabilityCriteria.Add(new StabilityCriterion(\"ABSMODUIntactRule\", \"Common.CheckPositiveRightingMomentStabilityCriterion\"));\r\n{0}.StabilityCriteria[1].StabilityCriteriaList = \"ABSMODUIntactRule\";\r\n{0}.StabilityCriteria[1].StabilityCriterionDefinition = \"Common.CheckPositiveRightingMomentStabilityCriterion\";\r\n//\r\n{0}.StabilityCriteria.Add(new StabilityCriterion(\"ABSMODUIntactRule\", \"Common.CheckRightingAreaExcessOfHeelingAreaStabilityCriterion\"));\r\n{0}.StabilityCriteria[2].StabilityCriteriaList = \"ABSMODUIntactRule\";\r\n{0}.StabilityCriteria[2].StabilityCriterionDefinition = \"Common.CheckRightingAreaExcessOfHeelingAreaStabilityCriterion\";\r\n{0}.StabilityCriterionParameters.Clear();\r\n//\r\n{0}.StabilityCriterionParameters.Add(new StabilityCriterionParameter());\r\n//\r\n{0}.StabilityCriterionParameters[0].StabilityCriteria.Add(\"Common.CheckRightingAreaExcessOfHeelingAreaStabilityCriterion\");\r\n{0}.StabilityCriterionParameters[0].ParameterName = \"AreaMargin_IfColumnStabUnit\";\r\n{0}.StabilityCriterionParameters[0].ParameterValue = 0.3;\r\n{0}.StabilityCriterionParameters[0].DefaultValue = 0.3;\r\n{0}.StabilityCriterionParameters[0].Unit = \"\";\r\n{0}.StabilityCriterionParameters[0].Description = \"The required mininum area ratio margin for column stabilized units.\";\r\n{0}.StabilityCriterionParameters[0].QuantityType = \"Ratio\";\r\n//\r\n{0}.StabilityCriterionParameters.Add(new StabilityCriterionParameter());\r\n//\r\n{0}.StabilityCriterionParameters[1].StabilityCriteria.Add(\"Common.CheckRightingAreaExcessOfHeelingAreaStabilityCriterion\");\r\n{0}.StabilityCriterionParameters[1].ParameterName = \"AreaMargin_AnyUnit\";\r\n{0}.StabilityCriterionParameters[1].ParameterValue = 0.4;\r\n{0}.StabilityCriterionParameters[1].DefaultValue = 0.4;\r\n{0}.StabilityCriterionParameters[1].Unit = \"\";\r\n{0}.StabilityCriterionParameters[1].Description = \"The required area ratio margin for other (non-column stabilized) types.\";\r\n{0}.StabilityCriterionParameters[1].QuantityType = \"Ratio\";";
        }
        public override string TranslateConstructor(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            var rv = new StringBuilder();
            rv.AppendLine(string.Format(GetCreateScriptFormat(), ConceptType));
            rv.AppendLine("//////");
            rv.AppendLine("Analyses = Reference(\"/Workspace/Analyses\");");
            rv.AppendLine($"{conceptName} = new StabilityRuleCheck(Analyses, \"{conceptName}\");");
            // An intact check sets DamageStabilityRule to null and points IntactStabilityRule at
            // the rule created above, found by its ConceptType name.
            rv.AppendLine($"{conceptName}.DamageStabilityRule = null;");
            rv.AppendLine($"{conceptName}.IntactStabilityRule = DeferredReference(\"/Workspace/Rules/{ConceptType}\");");
            return rv.ToString();
        }
        /// <summary>
        /// Each call adds one analysis, named by the trimmed dataInfo, as a deferred reference
        /// under /Workspace/Analyses. A null dataInfo throws at Trim.
        /// </summary>
        public string TranslateMethod_addStabilityAnalysis(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            var rv = new StringBuilder();
            rv.AppendLine($"{conceptName}.StabilityAnalyses.Add(DeferredReference(\"/Workspace/Analyses/{dataInfo.Trim()}\"));");
            return rv.ToString();
        }
    }
}
