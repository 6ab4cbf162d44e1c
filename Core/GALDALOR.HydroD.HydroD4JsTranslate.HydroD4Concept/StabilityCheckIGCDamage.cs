/*
 * Translates a JavaScript stability-check concept into H4 script that sets up a damage stability
 * rule and a rule check that uses it. The constructor registers the addStabilityAnalysis handler
 * in the inherited LineTranslators collection, keyed by that method name. TranslateConstructor
 * emits the rule-creation block from GetCreateScriptFormat, with ConceptType as both the script
 * variable and the rule's name. It then creates a StabilityRuleCheck whose damage rule is a
 * deferred reference to that same rule path. Each later addStabilityAnalysis call appends one
 * analysis reference to the check, so its output works only after the constructor's script has
 * defined the check variable.
 */
using System.Text;

namespace GALDALOR.HydroD.HydroD4JsTranslate.HydroD4Concept
{
    /// <summary>
    /// StabilityCheck concept which applies IGC damage rule translator
    /// </summary>
    public class StabilityCheckIGCDamage : H4ConceptBase
    {
        /// <summary>
        /// Initializes a new instance of the StabilityCheckIGCDamage class
        /// </summary>
        public StabilityCheckIGCDamage()
        {
            // The key is the JavaScript method name, and the handler takes the same (conceptName,
            // dataInfo, cleanJsFilePath, workspaceFolderPath) parameters as TranslateConstructor.
            LineTranslators.Add("addStabilityAnalysis", TranslateMethod_addStabilityAnalysis);
        }

