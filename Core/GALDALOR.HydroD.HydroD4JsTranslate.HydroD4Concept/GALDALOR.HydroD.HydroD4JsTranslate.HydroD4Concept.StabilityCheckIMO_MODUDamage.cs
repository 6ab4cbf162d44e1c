/*
 * Turns a damage-stability check concept into script text. The constructor translation emits one
 * script in two blocks. The first block creates a damage StabilityRule named after ConceptType,
 * preset with eight predefined criteria and ten parameters. The second block creates a
 * StabilityRuleCheck named conceptName; its damage slot holds a path to that rule, and its intact
 * slot is null. The constructor registers a second translator, under the key addStabilityAnalysis,
 * which appends one analysis reference to the check. The rule block has to come before the check
 * block, and the check before any added analysis, because each later statement names a variable
 * that an earlier one creates.
 */
namespace GALDALOR.HydroD.HydroD4JsTranslate.HydroD4Concept
{
    /// <summary>
    /// Declares no fields of its own. Everything it emits depends on the arguments passed in and on
    /// the inherited ConceptType, which is used as the rule's script variable and also as its
    /// object name.
    /// </summary>
    public class StabilityCheckIMO_MODUDamage : H4ConceptBase
    {
        /// <summary>
        /// Builds the rule block and the check block into one string. conceptName becomes the
        /// check's variable and object name. dataInfo, cleanJsFilePath and workspaceFolderPath are
        /// not read here. conceptName is spliced both into code and into a quoted string, so the
        /// output only parses if it is a valid script identifier without quote characters.
        /// </summary>
        public override string TranslateConstructor(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            var ret = new System.Text.StringBuilder();

            // Fills every {0} in the template with ConceptType. With ConceptType equal to X, the
            // output starts with Rules = Reference("/Workspace/Rules"); and then X = new
            // StabilityRule(Rules, "X");. The template separates its own lines with \r\n, and
            // AppendLine adds the break after its final line.
            ret.AppendLine(string.Format(GetCreateScriptFormat(), ConceptType));
            // A plain comment line in the generated script that divides the rule block from the
            // check block. It does nothing when the script runs.
            ret.AppendLine("//////");

            // Binds Analyses to the workspace folder that will hold the new check. The rule block
            // binds Rules to its own folder, so the two variable names do not clash.
            ret.AppendLine($"Analyses = Reference(\"/Workspace/Analyses\");");
            // Creates the check under Analyses with conceptName as both variable and object name.
            // For example, conceptName C gives C = new StabilityRuleCheck(Analyses, "C");.
            ret.AppendLine($@"{conceptName} = new StabilityRuleCheck(Analyses, ""{conceptName}"");");
            // The intact slot is set to null explicitly, so that this check carries only the
            // damage rule.
            ret.AppendLine($"{conceptName}.IntactStabilityRule = null;");
            // The path ends in ConceptType, the same name the rule block passes to new
            // StabilityRule under /Workspace/Rules. If the naming changes in one place and not the
            // other, the path and the rule's name fall out of step.
            ret.AppendLine($@"{conceptName}.DamageStabilityRule = DeferredReference(""/Workspace/Rules/{ConceptType}"");");


            // Each AppendLine ends with Environment.NewLine, so the returned script always ends
            // with a line break.
            return ret.ToString();
        }

        /// <summary>
        /// Translates one addStabilityAnalysis call into a single statement that adds an analysis
        /// to the check's StabilityAnalyses. dataInfo carries the analysis name. It is trimmed and
        /// placed after /Workspace/Analyses/, so it must not be null, because Trim on null throws
        /// NullReferenceException. Each call adds one reference, and nothing here filters out
        /// duplicates.
        /// </summary>
        public string TranslateMethod_addStabilityAnalysis(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            var ret = new System.Text.StringBuilder();

            // Example: conceptName C and dataInfo "  A1 " give
            // C.StabilityAnalyses.Add(DeferredReference("/Workspace/Analyses/A1")); followed by a
            // line break.
            ret.AppendLine($"{conceptName}.StabilityAnalyses.Add(DeferredReference(\"/Workspace/Analyses/{dataInfo.Trim()}\"));");

            return ret.ToString();
        }
        /// <summary>
        /// After the base constructor has run, adds TranslateMethod_addStabilityAnalysis to the
        /// inherited LineTranslators under the key addStabilityAnalysis. This is the only method
        /// translator the class registers.
        /// </summary>
        public StabilityCheckIMO_MODUDamage() : base()
        {
            LineTranslators.Add("addStabilityAnalysis", TranslateMethod_addStabilityAnalysis);
        }

