/*
 * Translates an ABS MODU damage stability check concept into script. The script first creates a
 * damage StabilityRule filled with a fixed set of criteria and parameters, then a
 * StabilityRuleCheck that points at that rule. The rule is named after ConceptType and the check
 * after the concept name. The check finds the rule through a deferred path built from the same
 * ConceptType, so those two names stay in step. Analyses are attached afterwards, one per
 * addStabilityAnalysis line, through the translator registered in the constructor.
 */
using System;
using System.Text;

namespace GALDALOR.HydroD.HydroD4JsTranslate.HydroD4Concept
{
    public class StabilityCheckABS_MODU_Damage : H4ConceptBase
    {
        public StabilityCheckABS_MODU_Damage() : base()
        {
            LineTranslators.Add("addStabilityAnalysis", TranslateMethod_addStabilityAnalysis);
        }
        /// <summary>
        /// Returns a composite format string whose only placeholder is {0}, the rule name. Any
        /// literal brace added to it would need doubling, or string.Format in TranslateConstructor
        /// throws a FormatException. The rule category is Damage, and the rule-set name passed to
        /// GetRuleSet is the same string set as StabilityCriteriaList on every criterion.
        /// </summary>
        public static string GetCreateScriptFormat()
        {
            // The script clears StabilityCriteria and StabilityCriterionParameters, then adds six
            // criteria (indices 0 to 5) and eight parameters (indices 0 to 7). Each Add is
            // followed by assignments that address the new entry by a fixed index. Those indices
            // depend on the Add order after each Clear, so inserting or removing an entry means
            // renumbering every later index. Each parameter lists the criteria it applies to. For
            // example, WaterlineLow (-3 m) and WaterlineHigh (5 m) attach to the same four
            // criteria. ParameterValue starts equal to DefaultValue for every parameter.
            return "Rules = Reference(\"/Workspace/Rules\");\r\n{0} = new StabilityRule(Rules, \"{0}\");\r\n{0}.StabilityRuleCategory = StabilityRuleCategory.Damage;\r\n{0}.CriteriaSource = CriteriaSource.PredefinedCriteria;\r\n{0}.CriteriaList =  StabilityRuleUtilities.GetRuleSet(\"ABSMODUDamagedRule\");\r\n{0}.StabilityRuleReference = \"ABS Rules for Building and Classing Mobile Offshore Drilling Units 2015, Part 3, Chapter 3, Section 2\";\r\n{0}.StabilityCriteria.Clear();\r\n//\r\n{0}.StabilityCriteria.Add(new StabilityCriterion(\"ABSMODUDamagedRule\", \"ABS.MODU.CheckPositiveMetacentricHeight\"));\r\n{0}.StabilityCriteria[0].StabilityCriteriaList = \"ABSMODUDamagedRule\";\r\n{0}.StabilityCriteria[0].StabilityCriterionDefinition = \"ABS.MODU.CheckPositiveMetacentricHeight\";\r\n//\r\n{0}.StabilityCriteria.Add(new StabilityCriterion(\"ABSMODUDamagedRule\", \"IMO.MODU.CheckHeightOfFloodableOpeningAtFirstInterceptAngle\"));\r\n{0}.StabilityCriteria[1].StabilityCriteriaList = \"ABSMODUDamagedRule\";\r\n{0}.StabilityCriteria[1].StabilityCriterionDefinition = \"IMO.MODU.CheckHeightOfFloodableOpeningAtFirstInterceptAngle\";\r\n//\r\n{0}.StabilityCriteria.Add(new StabilityCriterion(\"ABSMODUDamagedRule\", \"ABS.MODU.CheckMaxRelativeRightingHeelingMoment\"));\r\n{0}.StabilityCriteria[2].StabilityCriteriaList = \"ABSMODUDamagedRule\";\r\n{0}.StabilityCriteria[2].StabilityCriterionDefinition = \"ABS.MODU.CheckMaxRelativeRightingHeelingMoment\";\r\n//\r\n{0}.StabilityCriteria.Add(new StabilityCriterion(\"ABSMODUDamagedRule\", \"IMO.MODU.CheckDistanceToUnprotectedOpening\"));\r\n{0}.StabilityCriteria[3].StabilityCriteriaList = \"ABSMODUDamagedRule\";\r\n{0}.StabilityCriteria[3].StabilityCriterionDefinition = \"IMO.MODU.CheckDistanceToUnprotectedOpening\";\r\n//\r\n{0}.StabilityCriteria.Add(new StabilityCriterion(\"ABSMODUDamagedRule\", \"IMO.MODU.CheckRangeOfPositiveStability\"));\r\n{0}.StabilityCriteria[4].StabilityCriteriaList = \"ABSMODUDamagedRule\";\r\n{0}.StabilityCriteria[4].StabilityCriterionDefinition = \"IMO.MODU.CheckRangeOfPositiveStability\";\r\n//\r\n{0}.StabilityCriteria.Add(new StabilityCriterion(\"ABSMODUDamagedRule\", \"IMO.MODU.CheckRangeOfStabilityWithWaterlineDamage\"));\r\n{0}.StabilityCriteria[5].StabilityCriteriaList = \"ABSMODUDamagedRule\";\r\n{0}.StabilityCriteria[5].StabilityCriterionDefinition = \"IMO.MODU.CheckRangeOfStabilityWithWaterlineDamage\";\r\n{0}.StabilityCriterionParameters.Clear();\r\n//\r\n{0}.StabilityCriterionParameters.Add(new StabilityCriterionParameter());\r\n//\r\n{0}.StabilityCriterionParameters[0].StabilityCriteria.Add(\"IMO.MODU.CheckHeightOfFloodableOpeningAtFirstInterceptAngle\");\r\n{0}.StabilityCriterionParameters[0].ParameterName = \"MinOpeningHeight\";\r\n{0}.StabilityCriterionParameters[0].ParameterValue = 0;\r\n{0}.StabilityCriterionParameters[0].DefaultValue = 0;\r\n{0}.StabilityCriterionParameters[0].Unit = \"m\";\r\n{0}.StabilityCriterionParameters[0].Description = \"The required lowest height of floodable opening.\";\r\n{0}.StabilityCriterionParameters[0].QuantityType = \"Length\";\r\n//\r\n{0}.StabilityCriterionParameters.Add(new StabilityCriterionParameter());\r\n//\r\n{0}.StabilityCriterionParameters[1].StabilityCriteria.Add(\"IMO.MODU.CheckHeightOfFloodableOpeningAtFirstInterceptAngle\");\r\n{0}.StabilityCriterionParameters[1].StabilityCriteria.Add(\"ABS.MODU.CheckMaxRelativeRightingHeelingMoment\");\r\n{0}.StabilityCriterionParameters[1].StabilityCriteria.Add(\"IMO.MODU.CheckDistanceToUnprotectedOpening\");\r\n{0}.StabilityCriterionParameters[1].StabilityCriteria.Add(\"IMO.MODU.CheckRangeOfStabilityWithWaterlineDamage\");\r\n{0}.StabilityCriterionParameters[1].ParameterName = \"WaterlineLow\";\r\n{0}.StabilityCriterionParameters[1].ParameterValue = -3;\r\n{0}.StabilityCriterionParameters[1].DefaultValue = -3;\r\n{0}.StabilityCriterionParameters[1].Unit = \"m\";\r\n{0}.StabilityCriterionParameters[1].Description = \"The lower height limit for determining waterline damage.\";\r\n{0}.StabilityCriterionParameters[1].QuantityType = \"Length\";\r\n//\r\n{0}.StabilityCriterionParameters.Add(new StabilityCriterionParameter());\r\n//\r\n{0}.StabilityCriterionParameters[2].StabilityCriteria.Add(\"IMO.MODU.CheckHeightOfFloodableOpeningAtFirstInterceptAngle\");\r\n{0}.StabilityCriterionParameters[2].StabilityCriteria.Add(\"ABS.MODU.CheckMaxRelativeRightingHeelingMoment\");\r\n{0}.StabilityCriterionParameters[2].StabilityCriteria.Add(\"IMO.MODU.CheckDistanceToUnprotectedOpening\");\r\n{0}.StabilityCriterionParameters[2].StabilityCriteria.Add(\"IMO.MODU.CheckRangeOfStabilityWithWaterlineDamage\");\r\n{0}.StabilityCriterionParameters[2].ParameterName = \"WaterlineHigh\";\r\n{0}.StabilityCriterionParameters[2].ParameterValue = 5;\r\n{0}.StabilityCriterionParameters[2].DefaultValue = 5;\r\n{0}.StabilityCriterionParameters[2].Unit = \"m\";\r\n{0}.StabilityCriterionParameters[2].Description = \"The upper height limit for determining waterline damage.\";\r\n{0}.StabilityCriterionParameters[2].QuantityType = \"Length\";\r\n//\r\n{0}.StabilityCriterionParameters.Add(new StabilityCriterionParameter());\r\n//\r\n{0}.StabilityCriterionParameters[3].StabilityCriteria.Add(\"ABS.MODU.CheckMaxRelativeRightingHeelingMoment\");\r\n{0}.StabilityCriterionParameters[3].ParameterName = \"MinRightingHeelingRatio\";\r\n{0}.StabilityCriterionParameters[3].ParameterValue = 2;\r\n{0}.StabilityCriterionParameters[3].DefaultValue = 2;\r\n{0}.StabilityCriterionParameters[3].Unit = \"\";\r\n{0}.StabilityCriterionParameters[3].Description = \"The required righting/heeling moment ratio.\";\r\n{0}.StabilityCriterionParameters[3].QuantityType = \"Ratio\";\r\n//\r\n{0}.StabilityCriterionParameters.Add(new StabilityCriterionParameter());\r\n//\r\n{0}.StabilityCriterionParameters[4].StabilityCriteria.Add(\"ABS.MODU.CheckMaxRelativeRightingHeelingMoment\");\r\n{0}.StabilityCriterionParameters[4].StabilityCriteria.Add(\"IMO.MODU.CheckDistanceToUnprotectedOpening\");\r\n{0}.StabilityCriterionParameters[4].StabilityCriteria.Add(\"IMO.MODU.CheckRangeOfPositiveStability\");\r\n{0}.StabilityCriterionParameters[4].StabilityCriteria.Add(\"IMO.MODU.CheckRangeOfStabilityWithWaterlineDamage\");\r\n{0}.StabilityCriterionParameters[4].ParameterName = \"MinNonWeathertightOpeningHeight\";\r\n{0}.StabilityCriterionParameters[4].ParameterValue = 4;\r\n{0}.StabilityCriterionParameters[4].DefaultValue = 4;\r\n{0}.StabilityCriterionParameters[4].Unit = \"m\";\r\n{0}.StabilityCriterionParameters[4].Description = \"Any openings positioned below this height above the waterline should be made weathertight\";\r\n{0}.StabilityCriterionParameters[4].QuantityType = \"Length\";\r\n//\r\n{0}.StabilityCriterionParameters.Add(new StabilityCriterionParameter());\r\n//\r\n{0}.StabilityCriterionParameters[5].StabilityCriteria.Add(\"IMO.MODU.CheckRangeOfPositiveStability\");\r\n{0}.StabilityCriterionParameters[5].ParameterName = \"MinRoS_IfSelfElevatingUnit\";\r\n{0}.StabilityCriterionParameters[5].ParameterValue = 10;\r\n{0}.StabilityCriterionParameters[5].DefaultValue = 10;\r\n{0}.StabilityCriterionParameters[5].Unit = \"deg\";\r\n{0}.StabilityCriterionParameters[5].Description = \"The required minimum positive stability range for self elevating units.\";\r\n{0}.StabilityCriterionParameters[5].QuantityType = \"Angle\";\r\n//\r\n{0}.StabilityCriterionParameters.Add(new StabilityCriterionParameter());\r\n//\r\n{0}.StabilityCriterionParameters[6].StabilityCriteria.Add(\"IMO.MODU.CheckRangeOfPositiveStability\");\r\n{0}.StabilityCriterionParameters[6].StabilityCriteria.Add(\"IMO.MODU.CheckRangeOfStabilityWithWaterlineDamage\");\r\n{0}.StabilityCriterionParameters[6].ParameterName = \"MinRoS_AnyUnit\";\r\n{0}.StabilityCriterionParameters[6].ParameterValue = 7;\r\n{0}.StabilityCriterionParameters[6].DefaultValue = 7;\r\n{0}.StabilityCriterionParameters[6].Unit = \"deg\";\r\n{0}.StabilityCriterionParameters[6].Description = \"The minimum positive stability range for any unit type.\";\r\n{0}.StabilityCriterionParameters[6].QuantityType = \"Angle\";\r\n//\r\n{0}.StabilityCriterionParameters.Add(new StabilityCriterionParameter());\r\n//\r\n{0}.StabilityCriterionParameters[7].StabilityCriteria.Add(\"IMO.MODU.CheckRangeOfPositiveStability\");\r\n{0}.StabilityCriterionParameters[7].ParameterName = \"InclinationFactor\";\r\n{0}.StabilityCriterionParameters[7].ParameterValue = 1.5;\r\n{0}.StabilityCriterionParameters[7].DefaultValue = 1.5;\r\n{0}.StabilityCriterionParameters[7].Unit = \"\";\r\n{0}.StabilityCriterionParameters[7].Description = \"The factor of the static inclination angle used to check self elevating units.\";\r\n{0}.StabilityCriterionParameters[7].QuantityType = \"Ratio\";";

        }
        /// <summary>
        /// Output has three parts: the rule-creation script named with ConceptType, a separator
        /// line, then the check. The check is created under /Workspace/Analyses, while the rule
        /// lives under /Workspace/Rules.
        /// </summary>
        public override string TranslateConstructor(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            var rv = new StringBuilder();
            rv.AppendLine(string.Format(GetCreateScriptFormat(), ConceptType));
            rv.AppendLine("//////");
            rv.AppendLine("Analyses = Reference(\"/Workspace/Analyses\");");
            rv.AppendLine($"{conceptName} = new StabilityRuleCheck(Analyses, \"{conceptName}\");");
            // A damage check leaves the intact rule empty and binds only the damage rule. The
            // deferred path ends in ConceptType, the name string.Format gave the StabilityRule
            // above; for example, ConceptType X yields /Workspace/Rules/X.
            rv.AppendLine($"{conceptName}.IntactStabilityRule = null;");
            rv.AppendLine($"{conceptName}.DamageStabilityRule = DeferredReference(\"/Workspace/Rules/{ConceptType}\");");
            return rv.ToString();
        }
        /// <summary>
        /// Emits one line per call, so repeated addStabilityAnalysis lines append analyses in call
        /// order. dataInfo is trimmed and used as the analysis name: " A1 " becomes
        /// DeferredReference("/Workspace/Analyses/A1"). Nothing here checks that the analysis
        /// exists, because the reference is deferred. A null dataInfo throws at Trim.
        /// </summary>
        public string TranslateMethod_addStabilityAnalysis(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            var rv = new StringBuilder();
            rv.AppendLine($"{conceptName}.StabilityAnalyses.Add(DeferredReference(\"/Workspace/Analyses/{dataInfo.Trim()}\"));");
            return rv.ToString();
        }
    }
}
