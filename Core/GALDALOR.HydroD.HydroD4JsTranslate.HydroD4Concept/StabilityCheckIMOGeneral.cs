/*
 * Turns the IMO general intact stability-check concept into H4 script text by building strings.
 * The constructor registers the addStabilityAnalysis handler in the inherited LineTranslators
 * table, keyed by that method name. TranslateConstructor formats the rule template from
 * GetCreateScriptFormat with ConceptType. That template defines seven criteria and twelve
 * parameters with preset values. It then emits a StabilityRuleCheck named conceptName that links
 * to the rule only through its intact slot. Each addStabilityAnalysis line appends one analysis
 * reference to that check, so its output works only in a script where the constructor block has
 * already defined the conceptName variable.
 */
using System.Text;

namespace GALDALOR.HydroD.HydroD4JsTranslate.HydroD4Concept
{
    /// <summary>
    /// StabilityCheck concept which applies IMOGeneral intact rule translator
    /// </summary>
    public class StabilityCheckIMOGeneral : H4ConceptBase
    {
        /// <summary>
        /// Initializes a new instance of the StabilityCheckIMOGeneral class
        /// </summary>
        public StabilityCheckIMOGeneral()
        {
            // The key is the method name as it appears in the source script, so each concept can
            // register a given name only once.
            LineTranslators.Add("addStabilityAnalysis", TranslateMethod_addStabilityAnalysis);
        }