        /// <summary>
        /// Returns a string.Format template rather than finished script, and every {0} in it stands
        /// for the rule's name. It is static and reads no state, so no instance is needed to build
        /// it. Any literal brace added to the template must be doubled as {{ or }}, or
        /// string.Format throws FormatException.
        /// </summary>
        public static string GetCreateScriptFormat()
        {
            // Sets the Damage category and the predefined criteria source, then clears
            // StabilityCriteria and rebuilds it with eight entries, each referred to right after
            // its Add by index 0 to 7. The Add order and the indices must therefore stay in step.
            // StabilityCriterionParameters is rebuilt the same way with ten entries, indices 0 to
            // 9. Each parameter lists its criteria by definition name, and those names must match
            // the criteria added above. For example, WaterlineLow at -3 m and WaterlineHigh at 5 m
            // feed the same five criteria. Each ParameterValue starts equal to its DefaultValue,
            // and the ratio parameters have an empty unit.
            string ret = "Rules = Reference(\"/Workspace/Rules\");\r\n{0} = new StabilityRule(Rules, \"{0}\");\r\n" +
                "{0}.StabilityRuleCategory = StabilityRuleCategory.Damage;\r\n" +
                "{0}.CriteriaSource = CriteriaSource.PredefinedCriteria;\r\n" +
                "{0}.CriteriaList =  StabilityRuleUtilities.GetRuleSet(\"IMO-MODU.Damaged-StabilityRule\");\r\n" +
                "{0}.StabilityRuleReference = \"IMO MODU code - 2009 Edition - Section 3.4\";\r\n" +
                "{0}.StabilityCriteria.Clear();\r\n" +
                "//\r\n" +
                "{0}.StabilityCriteria.Add(new StabilityCriterion(\"IMO-MODU.Damaged-StabilityRule\", \"IMO.MODU.CheckHeightOfFloodableOpeningAtFirstInterceptAngle\"));\r\n" +
                "{0}.StabilityCriteria[0].StabilityCriteriaList = \"IMO-MODU.Damaged-StabilityRule\";\r\n" +
                "{0}.StabilityCriteria[0].StabilityCriterionDefinition = \"IMO.MODU.CheckHeightOfFloodableOpeningAtFirstInterceptAngle\";\r\n" +
                "//\r\n" +
                "{0}.StabilityCriteria.Add(new StabilityCriterion(\"IMO-MODU.Damaged-StabilityRule\", \"Common.CheckHeightOfFloodableOpeningAtEquilibriumAngle\"));\r\n" +
                "{0}.StabilityCriteria[1].StabilityCriteriaList = \"IMO-MODU.Damaged-StabilityRule\";\r\n" +
                "{0}.StabilityCriteria[1].StabilityCriterionDefinition = \"Common.CheckHeightOfFloodableOpeningAtEquilibriumAngle\";\r\n" +
                "//\r\n" +
                "{0}.StabilityCriteria.Add(new StabilityCriterion(\"IMO-MODU.Damaged-StabilityRule\", \"IMO.MODU.CheckInitialInclination\"));\r\n" +
                "{0}.StabilityCriteria[2].StabilityCriteriaList = \"IMO-MODU.Damaged-StabilityRule\";\r\n" +
                "{0}.StabilityCriteria[2].StabilityCriterionDefinition = \"IMO.MODU.CheckInitialInclination\";\r\n" +
                "//\r\n" +
                "{0}.StabilityCriteria.Add(new StabilityCriterion(\"IMO-MODU.Damaged-StabilityRule\", \"IMO.MODU.CheckInitialInclinationWithWaterlineDamage\"));\r\n" +
                "{0}.StabilityCriteria[3].StabilityCriteriaList = \"IMO-MODU.Damaged-StabilityRule\";\r\n" +
                "{0}.StabilityCriteria[3].StabilityCriterionDefinition = \"IMO.MODU.CheckInitialInclinationWithWaterlineDamage\";\r\n" +
                "//\r\n" +
                "{0}.StabilityCriteria.Add(new StabilityCriterion(\"IMO-MODU.Damaged-StabilityRule\", \"IMO.MODU.CheckDistanceToUnprotectedOpening\"));\r\n" +
                "{0}.StabilityCriteria[4].StabilityCriteriaList = \"IMO-MODU.Damaged-StabilityRule\";\r\n" +
                "{0}.StabilityCriteria[4].StabilityCriterionDefinition = \"IMO.MODU.CheckDistanceToUnprotectedOpening\";\r\n" +
                "//\r\n" +
                "{0}.StabilityCriteria.Add(new StabilityCriterion(\"IMO-MODU.Damaged-StabilityRule\", \"IMO.MODU.CheckMaxRelativeRightingHeelingMoment\"));\r\n" +
                "{0}.StabilityCriteria[5].StabilityCriteriaList = \"IMO-MODU.Damaged-StabilityRule\";\r\n" +
                "{0}.StabilityCriteria[5].StabilityCriterionDefinition = \"IMO.MODU.CheckMaxRelativeRightingHeelingMoment\";\r\n" +
                "//\r\n" +
                "{0}.StabilityCriteria.Add(new StabilityCriterion(\"IMO-MODU.Damaged-StabilityRule\", \"IMO.MODU.CheckRangeOfPositiveStability\"));\r\n" +
                "{0}.StabilityCriteria[6].StabilityCriteriaList = \"IMO-MODU.Damaged-StabilityRule\";\r\n" +
                "{0}.StabilityCriteria[6].StabilityCriterionDefinition = \"IMO.MODU.CheckRangeOfPositiveStability\";\r\n" +
                "//\r\n" +
                "{0}.StabilityCriteria.Add(new StabilityCriterion(\"IMO-MODU.Damaged-StabilityRule\", \"IMO.MODU.CheckRangeOfStabilityWithWaterlineDamage\"));\r\n" +
                "{0}.StabilityCriteria[7].StabilityCriteriaList = \"IMO-MODU.Damaged-StabilityRule\";\r\n" +
                "{0}.StabilityCriteria[7].StabilityCriterionDefinition = \"IMO.MODU.CheckRangeOfStabilityWithWaterlineDamage\";\r\n" +
                "{0}.StabilityCriterionParameters.Clear();\r\n" +
                "//\r\n" +
                "{0}.StabilityCriterionParameters.Add(new StabilityCriterionParameter());\r\n" +
                "//\r\n" +
                "{0}.StabilityCriterionParameters[0].StabilityCriteria.Add(\"IMO.MODU.CheckHeightOfFloodableOpeningAtFirstInterceptAngle\");\r\n" +
                "{0}.StabilityCriterionParameters[0].StabilityCriteria.Add(\"Common.CheckHeightOfFloodableOpeningAtEquilibriumAngle\");\r\n" +
                "{0}.StabilityCriterionParameters[0].ParameterName = \"MinOpeningHeight\";\r\n" +
                "{0}.StabilityCriterionParameters[0].ParameterValue = 0;\r\n" +
                "{0}.StabilityCriterionParameters[0].DefaultValue = 0;\r\n" +
                "{0}.StabilityCriterionParameters[0].Unit = \"m\";\r\n" +
                "{0}.StabilityCriterionParameters[0].Description = \"The required lowest height of floodable opening.\";\r\n" +
                "{0}.StabilityCriterionParameters[0].QuantityType = \"Length\";\r\n" +
                "//\r\n" +
                "{0}.StabilityCriterionParameters.Add(new StabilityCriterionParameter());\r\n" +
                "//\r\n" +
                "{0}.StabilityCriterionParameters[1].StabilityCriteria.Add(\"IMO.MODU.CheckHeightOfFloodableOpeningAtFirstInterceptAngle\");\r\n" +
                "{0}.StabilityCriterionParameters[1].StabilityCriteria.Add(\"IMO.MODU.CheckInitialInclinationWithWaterlineDamage\");\r\n" +
                "{0}.StabilityCriterionParameters[1].StabilityCriteria.Add(\"IMO.MODU.CheckDistanceToUnprotectedOpening\");\r\n" +
                "{0}.StabilityCriterionParameters[1].StabilityCriteria.Add(\"IMO.MODU.CheckMaxRelativeRightingHeelingMoment\");\r\n" +
                "{0}.StabilityCriterionParameters[1].StabilityCriteria.Add(\"IMO.MODU.CheckRangeOfStabilityWithWaterlineDamage\");\r\n" +
                "{0}.StabilityCriterionParameters[1].ParameterName = \"WaterlineLow\";\r\n" +
                "{0}.StabilityCriterionParameters[1].ParameterValue = -3;\r\n" +
                "{0}.StabilityCriterionParameters[1].DefaultValue = -3;\r\n" +
                "{0}.StabilityCriterionParameters[1].Unit = \"m\";\r\n" +
                "{0}.StabilityCriterionParameters[1].Description = \"The lower height limit for determining waterline damage.\";\r\n" +
                "{0}.StabilityCriterionParameters[1].QuantityType = \"Length\";\r\n" +
                "//\r\n" +
                "{0}.StabilityCriterionParameters.Add(new StabilityCriterionParameter());\r\n" +
                "//\r\n" +
                "{0}.StabilityCriterionParameters[2].StabilityCriteria.Add(\"IMO.MODU.CheckHeightOfFloodableOpeningAtFirstInterceptAngle\");\r\n" +
                "{0}.StabilityCriterionParameters[2].StabilityCriteria.Add(\"IMO.MODU.CheckInitialInclinationWithWaterlineDamage\");\r\n" +
                "{0}.StabilityCriterionParameters[2].StabilityCriteria.Add(\"IMO.MODU.CheckDistanceToUnprotectedOpening\");\r\n" +
                "{0}.StabilityCriterionParameters[2].StabilityCriteria.Add(\"IMO.MODU.CheckMaxRelativeRightingHeelingMoment\");\r\n" +
                "{0}.StabilityCriterionParameters[2].StabilityCriteria.Add(\"IMO.MODU.CheckRangeOfStabilityWithWaterlineDamage\");\r\n" +
                "{0}.StabilityCriterionParameters[2].ParameterName = \"WaterlineHigh\";\r\n" +
                "{0}.StabilityCriterionParameters[2].ParameterValue = 5;\r\n" +
                "{0}.StabilityCriterionParameters[2].DefaultValue = 5;\r\n" +
                "{0}.StabilityCriterionParameters[2].Unit = \"m\";\r\n" +
                "{0}.StabilityCriterionParameters[2].Description = \"The upper height limit for determining waterline damage.\";\r\n" +
                "{0}.StabilityCriterionParameters[2].QuantityType = \"Length\";\r\n" +
                "//\r\n" +
                "{0}.StabilityCriterionParameters.Add(new StabilityCriterionParameter());\r\n" +
                "//\r\n" +
                "{0}.StabilityCriterionParameters[3].StabilityCriteria.Add(\"IMO.MODU.CheckInitialInclination\");\r\n" +
                "{0}.StabilityCriterionParameters[3].ParameterName = \"MaxInclination\";\r\n" +
                "{0}.StabilityCriterionParameters[3].ParameterValue = 25;\r\n" +
                "{0}.StabilityCriterionParameters[3].DefaultValue = 25;\r\n" +
                "{0}.StabilityCriterionParameters[3].Unit = \"deg\";\r\n" +
                "{0}.StabilityCriterionParameters[3].Description = \"The allowable maximum initial inclination angle.\";\r\n" +
                "{0}.StabilityCriterionParameters[3].QuantityType = \"Angle\";\r\n" +
                "//\r\n" +
                "{0}.StabilityCriterionParameters.Add(new StabilityCriterionParameter());\r\n" +
                "//\r\n" +
                "{0}.StabilityCriterionParameters[4].StabilityCriteria.Add(\"IMO.MODU.CheckInitialInclinationWithWaterlineDamage\");\r\n" +
                "{0}.StabilityCriterionParameters[4].ParameterName = \"MaxInclination_IfWaterlineDamage\";\r\n" +
                "{0}.StabilityCriterionParameters[4].ParameterValue = 17;\r\n" +
                "{0}.StabilityCriterionParameters[4].DefaultValue = 17;\r\n" +
                "{0}.StabilityCriterionParameters[4].Unit = \"deg\";\r\n" +
                "{0}.StabilityCriterionParameters[4].Description = \"The allowable maximum initial inclination angle with wind if there is damage between waterline limits.\";\r\n" +
                "{0}.StabilityCriterionParameters[4].QuantityType = \"Angle\";\r\n" +
                "//\r\n" +
                "{0}.StabilityCriterionParameters.Add(new StabilityCriterionParameter());\r\n" +
                "//\r\n" +
                "{0}.StabilityCriterionParameters[5].StabilityCriteria.Add(\"IMO.MODU.CheckDistanceToUnprotectedOpening\");\r\n" +
                "{0}.StabilityCriterionParameters[5].StabilityCriteria.Add(\"IMO.MODU.CheckMaxRelativeRightingHeelingMoment\");\r\n" +
                "{0}.StabilityCriterionParameters[5].StabilityCriteria.Add(\"IMO.MODU.CheckRangeOfPositiveStability\");\r\n" +
                "{0}.StabilityCriterionParameters[5].StabilityCriteria.Add(\"IMO.MODU.CheckRangeOfStabilityWithWaterlineDamage\");\r\n" +
                "{0}.StabilityCriterionParameters[5].ParameterName = \"MinNonWeathertightOpeningHeight\";\r\n" +
                "{0}.StabilityCriterionParameters[5].ParameterValue = 4;\r\n" +
                "{0}.StabilityCriterionParameters[5].DefaultValue = 4;\r\n" +
                "{0}.StabilityCriterionParameters[5].Unit = \"m\";\r\n" +
                "{0}.StabilityCriterionParameters[5].Description = \"The required minimum height of non weathertight openings.\";\r\n" +
                "{0}.StabilityCriterionParameters[5].QuantityType = \"Length\";\r\n" +
                "//\r\n" +
                "{0}.StabilityCriterionParameters.Add(new StabilityCriterionParameter());\r\n" +
                "//\r\n" +
                "{0}.StabilityCriterionParameters[6].StabilityCriteria.Add(\"IMO.MODU.CheckMaxRelativeRightingHeelingMoment\");\r\n" +
                "{0}.StabilityCriterionParameters[6].ParameterName = \"MinRightingHeelingRatio\";\r\n" +
                "{0}.StabilityCriterionParameters[6].ParameterValue = 2;\r\n" +
                "{0}.StabilityCriterionParameters[6].DefaultValue = 2;\r\n" +
                "{0}.StabilityCriterionParameters[6].Unit = \"\";\r\n" +
                "{0}.StabilityCriterionParameters[6].Description = \"The required righting/heeling moment ratio.\";\r\n" +
                "{0}.StabilityCriterionParameters[6].QuantityType = \"Ratio\";\r\n" +
                "//\r\n" +
                "{0}.StabilityCriterionParameters.Add(new StabilityCriterionParameter());\r\n" +
                "//\r\n" +
                "{0}.StabilityCriterionParameters[7].StabilityCriteria.Add(\"IMO.MODU.CheckRangeOfPositiveStability\");\r\n" +
                "{0}.StabilityCriterionParameters[7].ParameterName = \"MinRoS_IfSelfElevatingUnit\";\r\n" +
                "{0}.StabilityCriterionParameters[7].ParameterValue = 10;\r\n" +
                "{0}.StabilityCriterionParameters[7].DefaultValue = 10;\r\n" +
                "{0}.StabilityCriterionParameters[7].Unit = \"deg\";\r\n" +
                "{0}.StabilityCriterionParameters[7].Description = \"The required minimum positive stability range for self elevating units.\";\r\n" +
                "{0}.StabilityCriterionParameters[7].QuantityType = \"Angle\";\r\n" +
                "//\r\n" +
                "{0}.StabilityCriterionParameters.Add(new StabilityCriterionParameter());\r\n" +
                "//\r\n" +
                "{0}.StabilityCriterionParameters[8].StabilityCriteria.Add(\"IMO.MODU.CheckRangeOfPositiveStability\");\r\n" +
                "{0}.StabilityCriterionParameters[8].StabilityCriteria.Add(\"IMO.MODU.CheckRangeOfStabilityWithWaterlineDamage\");\r\n" +
                "{0}.StabilityCriterionParameters[8].ParameterName = \"MinRoS_AnyUnit\";\r\n" +
                "{0}.StabilityCriterionParameters[8].ParameterValue = 7;\r\n" +
                "{0}.StabilityCriterionParameters[8].DefaultValue = 7;\r\n" +
                "{0}.StabilityCriterionParameters[8].Unit = \"deg\";\r\n" +
                "{0}.StabilityCriterionParameters[8].Description = \"The minimum positive stability range for any unit type.\";\r\n" +
                "{0}.StabilityCriterionParameters[8].QuantityType = \"Angle\";\r\n" +
                "//\r\n" +
                "{0}.StabilityCriterionParameters.Add(new StabilityCriterionParameter());\r\n" +
                "//\r\n" +
                "{0}.StabilityCriterionParameters[9].StabilityCriteria.Add(\"IMO.MODU.CheckRangeOfPositiveStability\");\r\n" +
                "{0}.StabilityCriterionParameters[9].ParameterName = \"InclinationFactor\";\r\n" +
                "{0}.StabilityCriterionParameters[9].ParameterValue = 1.5;\r\n" +
                "{0}.StabilityCriterionParameters[9].DefaultValue = 1.5;\r\n" +
                "{0}.StabilityCriterionParameters[9].Unit = \"\";\r\n" +
                "{0}.StabilityCriterionParameters[9].Description = \"The factor of the static inclination angle used to check self elevating units.\";\r\n" +
                "{0}.StabilityCriterionParameters[9].QuantityType = \"Ratio\";";
            // The last template line has no trailing \r\n. The caller's AppendLine supplies it,
            // which keeps the separator line on its own line.
            return ret;
        }
    }
}