        /// <summary>
        /// Returns raw concept specific H4 script for creation of default
        /// instance of the IGC damage rule.
        /// This default can then later be modified by JavaScript specific
        /// to the analysis.
        /// This is the c# version of StabilityCheckIGCDamage/beforeHydrostaticRun.py
        /// </summary>
        public static string GetCreateScriptFormat()
        {
            // The result is a composite format string whose only placeholder is {0}, used as both
            // the script variable and the rule's name under /Workspace/Rules. It has no other
            // braces, so string.Format does not throw FormatException; any literal brace added
            // here must be written {{ or }}. Criteria and parameters are cleared and then
            // addressed by index right after each Add, so StabilityCriteria[0..5] and
            // StabilityCriterionParameters[0..6] depend on this append order, and inserting an
            // entry means renumbering all later indices. AngularRange, at index 3, serves both
            // CheckMaxGz and CheckGzArea.
            return string.Concat(
            "Rules = Reference(\"/Workspace/Rules\");\r\n",
            "{0} = new StabilityRule(Rules, \"{0}\");\r\n",
            "{0}.StabilityRuleCategory = StabilityRuleCategory.Damage;\r\n",
            "{0}.CriteriaSource = CriteriaSource.PredefinedCriteria;\r\n",
            "{0}.CriteriaList =  StabilityRuleUtilities.GetRuleSet(\"IGC-1993.Damaged-StabilityRule\");\r\n",
            "{0}.StabilityRuleReference = \"IGC Code 1993 Edition\";\r\n",
            "{0}.StabilityCriteria.Clear();\r\n",
            "//\r\n",
            "{0}.StabilityCriteria.Add(new StabilityCriterion(\"IGC-1993.Damaged-StabilityRule\", \"Common.CheckHeightOfFloodableOpeningAtEquilibriumAngle\"));\r\n",
            "{0}.StabilityCriteria[0].StabilityCriteriaList = \"IGC-1993.Damaged-StabilityRule\";\r\n",
            "{0}.StabilityCriteria[0].StabilityCriterionDefinition = \"Common.CheckHeightOfFloodableOpeningAtEquilibriumAngle\";\r\n",
            "//\r\n",
            "{0}.StabilityCriteria.Add(new StabilityCriterion(\"IGC-1993.Damaged-StabilityRule\", \"IGC.CheckInitialInclination\"));\r\n",
            "{0}.StabilityCriteria[1].StabilityCriteriaList = \"IGC-1993.Damaged-StabilityRule\";\r\n",
            "{0}.StabilityCriteria[1].StabilityCriterionDefinition = \"IGC.CheckInitialInclination\";\r\n",
            "//\r\n",
            "{0}.StabilityCriteria.Add(new StabilityCriterion(\"IGC-1993.Damaged-StabilityRule\", \"Common.CheckRangeOfPositiveStability\"));\r\n",
            "{0}.StabilityCriteria[2].StabilityCriteriaList = \"IGC-1993.Damaged-StabilityRule\";\r\n",
            "{0}.StabilityCriteria[2].StabilityCriterionDefinition = \"Common.CheckRangeOfPositiveStability\";\r\n",
            "//\r\n",
            "{0}.StabilityCriteria.Add(new StabilityCriterion(\"IGC-1993.Damaged-StabilityRule\", \"Common.CheckMaxGz\"));\r\n",
            "{0}.StabilityCriteria[3].StabilityCriteriaList = \"IGC-1993.Damaged-StabilityRule\";\r\n",
            "{0}.StabilityCriteria[3].StabilityCriterionDefinition = \"Common.CheckMaxGz\";\r\n",
            "//\r\n",
            "{0}.StabilityCriteria.Add(new StabilityCriterion(\"IGC-1993.Damaged-StabilityRule\", \"Common.CheckGzArea\"));\r\n",
            "{0}.StabilityCriteria[4].StabilityCriteriaList = \"IGC-1993.Damaged-StabilityRule\";\r\n",
            "{0}.StabilityCriteria[4].StabilityCriterionDefinition = \"Common.CheckGzArea\";\r\n",
            "//\r\n",
            "{0}.StabilityCriteria.Add(new StabilityCriterion(\"IGC-1993.Damaged-StabilityRule\", \"Common.CheckIntactNonWeathertightFloodingAngle\"));\r\n",
            "{0}.StabilityCriteria[5].StabilityCriteriaList = \"IGC-1993.Damaged-StabilityRule\";\r\n",
            "{0}.StabilityCriteria[5].StabilityCriterionDefinition = \"Common.CheckIntactNonWeathertightFloodingAngle\";\r\n",
            "{0}.StabilityCriterionParameters.Clear();\r\n",
            "//\r\n",
            "{0}.StabilityCriterionParameters.Add(new StabilityCriterionParameter());\r\n",
            "//\r\n",
            "{0}.StabilityCriterionParameters[0].StabilityCriteria.Add(\"Common.CheckHeightOfFloodableOpeningAtEquilibriumAngle\");\r\n",
            "{0}.StabilityCriterionParameters[0].ParameterName = \"MinOpeningHeight\";\r\n",
            "{0}.StabilityCriterionParameters[0].ParameterValue = 0;\r\n",
            "{0}.StabilityCriterionParameters[0].DefaultValue = 0;\r\n",
            "{0}.StabilityCriterionParameters[0].Unit = \"m\";\r\n",
            "{0}.StabilityCriterionParameters[0].Description = \"The required lowest height of floodable opening.\";\r\n",
            "{0}.StabilityCriterionParameters[0].QuantityType = \"Length\";\r\n",
            "//\r\n",
            "{0}.StabilityCriterionParameters.Add(new StabilityCriterionParameter());\r\n",
            "//\r\n",
            "{0}.StabilityCriterionParameters[1].StabilityCriteria.Add(\"IGC.CheckInitialInclination\");\r\n",
            "{0}.StabilityCriterionParameters[1].ParameterName = \"MaxInclination\";\r\n",
            "{0}.StabilityCriterionParameters[1].ParameterValue = 30;\r\n",
            "{0}.StabilityCriterionParameters[1].DefaultValue = 30;\r\n",
            "{0}.StabilityCriterionParameters[1].Unit = \"deg\";\r\n",
            "{0}.StabilityCriterionParameters[1].Description = \"The allowable maximum inclination.\";\r\n",
            "{0}.StabilityCriterionParameters[1].QuantityType = \"Angle\";\r\n",
            "//\r\n",
            "{0}.StabilityCriterionParameters.Add(new StabilityCriterionParameter());\r\n",
            "//\r\n",
            "{0}.StabilityCriterionParameters[2].StabilityCriteria.Add(\"Common.CheckRangeOfPositiveStability\");\r\n",
            "{0}.StabilityCriterionParameters[2].ParameterName = \"MinRangeOfStability\";\r\n",
            "{0}.StabilityCriterionParameters[2].ParameterValue = 20;\r\n",
            "{0}.StabilityCriterionParameters[2].DefaultValue = 20;\r\n",
            "{0}.StabilityCriterionParameters[2].Unit = \"deg\";\r\n",
            "{0}.StabilityCriterionParameters[2].Description = \"The required minimum range of positive stability.\";\r\n",
            "{0}.StabilityCriterionParameters[2].QuantityType = \"Angle\";\r\n",
            "//\r\n",
            "{0}.StabilityCriterionParameters.Add(new StabilityCriterionParameter());\r\n",
            "//\r\n",
            "{0}.StabilityCriterionParameters[3].StabilityCriteria.Add(\"Common.CheckMaxGz\");\r\n",
            "{0}.StabilityCriterionParameters[3].StabilityCriteria.Add(\"Common.CheckGzArea\");\r\n",
            "{0}.StabilityCriterionParameters[3].ParameterName = \"AngularRange\";\r\n",
            "{0}.StabilityCriterionParameters[3].ParameterValue = 20;\r\n",
            "{0}.StabilityCriterionParameters[3].DefaultValue = 20;\r\n",
            "{0}.StabilityCriterionParameters[3].Unit = \"deg\";\r\n",
            "{0}.StabilityCriterionParameters[3].Description = \"The angular range beyond equilibrium to check GZ.\";\r\n",
            "{0}.StabilityCriterionParameters[3].QuantityType = \"Angle\";\r\n",
            "//\r\n",
            "{0}.StabilityCriterionParameters.Add(new StabilityCriterionParameter());\r\n",
            "//\r\n",
            "{0}.StabilityCriterionParameters[4].StabilityCriteria.Add(\"Common.CheckMaxGz\");\r\n",
            "{0}.StabilityCriterionParameters[4].ParameterName = \"MaxGZ\";\r\n",
            "{0}.StabilityCriterionParameters[4].ParameterValue = 0.1;\r\n",
            "{0}.StabilityCriterionParameters[4].DefaultValue = 0.1;\r\n",
            "{0}.StabilityCriterionParameters[4].Unit = \"m\";\r\n",
            "{0}.StabilityCriterionParameters[4].Description = \"The required maximum GZ within the angular range.\";\r\n",
            "{0}.StabilityCriterionParameters[4].QuantityType = \"Length\";\r\n",
            "//\r\n",
            "{0}.StabilityCriterionParameters.Add(new StabilityCriterionParameter());\r\n",
            "//\r\n",
            "{0}.StabilityCriterionParameters[5].StabilityCriteria.Add(\"Common.CheckGzArea\");\r\n",
            "{0}.StabilityCriterionParameters[5].ParameterName = \"MinGZArea\";\r\n",
            "{0}.StabilityCriterionParameters[5].ParameterValue = 0.0175;\r\n",
            "{0}.StabilityCriterionParameters[5].DefaultValue = 0.0175;\r\n",
            "{0}.StabilityCriterionParameters[5].Unit = \"m*rad\";\r\n",
            "{0}.StabilityCriterionParameters[5].Description = \"The required minimum area.\";\r\n",
            "{0}.StabilityCriterionParameters[5].QuantityType = \"LengthArea\";\r\n",
            "//\r\n",
            "{0}.StabilityCriterionParameters.Add(new StabilityCriterionParameter());\r\n",
            "//\r\n",
            "{0}.StabilityCriterionParameters[6].StabilityCriteria.Add(\"Common.CheckIntactNonWeathertightFloodingAngle\");\r\n",
            "{0}.StabilityCriterionParameters[6].ParameterName = \"NoFloodingRange\";\r\n",
            "{0}.StabilityCriterionParameters[6].ParameterValue = 20;\r\n",
            "{0}.StabilityCriterionParameters[6].DefaultValue = 20;\r\n",
            "{0}.StabilityCriterionParameters[6].Unit = \"deg\";\r\n",
            "{0}.StabilityCriterionParameters[6].Description = \"The angular range within which no flooding of intact non weathertight openings should occur.\";\r\n",
            "{0}.StabilityCriterionParameters[6].QuantityType = \"Angle\";");
        }