        /// <summary>
        /// Returns raw concept specific H4 script for creation of default
        /// instance of the IMO General intact rule.
        /// This default may then later be modified by JavaScript specific
        /// to the analysis.
        /// This is the c# version of StabilityCheckIMOGeneral/beforeHydrostaticRun.py
        /// </summary>
        public static string GetCreateScriptFormat()
        {
            // The result is a composite format string in which {0} stands for the rule name. Since
            // string.Format is applied to it, any literal brace added here has to be doubled or
            // the format call will throw.
            return string.Concat(
            "Rules = Reference(\"/Workspace/Rules\");\r\n",
            "{0} = new StabilityRule(Rules, \"{0}\");\r\n",
            "{0}.StabilityRuleCategory = StabilityRuleCategory.Intact;\r\n",
            "{0}.CriteriaSource = CriteriaSource.PredefinedCriteria;\r\n",
            "{0}.CriteriaList =  StabilityRuleUtilities.GetRuleSet(\"IMO-General-StabilityRule\");\r\n",
            "{0}.StabilityRuleReference = \"IMO resolution A.749(18) chapters 3.1 and 3.2\";\r\n",
            "{0}.StabilityCriteria.Clear();\r\n",
            "//\r\n",
            "{0}.StabilityCriteria.Add(new StabilityCriterion(\"IMO-General-StabilityRule\", \"IMO.General.CheckRightingArmAreaBelowAngleLimit\"));\r\n",
            "{0}.StabilityCriteria[0].StabilityCriteriaList = \"IMO-General-StabilityRule\";\r\n",
            "{0}.StabilityCriteria[0].StabilityCriterionDefinition = \"IMO.General.CheckRightingArmAreaBelowAngleLimit\";\r\n",
            "//\r\n",
            "{0}.StabilityCriteria.Add(new StabilityCriterion(\"IMO-General-StabilityRule\", \"IMO.General.CheckRightingArmAreaBelowAngleLimitOrFlooding\"));\r\n",
            "{0}.StabilityCriteria[1].StabilityCriteriaList = \"IMO-General-StabilityRule\";\r\n",
            "{0}.StabilityCriteria[1].StabilityCriterionDefinition = \"IMO.General.CheckRightingArmAreaBelowAngleLimitOrFlooding\";\r\n",
            "//\r\n",
            "{0}.StabilityCriteria.Add(new StabilityCriterion(\"IMO-General-StabilityRule\", \"IMO.General.CheckRightingArmAreaAboveAngleLimit\"));\r\n",
            "{0}.StabilityCriteria[2].StabilityCriteriaList = \"IMO-General-StabilityRule\";\r\n",
            "{0}.StabilityCriteria[2].StabilityCriterionDefinition = \"IMO.General.CheckRightingArmAreaAboveAngleLimit\";\r\n",
            "//\r\n",
            "{0}.StabilityCriteria.Add(new StabilityCriterion(\"IMO-General-StabilityRule\", \"IMO.General.CheckMaxRightingArmAboveAngleLimit\"));\r\n",
            "{0}.StabilityCriteria[3].StabilityCriteriaList = \"IMO-General-StabilityRule\";\r\n",
            "{0}.StabilityCriteria[3].StabilityCriterionDefinition = \"IMO.General.CheckMaxRightingArmAboveAngleLimit\";\r\n",
            "//\r\n",
            "{0}.StabilityCriteria.Add(new StabilityCriterion(\"IMO-General-StabilityRule\", \"IMO.General.CheckAngleOfMaxRightingArm\"));\r\n",
            "{0}.StabilityCriteria[4].StabilityCriteriaList = \"IMO-General-StabilityRule\";\r\n",
            "{0}.StabilityCriteria[4].StabilityCriterionDefinition = \"IMO.General.CheckAngleOfMaxRightingArm\";\r\n",
            "//\r\n",
            "{0}.StabilityCriteria.Add(new StabilityCriterion(\"IMO-General-StabilityRule\", \"IMO.General.CheckInitialMetacentricHeight\"));\r\n",
            "{0}.StabilityCriteria[5].StabilityCriteriaList = \"IMO-General-StabilityRule\";\r\n",
            "{0}.StabilityCriteria[5].StabilityCriterionDefinition = \"IMO.General.CheckInitialMetacentricHeight\";\r\n",
            "//\r\n",
            "{0}.StabilityCriteria.Add(new StabilityCriterion(\"IMO-General-StabilityRule\", \"IMO.General.CheckSevereWindAndRolling\"));\r\n",
            "{0}.StabilityCriteria[6].StabilityCriteriaList = \"IMO-General-StabilityRule\";\r\n",
            "{0}.StabilityCriteria[6].StabilityCriterionDefinition = \"IMO.General.CheckSevereWindAndRolling\";\r\n",
            "{0}.StabilityCriterionParameters.Clear();\r\n",
            "//\r\n",
            "{0}.StabilityCriterionParameters.Add(new StabilityCriterionParameter());\r\n",
            "//\r\n",
            "{0}.StabilityCriterionParameters[0].StabilityCriteria.Add(\"IMO.General.CheckRightingArmAreaBelowAngleLimit\");\r\n",
            "{0}.StabilityCriterionParameters[0].ParameterName = \"HighAngle1\";\r\n",
            "{0}.StabilityCriterionParameters[0].ParameterValue = 30;\r\n",
            "{0}.StabilityCriterionParameters[0].DefaultValue = 30;\r\n",
            "{0}.StabilityCriterionParameters[0].Unit = \"deg\";\r\n",
            "{0}.StabilityCriterionParameters[0].Description = \"The inclination up to which to calcualte GZ area.\";\r\n",
            "{0}.StabilityCriterionParameters[0].QuantityType = \"Angle\";\r\n",
            "//\r\n",
            "{0}.StabilityCriterionParameters.Add(new StabilityCriterionParameter());\r\n",
            "//\r\n",
            "{0}.StabilityCriterionParameters[1].StabilityCriteria.Add(\"IMO.General.CheckRightingArmAreaBelowAngleLimit\");\r\n",
            "{0}.StabilityCriterionParameters[1].ParameterName = \"MinGZArea1\";\r\n",
            "{0}.StabilityCriterionParameters[1].ParameterValue = 0.055;\r\n",
            "{0}.StabilityCriterionParameters[1].DefaultValue = 0.055;\r\n",
            "{0}.StabilityCriterionParameters[1].Unit = \"m*rad\";\r\n",
            "{0}.StabilityCriterionParameters[1].Description = \"The required minimum GZ area.\";\r\n",
            "{0}.StabilityCriterionParameters[1].QuantityType = \"LengthArea\";\r\n",
            "//\r\n",
            "{0}.StabilityCriterionParameters.Add(new StabilityCriterionParameter());\r\n",
            "//\r\n",
            "{0}.StabilityCriterionParameters[2].StabilityCriteria.Add(\"IMO.General.CheckRightingArmAreaBelowAngleLimitOrFlooding\");\r\n",
            "{0}.StabilityCriterionParameters[2].ParameterName = \"HighAngle2\";\r\n",
            "{0}.StabilityCriterionParameters[2].ParameterValue = 40;\r\n",
            "{0}.StabilityCriterionParameters[2].DefaultValue = 40;\r\n",
            "{0}.StabilityCriterionParameters[2].Unit = \"deg\";\r\n",
            "{0}.StabilityCriterionParameters[2].Description = \"The inclination angle up to which to calculate GZ area.\";\r\n",
            "{0}.StabilityCriterionParameters[2].QuantityType = \"Angle\";\r\n",
            "//\r\n",
            "{0}.StabilityCriterionParameters.Add(new StabilityCriterionParameter());\r\n",
            "//\r\n",
            "{0}.StabilityCriterionParameters[3].StabilityCriteria.Add(\"IMO.General.CheckRightingArmAreaBelowAngleLimitOrFlooding\");\r\n",
            "{0}.StabilityCriterionParameters[3].ParameterName = \"MinGZArea2\";\r\n",
            "{0}.StabilityCriterionParameters[3].ParameterValue = 0.09;\r\n",
            "{0}.StabilityCriterionParameters[3].DefaultValue = 0.09;\r\n",
            "{0}.StabilityCriterionParameters[3].Unit = \"m*rad\";\r\n",
            "{0}.StabilityCriterionParameters[3].Description = \"The required minimum GZ area.\";\r\n",
            "{0}.StabilityCriterionParameters[3].QuantityType = \"LengthArea\";\r\n",
            "//\r\n",
            "{0}.StabilityCriterionParameters.Add(new StabilityCriterionParameter());\r\n",
            "//\r\n",
            "{0}.StabilityCriterionParameters[4].StabilityCriteria.Add(\"IMO.General.CheckRightingArmAreaAboveAngleLimit\");\r\n",
            "{0}.StabilityCriterionParameters[4].StabilityCriteria.Add(\"IMO.General.CheckMaxRightingArmAboveAngleLimit\");\r\n",
            "{0}.StabilityCriterionParameters[4].ParameterName = \"LowAngle\";\r\n",
            "{0}.StabilityCriterionParameters[4].ParameterValue = 30;\r\n",
            "{0}.StabilityCriterionParameters[4].DefaultValue = 30;\r\n",
            "{0}.StabilityCriterionParameters[4].Unit = \"deg\";\r\n",
            "{0}.StabilityCriterionParameters[4].Description = \"Start of inclination range for calculating GZ area.\";\r\n",
            "{0}.StabilityCriterionParameters[4].QuantityType = \"Angle\";\r\n",
            "//\r\n",
            "{0}.StabilityCriterionParameters.Add(new StabilityCriterionParameter());\r\n",
            "//\r\n",
            "{0}.StabilityCriterionParameters[5].StabilityCriteria.Add(\"IMO.General.CheckRightingArmAreaAboveAngleLimit\");\r\n",
            "{0}.StabilityCriterionParameters[5].ParameterName = \"HighAngle\";\r\n",
            "{0}.StabilityCriterionParameters[5].ParameterValue = 40;\r\n",
            "{0}.StabilityCriterionParameters[5].DefaultValue = 40;\r\n",
            "{0}.StabilityCriterionParameters[5].Unit = \"deg\";\r\n",
            "{0}.StabilityCriterionParameters[5].Description = \"End of inclination angle for calculating GZ area.\";\r\n",
            "{0}.StabilityCriterionParameters[5].QuantityType = \"Angle\";\r\n",
            "//\r\n",
            "{0}.StabilityCriterionParameters.Add(new StabilityCriterionParameter());\r\n",
            "//\r\n",
            "{0}.StabilityCriterionParameters[6].StabilityCriteria.Add(\"IMO.General.CheckRightingArmAreaAboveAngleLimit\");\r\n",
            "{0}.StabilityCriterionParameters[6].ParameterName = \"MinGZArea\";\r\n",
            "{0}.StabilityCriterionParameters[6].ParameterValue = 0.03;\r\n",
            "{0}.StabilityCriterionParameters[6].DefaultValue = 0.03;\r\n",
            "{0}.StabilityCriterionParameters[6].Unit = \"m*rad\";\r\n",
            "{0}.StabilityCriterionParameters[6].Description = \"The required mininum GZ area.\";\r\n",
            "{0}.StabilityCriterionParameters[6].QuantityType = \"LengthArea\";\r\n",
            "//\r\n",
            "{0}.StabilityCriterionParameters.Add(new StabilityCriterionParameter());\r\n",
            "//\r\n",
            "{0}.StabilityCriterionParameters[7].StabilityCriteria.Add(\"IMO.General.CheckMaxRightingArmAboveAngleLimit\");\r\n",
            "{0}.StabilityCriterionParameters[7].ParameterName = \"MaxGZ\";\r\n",
            "{0}.StabilityCriterionParameters[7].ParameterValue = 0.2;\r\n",
            "{0}.StabilityCriterionParameters[7].DefaultValue = 0.2;\r\n",
            "{0}.StabilityCriterionParameters[7].Unit = \"m\";\r\n",
            "{0}.StabilityCriterionParameters[7].Description = \"The required maximum GZ.\";\r\n",
            "{0}.StabilityCriterionParameters[7].QuantityType = \"Length\";\r\n",
            "//\r\n",
            "{0}.StabilityCriterionParameters.Add(new StabilityCriterionParameter());\r\n",
            "//\r\n",
            "{0}.StabilityCriterionParameters[8].StabilityCriteria.Add(\"IMO.General.CheckAngleOfMaxRightingArm\");\r\n",
            "{0}.StabilityCriterionParameters[8].ParameterName = \"MaxGZAngle\";\r\n",
            "{0}.StabilityCriterionParameters[8].ParameterValue = 25;\r\n",
            "{0}.StabilityCriterionParameters[8].DefaultValue = 25;\r\n",
            "{0}.StabilityCriterionParameters[8].Unit = \"deg\";\r\n",
            "{0}.StabilityCriterionParameters[8].Description = \"The required minimun inclination angle of maximum GZ.\";\r\n",
            "{0}.StabilityCriterionParameters[8].QuantityType = \"Angle\";\r\n",
            "//\r\n",
            "{0}.StabilityCriterionParameters.Add(new StabilityCriterionParameter());\r\n",
            "//\r\n",
            "{0}.StabilityCriterionParameters[9].StabilityCriteria.Add(\"IMO.General.CheckInitialMetacentricHeight\");\r\n",
            "{0}.StabilityCriterionParameters[9].ParameterName = \"MinGM\";\r\n",
            "{0}.StabilityCriterionParameters[9].ParameterValue = 0.15;\r\n",
            "{0}.StabilityCriterionParameters[9].DefaultValue = 0.15;\r\n",
            "{0}.StabilityCriterionParameters[9].Unit = \"m\";\r\n",
            "{0}.StabilityCriterionParameters[9].Description = \"The minimum metacentric height.\";\r\n",
            "{0}.StabilityCriterionParameters[9].QuantityType = \"Length\";\r\n",
            "//\r\n",
            "{0}.StabilityCriterionParameters.Add(new StabilityCriterionParameter());\r\n",
            "//\r\n",
            "{0}.StabilityCriterionParameters[10].StabilityCriteria.Add(\"IMO.General.CheckSevereWindAndRolling\");\r\n",
            "{0}.StabilityCriterionParameters[10].ParameterName = \"GustFactor\";\r\n",
            "{0}.StabilityCriterionParameters[10].ParameterValue = 1.5;\r\n",
            "{0}.StabilityCriterionParameters[10].DefaultValue = 1.5;\r\n",
            "{0}.StabilityCriterionParameters[10].Unit = \"\";\r\n",
            "{0}.StabilityCriterionParameters[10].Description = \"The ratio between gust and steady wind heeling lever.\";\r\n",
            "{0}.StabilityCriterionParameters[10].QuantityType = \"Ratio\";\r\n",
            "//\r\n",
            "{0}.StabilityCriterionParameters.Add(new StabilityCriterionParameter());\r\n",
            "//\r\n",
            "{0}.StabilityCriterionParameters[11].StabilityCriteria.Add(\"IMO.General.CheckSevereWindAndRolling\");\r\n",
            "{0}.StabilityCriterionParameters[11].ParameterName = \"AreaB.HighAngle\";\r\n",
            "{0}.StabilityCriterionParameters[11].ParameterValue = 50;\r\n",
            "{0}.StabilityCriterionParameters[11].DefaultValue = 50;\r\n",
            "{0}.StabilityCriterionParameters[11].Unit = \"deg\";\r\n",
            "{0}.StabilityCriterionParameters[11].Description = \"The limiting angle for calculation of the restoring righting arm area - area b (50 deg).\";\r\n",
            "{0}.StabilityCriterionParameters[11].QuantityType = \"Angle\";");
        }

