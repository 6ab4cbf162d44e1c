/*
 * Emits script that creates an intact StabilityRule named after ConceptType, preset with two
 * predefined criteria and two area-margin parameters. It then creates a StabilityRuleCheck named
 * conceptName whose intact slot holds the path to that rule and whose damage slot is null.
 * Analyses are attached later, one statement per call, through the addStabilityAnalysis translator
 * that the constructor registers. The rule must be emitted before the check that names it.
 */
namespace GALDALOR.HydroD.HydroD4JsTranslate.HydroD4Concept
{
    public class StabilityCheckIMO_MODUIntact : H4ConceptBase
    {
        /// <summary>
        /// Reads only conceptName and the inherited ConceptType; the other three arguments are not
        /// used. Output is the rule template with ConceptType filled in, then a separator line,
        /// then four check statements.
        /// </summary>
        public override string TranslateConstructor(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            var ret = new System.Text.StringBuilder();

            ret.AppendLine(string.Format(GetCreateScriptFormat(), ConceptType));
            ret.AppendLine("//////");

            ret.AppendLine($"Analyses = Reference(\"/Workspace/Analyses\");");
            ret.AppendLine($@"{conceptName} = new StabilityRuleCheck(Analyses, ""{conceptName}"");");
            // The slots are the reverse of the damage concept's: the damage slot is null, and the
            // intact slot gets /Workspace/Rules/ plus ConceptType. That path matches the name the
            // rule block gives the new StabilityRule.
            ret.AppendLine($"{conceptName}.DamageStabilityRule = null;");
            ret.AppendLine($@"{conceptName}.IntactStabilityRule = DeferredReference(""/Workspace/Rules/{ConceptType}"");");


            return ret.ToString();
        }

        /// <summary>
        /// Example: conceptName C and dataInfo " A " give
        /// C.StabilityAnalyses.Add(DeferredReference("/Workspace/Analyses/A"));. A null dataInfo
        /// throws at Trim.
        /// </summary>
        public string TranslateMethod_addStabilityAnalysis(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            var ret = new System.Text.StringBuilder();

            ret.AppendLine($"{conceptName}.StabilityAnalyses.Add(DeferredReference(\"/Workspace/Analyses/{dataInfo.Trim()}\"));");

            return ret.ToString();
        }
        /// <summary>
        /// Registers the analysis translator in the inherited LineTranslators under the key
        /// addStabilityAnalysis.
        /// </summary>
        public StabilityCheckIMO_MODUIntact() : base()
        {
            LineTranslators.Add("addStabilityAnalysis", TranslateMethod_addStabilityAnalysis);
        }

        public static string GetCreateScriptFormat()
        {
            // Builds two criteria at indices 0 and 1, and two parameters at indices 0 and 1. Both
            // parameters apply to the area-excess criterion: AreaMargin_IfColumnStabUnit at 0.3
            // and AreaMargin_AnyUnit at 0.4, both unitless ratios. The indices must follow the Add
            // order, and a literal brace would need doubling for string.Format.
            string ret = "Rules = Reference(\"/Workspace/Rules\");\r\n{0} = new StabilityRule(Rules, \"{0}\");\r\n" +
                "{0}.StabilityRuleCategory = StabilityRuleCategory.Intact;\r\n" +
                "{0}.CriteriaSource = CriteriaSource.PredefinedCriteria;\r\n" +
                "{0}.CriteriaList =  StabilityRuleUtilities.GetRuleSet(\"IMO-MODU.Intact-StabilityRule\");\r\n" +
                "{0}.StabilityRuleReference = \"IMO MODU code - 2009 Edition - Section 3.3\";\r\n" +
                "{0}.StabilityCriteria.Clear();\r\n" +
                "//\r\n" +
                "{0}.StabilityCriteria.Add(new StabilityCriterion(\"IMO-MODU.Intact-StabilityRule\", \"Common.CheckPositiveRightingMomentStabilityCriterion\"));\r\n" +
                "{0}.StabilityCriteria[0].StabilityCriteriaList = \"IMO-MODU.Intact-StabilityRule\";\r\n" +
                "{0}.StabilityCriteria[0].StabilityCriterionDefinition = \"Common.CheckPositiveRightingMomentStabilityCriterion\";\r\n" +
                "//\r\n" +
                "{0}.StabilityCriteria.Add(new StabilityCriterion(\"IMO-MODU.Intact-StabilityRule\", \"Common.CheckRightingAreaExcessOfHeelingAreaStabilityCriterion\"));\r\n" +
                "{0}.StabilityCriteria[1].StabilityCriteriaList = \"IMO-MODU.Intact-StabilityRule\";\r\n" +
                "{0}.StabilityCriteria[1].StabilityCriterionDefinition = \"Common.CheckRightingAreaExcessOfHeelingAreaStabilityCriterion\";\r\n" +
                "{0}.StabilityCriterionParameters.Clear();\r\n" +
                "//\r\n" +
                "{0}.StabilityCriterionParameters.Add(new StabilityCriterionParameter());\r\n" +
                "//\r\n" +
                "{0}.StabilityCriterionParameters[0].StabilityCriteria.Add(\"Common.CheckRightingAreaExcessOfHeelingAreaStabilityCriterion\");\r\n" +
                "{0}.StabilityCriterionParameters[0].ParameterName = \"AreaMargin_IfColumnStabUnit\";\r\n" +
                "{0}.StabilityCriterionParameters[0].ParameterValue = 0.3;\r\n" +
                "{0}.StabilityCriterionParameters[0].DefaultValue = 0.3;\r\n" +
                "{0}.StabilityCriterionParameters[0].Unit = \"\";\r\n" +
                "{0}.StabilityCriterionParameters[0].Description = \"The required mininum area ratio margin for column stabilized units.\";\r\n" +
                "{0}.StabilityCriterionParameters[0].QuantityType = \"Ratio\";\r\n" +
                "//\r\n" +
                "{0}.StabilityCriterionParameters.Add(new StabilityCriterionParameter());\r\n" +
                "//\r\n" +
                "{0}.StabilityCriterionParameters[1].StabilityCriteria.Add(\"Common.CheckRightingAreaExcessOfHeelingAreaStabilityCriterion\");\r\n" +
                "{0}.StabilityCriterionParameters[1].ParameterName = \"AreaMargin_AnyUnit\";\r\n" +
                "{0}.StabilityCriterionParameters[1].ParameterValue = 0.4;\r\n" +
                "{0}.StabilityCriterionParameters[1].DefaultValue = 0.4;\r\n" +
                "{0}.StabilityCriterionParameters[1].Unit = \"\";\r\n" +
                "{0}.StabilityCriterionParameters[1].Description = \"The required area ratio margin for other (non-column stabilized) types.\";\r\n" +
                "{0}.StabilityCriterionParameters[1].QuantityType = \"Ratio\";";
            return ret;
        }
    }
}