        /// <inheritdoc/>
        public override string TranslateConstructor(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            // The builder collects two blocks: the rule definition first, then the check that
            // points at it.
            var translatedLine = new StringBuilder();

            // For a ConceptType of "X", every {0} becomes X, so the script declares X = new
            // StabilityRule(Rules, "X"), and the check below finds it at /Workspace/Rules/X.
            // AppendLine supplies the line break that the format's last line lacks.
            translatedLine.AppendLine(string.Format(GetCreateScriptFormat(), ConceptType));
            // This separator line goes between the rule block and the check block, in the same
            // style as the "//" lines inside the format.
            translatedLine.AppendLine("//////");
            // Binds the Analyses folder so that the next line can use it as the parent of the new
            // check.
            translatedLine.AppendLine("Analyses = Reference(\"/Workspace/Analyses\");");
            // conceptName is both the script variable and the object's name under Analyses. Later
            // addStabilityAnalysis lines refer to the check through this variable, so their output
            // must come after this block.
            translatedLine.AppendLine($"{conceptName} = new StabilityRuleCheck(Analyses, \"{conceptName}\");");
            // The check carries only a damage rule, and the intact slot is set to null explicitly.
            translatedLine.AppendLine($"{conceptName}.IntactStabilityRule = null;");
            // This path must match the name given to the rule in the block above. Both come from
            // ConceptType, so any change to one naming scheme must be made to the other.
            translatedLine.AppendLine($"{conceptName}.DamageStabilityRule = DeferredReference(\"/Workspace/Rules/{ConceptType}\");");
            // The returned text ends with a line break, so it can be joined directly with the
            // output of other translators.
            return translatedLine.ToString();
        }

        /// <summary>
        /// Translates method addStabilityAnalysis
        /// </summary>
        public string TranslateMethod_addStabilityAnalysis(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            // A fresh builder is used for each call, so every call yields exactly one script line.
            var translatedLine = new StringBuilder();
            // dataInfo holds the analysis name, and Trim strips surrounding whitespace, so "
            // Hydro1 " yields DeferredReference("/Workspace/Analyses/Hydro1"). A null dataInfo
            // makes Trim throw NullReferenceException. Calling this twice with the same name emits
            // two Add lines.
            translatedLine.AppendLine($"{conceptName}.StabilityAnalyses.Add(DeferredReference(\"/Workspace/Analyses/{dataInfo.Trim()}\"));");

            // The result is a single Add statement for the check named by conceptName, terminated
            // by AppendLine's line break.
            return translatedLine.ToString();
        }
    }
}
