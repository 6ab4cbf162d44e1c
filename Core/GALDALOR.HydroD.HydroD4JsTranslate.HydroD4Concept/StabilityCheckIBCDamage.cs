/*
 * Translates an IBC damage stability check concept into script. The script creates a
 * Damage-category StabilityRule with six predefined criteria and eight tunable parameters, then a
 * StabilityRuleCheck whose damage rule is that StabilityRule, reached by a deferred path built
 * from ConceptType. Analyses are attached one per addStabilityAnalysis line, in call order,
 * through the translator registered in the constructor.
 */
using System;
using System.Text;

namespace GALDALOR.HydroD.HydroD4JsTranslate.HydroD4Concept
{
    public class StabilityCheckIBCDamage : H4ConceptBase
    {
        public StabilityCheckIBCDamage() : base()
        {
            LineTranslators.Add("addStabilityAnalysis", TranslateMethod_addStabilityAnalysis);
        }
        /// <summary>
        /// The returned text is a composite format whose only placeholder is {0}, the rule name.
        /// Literal braces would need doubling, or string.Format throws. The rule-set name passed to
        /// GetRuleSet is repeated as StabilityCriteriaList on all six criteria, so a change to it
        /// must be made in every place.
        /// </summary>
        public static string GetCreateScriptFormat()
        {
            // Criteria sit at indices 0 to 5 and parameters at 0 to 7. Every assignment addresses
            // an entry by a fixed index that relies on the Add order after Clear. Some parameters
            // share a criterion: both inclination limits, 25 deg with the deck submerged and 30
            // deg without, belong to the initial-inclination check. AngularRange (20 deg) serves
            // both the max-GZ and GZ-area checks. MinGZArea is 0.0175 in m*rad, with quantity type
            // LengthArea. ParameterValue starts equal to DefaultValue throughout.
            return "Rules = Reference(\"/Workspace/Rules\");\r\n{0} = new StabilityRule(Rules, \"{0}\");\r\n{0}.StabilityRuleCategory = StabilityRuleCategory.Damage;\r\n{0}.CriteriaSource = CriteriaSource.PredefinedCriteria;\r\n{0}.CriteriaList =  StabilityRuleUtilities.GetRuleSet(\"IBC-2007.Damaged-StabilityRule\");\r\n{0}.StabilityRuleReference = \"IBC Code 2007 Edition\";\r\n{0}.StabilityCriteria.Clear();\r\n//\r\n{0}.StabilityCriteria.Add(new StabilityCriterion(\"IBC-2007.Damaged-StabilityRule\", \"Common.CheckHeightOfFloodableOpeningAtEquilibriumAngle\"));\r\n{0}.StabilityCriteria[0].StabilityCriteriaList = \"IBC-2007.Damaged-StabilityRule\";\r\n{0}.StabilityCriteria[0].StabilityCriterionDefinition = \"Common.CheckHeightOfFloodableOpeningAtEquilibriumAngle\";\r\n//\r\n{0}.StabilityCriteria.Add(new StabilityCriterion(\"IBC-2007.Damaged-StabilityRule\", \"Common.CheckInitialInclination\"));\r\n{0}.StabilityCriteria[1].StabilityCriteriaList = \"IBC-2007.Damaged-StabilityRule\";\r\n{0}.StabilityCriteria[1].StabilityCriterionDefinition = \"Common.CheckInitialInclination\";\r\n//\r\n{0}.StabilityCriteria.Add(new StabilityCriterion(\"IBC-2007.Damaged-StabilityRule\", \"Common.CheckRangeOfPositiveStability\"));\r\n{0}.StabilityCriteria[2].StabilityCriteriaList = \"IBC-2007.Damaged-StabilityRule\";\r\n{0}.StabilityCriteria[2].StabilityCriterionDefinition = \"Common.CheckRangeOfPositiveStability\";\r\n//\r\n{0}.StabilityCriteria.Add(new StabilityCriterion(\"IBC-2007.Damaged-StabilityRule\", \"Common.CheckMaxGz\"));\r\n{0}.StabilityCriteria[3].StabilityCriteriaList = \"IBC-2007.Damaged-StabilityRule\";\r\n{0}.StabilityCriteria[3].StabilityCriterionDefinition = \"Common.CheckMaxGz\";\r\n//\r\n{0}.StabilityCriteria.Add(new StabilityCriterion(\"IBC-2007.Damaged-StabilityRule\", \"Common.CheckGzArea\"));\r\n{0}.StabilityCriteria[4].StabilityCriteriaList = \"IBC-2007.Damaged-StabilityRule\";\r\n{0}.StabilityCriteria[4].StabilityCriterionDefinition = \"Common.CheckGzArea\";\r\n//\r\n{0}.StabilityCriteria.Add(new StabilityCriterion(\"IBC-2007.Damaged-StabilityRule\", \"Common.CheckIntactNonWeathertightFloodingAngle\"));\r\n{0}.StabilityCriteria[5].StabilityCriteriaList = \"IBC-2007.Damaged-StabilityRule\";\r\n{0}.StabilityCriteria[5].StabilityCriterionDefinition = \"Common.CheckIntactNonWeathertightFloodingAngle\";\r\n{0}.StabilityCriterionParameters.Clear();\r\n//\r\n{0}.StabilityCriterionParameters.Add(new StabilityCriterionParameter());\r\n//\r\n{0}.StabilityCriterionParameters[0].StabilityCriteria.Add(\"Common.CheckHeightOfFloodableOpeningAtEquilibriumAngle\");\r\n{0}.StabilityCriterionParameters[0].ParameterName = \"MinOpeningHeight\";\r\n{0}.StabilityCriterionParameters[0].ParameterValue = 0;\r\n{0}.StabilityCriterionParameters[0].DefaultValue = 0;\r\n{0}.StabilityCriterionParameters[0].Unit = \"m\";\r\n{0}.StabilityCriterionParameters[0].Description = \"The required lowest height of floodable opening.\";\r\n{0}.StabilityCriterionParameters[0].QuantityType = \"Length\";\r\n//\r\n{0}.StabilityCriterionParameters.Add(new StabilityCriterionParameter());\r\n//\r\n{0}.StabilityCriterionParameters[1].StabilityCriteria.Add(\"Common.CheckInitialInclination\");\r\n{0}.StabilityCriterionParameters[1].ParameterName = \"MaxInclination_IfSubmergedDeck\";\r\n{0}.StabilityCriterionParameters[1].ParameterValue = 25;\r\n{0}.StabilityCriterionParameters[1].DefaultValue = 25;\r\n{0}.StabilityCriterionParameters[1].Unit = \"deg\";\r\n{0}.StabilityCriterionParameters[1].Description = \"The maximum inclination angle with deck submerged.\";\r\n{0}.StabilityCriterionParameters[1].QuantityType = \"Angle\";\r\n//\r\n{0}.StabilityCriterionParameters.Add(new StabilityCriterionParameter());\r\n//\r\n{0}.StabilityCriterionParameters[2].StabilityCriteria.Add(\"Common.CheckInitialInclination\");\r\n{0}.StabilityCriterionParameters[2].ParameterName = \"MaxInclination_IfNoDeckSubmersion\";\r\n{0}.StabilityCriterionParameters[2].ParameterValue = 30;\r\n{0}.StabilityCriterionParameters[2].DefaultValue = 30;\r\n{0}.StabilityCriterionParameters[2].Unit = \"deg\";\r\n{0}.StabilityCriterionParameters[2].Description = \"The maximum inclination angle without deck submerged.\";\r\n{0}.StabilityCriterionParameters[2].QuantityType = \"Angle\";\r\n//\r\n{0}.StabilityCriterionParameters.Add(new StabilityCriterionParameter());\r\n//\r\n{0}.StabilityCriterionParameters[3].StabilityCriteria.Add(\"Common.CheckRangeOfPositiveStability\");\r\n{0}.StabilityCriterionParameters[3].ParameterName = \"MinRangeOfStability\";\r\n{0}.StabilityCriterionParameters[3].ParameterValue = 20;\r\n{0}.StabilityCriterionParameters[3].DefaultValue = 20;\r\n{0}.StabilityCriterionParameters[3].Unit = \"deg\";\r\n{0}.StabilityCriterionParameters[3].Description = \"The required minimum range of positive stability.\";\r\n{0}.StabilityCriterionParameters[3].QuantityType = \"Angle\";\r\n//\r\n{0}.StabilityCriterionParameters.Add(new StabilityCriterionParameter());\r\n//\r\n{0}.StabilityCriterionParameters[4].StabilityCriteria.Add(\"Common.CheckMaxGz\");\r\n{0}.StabilityCriterionParameters[4].StabilityCriteria.Add(\"Common.CheckGzArea\");\r\n{0}.StabilityCriterionParameters[4].ParameterName = \"AngularRange\";\r\n{0}.StabilityCriterionParameters[4].ParameterValue = 20;\r\n{0}.StabilityCriterionParameters[4].DefaultValue = 20;\r\n{0}.StabilityCriterionParameters[4].Unit = \"deg\";\r\n{0}.StabilityCriterionParameters[4].Description = \"The angular range beyond equilibrium to check GZ.\";\r\n{0}.StabilityCriterionParameters[4].QuantityType = \"Angle\";\r\n//\r\n{0}.StabilityCriterionParameters.Add(new StabilityCriterionParameter());\r\n//\r\n{0}.StabilityCriterionParameters[5].StabilityCriteria.Add(\"Common.CheckMaxGz\");\r\n{0}.StabilityCriterionParameters[5].ParameterName = \"MaxGZ\";\r\n{0}.StabilityCriterionParameters[5].ParameterValue = 0.1;\r\n{0}.StabilityCriterionParameters[5].DefaultValue = 0.1;\r\n{0}.StabilityCriterionParameters[5].Unit = \"m\";\r\n{0}.StabilityCriterionParameters[5].Description = \"The required maximum GZ within the angular range.\";\r\n{0}.StabilityCriterionParameters[5].QuantityType = \"Length\";\r\n//\r\n{0}.StabilityCriterionParameters.Add(new StabilityCriterionParameter());\r\n//\r\n{0}.StabilityCriterionParameters[6].StabilityCriteria.Add(\"Common.CheckGzArea\");\r\n{0}.StabilityCriterionParameters[6].ParameterName = \"MinGZArea\";\r\n{0}.StabilityCriterionParameters[6].ParameterValue = 0.0175;\r\n{0}.StabilityCriterionParameters[6].DefaultValue = 0.0175;\r\n{0}.StabilityCriterionParameters[6].Unit = \"m*rad\";\r\n{0}.StabilityCriterionParameters[6].Description = \"The required minimum area.\";\r\n{0}.StabilityCriterionParameters[6].QuantityType = \"LengthArea\";\r\n//\r\n{0}.StabilityCriterionParameters.Add(new StabilityCriterionParameter());\r\n//\r\n{0}.StabilityCriterionParameters[7].StabilityCriteria.Add(\"Common.CheckIntactNonWeathertightFloodingAngle\");\r\n{0}.StabilityCriterionParameters[7].ParameterName = \"NoFloodingRange\";\r\n{0}.StabilityCriterionParameters[7].ParameterValue = 20;\r\n{0}.StabilityCriterionParameters[7].DefaultValue = 20;\r\n{0}.StabilityCriterionParameters[7].Unit = \"deg\";\r\n{0}.StabilityCriterionParameters[7].Description = \"The angular range within which no flooding of intact non weathertight openings should occur.\";\r\n{0}.StabilityCriterionParameters[7].QuantityType = \"Angle\";";
        }
        /// <summary>
        /// Output is the rule script named by ConceptType, a separator line, then the check created
        /// under /Workspace/Analyses with conceptName as its name.
        /// </summary>
        public override string TranslateConstructor(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            var rv = new StringBuilder();
            rv.AppendLine(string.Format(GetCreateScriptFormat(), ConceptType));
            rv.AppendLine("//////");
            rv.AppendLine("Analyses = Reference(\"/Workspace/Analyses\");");
            rv.AppendLine($"{conceptName} = new StabilityRuleCheck(Analyses, \"{conceptName}\");");
            // As a damage check, it sets the intact rule to null. The damage rule path ends in
            // ConceptType, which matches the name string.Format gave the StabilityRule above.
            rv.AppendLine($"{conceptName}.IntactStabilityRule = null;");
            rv.AppendLine($"{conceptName}.DamageStabilityRule = DeferredReference(\"/Workspace/Rules/{ConceptType}\");");
            return rv.ToString();
        }
        /// <summary>
        /// Trims dataInfo and uses it as the analysis name in a deferred reference, so " A1 "
        /// becomes /Workspace/Analyses/A1. Nothing here checks that the analysis exists. A null
        /// dataInfo throws at Trim.
        /// </summary>
        public string TranslateMethod_addStabilityAnalysis(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            var rv = new StringBuilder();
            rv.AppendLine($"{conceptName}.StabilityAnalyses.Add(DeferredReference(\"/Workspace/Analyses/{dataInfo.Trim()}\"));");
            return rv.ToString();
        }
    }
}