        /// <inheritdoc/>
        public override string TranslateConstructor(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            // The emitted script first creates the rule and then the check that refers to it. The
            // rule is named after ConceptType and the check after conceptName, so the two names
            // have to differ.
            var translatedLine = new StringBuilder();

            // The rule is placed under /Workspace/Rules using ConceptType as its name. The
            // deferred reference further down builds the same path from ConceptType, and the two
            // have to agree.
            translatedLine.AppendLine(string.Format(GetCreateScriptFormat(), ConceptType));
            // Emits a separator of the same // form the template uses between its entries,
            // dividing the rule block from the check block. The template's last parameter line has
            // no trailing \r\n, so the AppendLine just above supplies that line break and this
            // separator starts on a line of its own. If a trailing \r\n were added to the
            // template, an empty line would appear before the separator; the script would still
            // work, but the output text would change.
            translatedLine.AppendLine("//////");
            // Binds the script variable Analyses to the /Workspace/Analyses folder, in the same
            // way the template binds Rules. The next line uses it as the parent, so the check is
            // created at /Workspace/Analyses/<conceptName>. That is the same folder in which
            // addStabilityAnalysis later looks up analyses by name. This line must stay before the
            // StabilityRuleCheck creation, because otherwise the variable would be undefined or
            // would still hold whatever an earlier block in the same script assigned to it.
            translatedLine.AppendLine("Analyses = Reference(\"/Workspace/Analyses\");");
            // conceptName is passed in as a format argument, not as the format string itself, so
            // braces in the name cannot break the formatting.
            translatedLine.AppendLine(string.Format("{0} = new StabilityRuleCheck(Analyses, \"{0}\");", conceptName));
            // This is an intact-only check, so the damage rule slot is explicitly cleared. This
            // mirrors the damage concept, which clears the intact slot instead.
            translatedLine.AppendLine(string.Format("{0}.DamageStabilityRule = null;", conceptName));
            // A deferred reference resolves the rule path later rather than at this line.
            translatedLine.AppendLine($"{conceptName}.IntactStabilityRule = DeferredReference(\"/Workspace/Rules/{ConceptType}\");");
            // The returned text is the rule block followed by the check block, 162 lines in all.
            // The template yields 157 of them: 7 header lines, 4 lines for each of the 7 criteria,
            // one Clear line, and 10 lines for each of the 12 parameters, plus one extra criterion
            // link on LowAngle. The other five lines are appended here. For example, with
            // ConceptType R and conceptName C, the text ends in C.IntactStabilityRule =
            // DeferredReference("/Workspace/Rules/R"); followed by a line break.
            return translatedLine.ToString();
        }

        /// <summary>
        /// Translates method addStabilityAnalysis
        /// </summary>
        public string TranslateMethod_addStabilityAnalysis(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            // A new builder for each call means each call yields exactly one line, independent of
            // earlier calls. Calling this several times for the same check adds several analyses
            // in call order. The method keeps no record of names already added, so repeating a
            // name emits a second identical Add line.
            var translatedLine = new StringBuilder();
            // dataInfo is taken to be the analysis name. It is trimmed so that surrounding
            // whitespace from the source line does not end up in the workspace path. It must not
            // be null, because Trim would throw.
            translatedLine.AppendLine($"{conceptName}.StabilityAnalyses.Add(DeferredReference(\"/Workspace/Analyses/{dataInfo.Trim()}\"));");

            // Apart from the trimming, dataInfo goes into the path unchanged, so spaces inside the
            // name are kept. Traced example: conceptName chk and dataInfo " LC1 " give
            // chk.StabilityAnalyses.Add(DeferredReference("/Workspace/Analyses/LC1")); with a
            // trailing line break from AppendLine, so results from successive calls can be joined
            // one after another and each stays on its own line.
            return translatedLine.ToString();
        }
    }
}
