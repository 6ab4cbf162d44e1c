/*
 * Turns a damage-stability check concept into script text. That text builds a StabilityRule under
 * /Workspace/Rules, named after ConceptType and loaded with eight predefined NMA-MODU damaged
 * criteria and seven parameters. It also builds a StabilityRuleCheck under /Workspace/Analyses,
 * named after the concept, whose DamageStabilityRule refers back to that rule by path. Each
 * addStabilityAnalysis line adds one analysis reference to the check. Those lines use the check
 * variable that TranslateConstructor declares, so the constructor's output has to come first in
 * the emitted script.
 */
using System;
using System.Linq;
using System.Text;

namespace GALDALOR.HydroD.HydroD4JsTranslate.HydroD4Concept
{
    public class StabilityCheckNMDDamage : H4ConceptBase
    {
        /// <summary>
        /// Registers the only line handler this concept adds, under the script member name
        /// addStabilityAnalysis.
        /// </summary>
        public StabilityCheckNMDDamage()
        {
            LineTranslators.Add("addStabilityAnalysis", TranslateMethod_addStabilityAnalysis);
        }

        /// <summary>
        /// Returns a format string whose only placeholder is {0}, which is both the rule's variable
        /// name and its object name. string.Format replaces every {0}, so any literal brace added
        /// to this template must be doubled, or formatting throws FormatException. Each
        /// StabilityCriteria[i] and StabilityCriterionParameters[i] line indexes the item added
        /// just before it. Inserting or removing an item therefore means renumbering every later
        /// index.
        /// </summary>
        public static string GetCreateScriptFormat()
        {
            // Quotes in the emitted script are written doubled because this is a verbatim string.
            // The Clear calls run before the Add calls, so each list ends up holding only the
            // items listed here. Parameters link to criteria by definition name, so those strings
            // must match the criteria added above. MinGZBeforeFlooding and MinDeckTankMargin each
            // attach to the same four NMA criteria.
            return @"Rules = Reference(""/Workspace/Rules"");
{0} = new StabilityRule(Rules, ""{0}"");
{0}.StabilityRuleCategory = StabilityRuleCategory.Damage;
{0}.CriteriaSource = CriteriaSource.PredefinedCriteria;
{0}.CriteriaList =  StabilityRuleUtilities.GetRuleSet(""NMA-MODU.Damaged-StabilityRule"");
{0}.StabilityRuleReference = ""Norwegian Maritime Authority - Regulations for Mobile Offshore Units (2003 Edition) - General Regulations V1-3-878/91-p20"";
{0}.StabilityCriteria.Clear();
//
{0}.StabilityCriteria.Add(new StabilityCriterion(""NMA-MODU.Damaged-StabilityRule"", ""Common.CheckHeightOfFloodableOpeningAtFirstInterceptAngle""));
{0}.StabilityCriteria[0].StabilityCriteriaList = ""NMA-MODU.Damaged-StabilityRule"";
{0}.StabilityCriteria[0].StabilityCriterionDefinition = ""Common.CheckHeightOfFloodableOpeningAtFirstInterceptAngle"";
//
{0}.StabilityCriteria.Add(new StabilityCriterion(""NMA-MODU.Damaged-StabilityRule"", ""Common.CheckEquilibriumInclinationAngleWithWind""));
{0}.StabilityCriteria[1].StabilityCriteriaList = ""NMA-MODU.Damaged-StabilityRule"";
{0}.StabilityCriteria[1].StabilityCriterionDefinition = ""Common.CheckEquilibriumInclinationAngleWithWind"";
//
{0}.StabilityCriteria.Add(new StabilityCriterion(""NMA-MODU.Damaged-StabilityRule"", ""NMA.CheckRightingHeelingMomentAreaToSecondIntercept""));
{0}.StabilityCriteria[2].StabilityCriteriaList = ""NMA-MODU.Damaged-StabilityRule"";
{0}.StabilityCriteria[2].StabilityCriterionDefinition = ""NMA.CheckRightingHeelingMomentAreaToSecondIntercept"";
//
{0}.StabilityCriteria.Add(new StabilityCriterion(""NMA-MODU.Damaged-StabilityRule"", ""Common.CheckAngleDifferenceBetweenFirstAndSecondIntercepts""));
{0}.StabilityCriteria[3].StabilityCriteriaList = ""NMA-MODU.Damaged-StabilityRule"";
{0}.StabilityCriteria[3].StabilityCriterionDefinition = ""Common.CheckAngleDifferenceBetweenFirstAndSecondIntercepts"";
//
{0}.StabilityCriteria.Add(new StabilityCriterion(""NMA-MODU.Damaged-StabilityRule"", ""NMA.CheckSecondInterceptGreaterThanThetaWA""));
{0}.StabilityCriteria[4].StabilityCriteriaList = ""NMA-MODU.Damaged-StabilityRule"";
{0}.StabilityCriteria[4].StabilityCriterionDefinition = ""NMA.CheckSecondInterceptGreaterThanThetaWA"";
//
{0}.StabilityCriteria.Add(new StabilityCriterion(""NMA-MODU.Damaged-StabilityRule"", ""NMA.CheckDownfloodingAngleGreaterThanThetaWA""));
{0}.StabilityCriteria[5].StabilityCriteriaList = ""NMA-MODU.Damaged-StabilityRule"";
{0}.StabilityCriteria[5].StabilityCriterionDefinition = ""NMA.CheckDownfloodingAngleGreaterThanThetaWA"";
//
{0}.StabilityCriteria.Add(new StabilityCriterion(""NMA-MODU.Damaged-StabilityRule"", ""NMA.CheckNonWeathertightFloodingAngle""));
{0}.StabilityCriteria[6].StabilityCriteriaList = ""NMA-MODU.Damaged-StabilityRule"";
{0}.StabilityCriteria[6].StabilityCriterionDefinition = ""NMA.CheckNonWeathertightFloodingAngle"";
//
{0}.StabilityCriteria.Add(new StabilityCriterion(""NMA-MODU.Damaged-StabilityRule"", ""NMA.CheckRightingOverHeelingMomentAfterFlooding""));
{0}.StabilityCriteria[7].StabilityCriteriaList = ""NMA-MODU.Damaged-StabilityRule"";
{0}.StabilityCriteria[7].StabilityCriterionDefinition = ""NMA.CheckRightingOverHeelingMomentAfterFlooding"";
{0}.StabilityCriterionParameters.Clear();
//
{0}.StabilityCriterionParameters.Add(new StabilityCriterionParameter());
//
{0}.StabilityCriterionParameters[0].StabilityCriteria.Add(""Common.CheckHeightOfFloodableOpeningAtFirstInterceptAngle"");
{0}.StabilityCriterionParameters[0].ParameterName = ""MinOpeningHeight"";
{0}.StabilityCriterionParameters[0].ParameterValue = 0;
{0}.StabilityCriterionParameters[0].DefaultValue = 0;
{0}.StabilityCriterionParameters[0].Unit = ""m"";
{0}.StabilityCriterionParameters[0].Description = ""The required lowest height of floodable opening."";
{0}.StabilityCriterionParameters[0].QuantityType = ""Length"";
//
{0}.StabilityCriterionParameters.Add(new StabilityCriterionParameter());
//
{0}.StabilityCriterionParameters[1].StabilityCriteria.Add(""Common.CheckEquilibriumInclinationAngleWithWind"");
{0}.StabilityCriterionParameters[1].ParameterName = ""MaxInclination"";
{0}.StabilityCriterionParameters[1].ParameterValue = 17;
{0}.StabilityCriterionParameters[1].DefaultValue = 17;
{0}.StabilityCriterionParameters[1].Unit = ""deg"";
{0}.StabilityCriterionParameters[1].Description = ""Maximum equilibrium inclination angle with wind."";
{0}.StabilityCriterionParameters[1].QuantityType = ""Angle"";
//
{0}.StabilityCriterionParameters.Add(new StabilityCriterionParameter());
//
{0}.StabilityCriterionParameters[2].StabilityCriteria.Add(""Common.CheckAngleDifferenceBetweenFirstAndSecondIntercepts"");
{0}.StabilityCriterionParameters[2].ParameterName = ""MinInterceptRange"";
{0}.StabilityCriterionParameters[2].ParameterValue = 10;
{0}.StabilityCriterionParameters[2].DefaultValue = 10;
{0}.StabilityCriterionParameters[2].Unit = ""deg"";
{0}.StabilityCriterionParameters[2].Description = ""Minimum angular range from first to second righting/heeling moment intercept."";
{0}.StabilityCriterionParameters[2].QuantityType = ""Angle"";
//
{0}.StabilityCriterionParameters.Add(new StabilityCriterionParameter());
//
{0}.StabilityCriterionParameters[3].StabilityCriteria.Add(""NMA.CheckSecondInterceptGreaterThanThetaWA"");
{0}.StabilityCriterionParameters[3].StabilityCriteria.Add(""NMA.CheckDownfloodingAngleGreaterThanThetaWA"");
{0}.StabilityCriterionParameters[3].StabilityCriteria.Add(""NMA.CheckNonWeathertightFloodingAngle"");
{0}.StabilityCriterionParameters[3].StabilityCriteria.Add(""NMA.CheckRightingOverHeelingMomentAfterFlooding"");
{0}.StabilityCriterionParameters[3].ParameterName = ""MinGZBeforeFlooding"";
{0}.StabilityCriterionParameters[3].ParameterValue = 2.5;
{0}.StabilityCriterionParameters[3].DefaultValue = 2.5;
{0}.StabilityCriterionParameters[3].Unit = ""m"";
{0}.StabilityCriterionParameters[3].Description = ""GZ should reach this value before flooding."";
{0}.StabilityCriterionParameters[3].QuantityType = ""Length"";
//
{0}.StabilityCriterionParameters.Add(new StabilityCriterionParameter());
//
{0}.StabilityCriterionParameters[4].StabilityCriteria.Add(""NMA.CheckSecondInterceptGreaterThanThetaWA"");
{0}.StabilityCriterionParameters[4].StabilityCriteria.Add(""NMA.CheckDownfloodingAngleGreaterThanThetaWA"");
{0}.StabilityCriterionParameters[4].StabilityCriteria.Add(""NMA.CheckNonWeathertightFloodingAngle"");
{0}.StabilityCriterionParameters[4].StabilityCriteria.Add(""NMA.CheckRightingOverHeelingMomentAfterFlooding"");
{0}.StabilityCriterionParameters[4].ParameterName = ""MinDeckTankMargin"";
{0}.StabilityCriterionParameters[4].ParameterValue = 1;
{0}.StabilityCriterionParameters[4].DefaultValue = 1;
{0}.StabilityCriterionParameters[4].Unit = ""m"";
{0}.StabilityCriterionParameters[4].Description = ""Minimum GZ contribution from deck tanks"";
{0}.StabilityCriterionParameters[4].QuantityType = ""Length"";
//
{0}.StabilityCriterionParameters.Add(new StabilityCriterionParameter());
//
{0}.StabilityCriterionParameters[5].StabilityCriteria.Add(""NMA.CheckNonWeathertightFloodingAngle"");
{0}.StabilityCriterionParameters[5].StabilityCriteria.Add(""NMA.CheckRightingOverHeelingMomentAfterFlooding"");
{0}.StabilityCriterionParameters[5].ParameterName = ""WeathertightRange"";
{0}.StabilityCriterionParameters[5].ParameterValue = 10;
{0}.StabilityCriterionParameters[5].DefaultValue = 10;
{0}.StabilityCriterionParameters[5].Unit = ""deg"";
{0}.StabilityCriterionParameters[5].Description = ""The angular range beyond first heeling/righting moment intercept within which no flooding of unprotected openings should occur."";
{0}.StabilityCriterionParameters[5].QuantityType = ""Angle"";
//
{0}.StabilityCriterionParameters.Add(new StabilityCriterionParameter());
//
{0}.StabilityCriterionParameters[6].StabilityCriteria.Add(""NMA.CheckRightingOverHeelingMomentAfterFlooding"");
{0}.StabilityCriterionParameters[6].ParameterName = ""MinRightingHeelingRatioAfterFlooding"";
{0}.StabilityCriterionParameters[6].ParameterValue = 2;
{0}.StabilityCriterionParameters[6].DefaultValue = 2;
{0}.StabilityCriterionParameters[6].Unit = """";
{0}.StabilityCriterionParameters[6].Description = ""The required righting/heeling moment ratio after flooding."";
{0}.StabilityCriterionParameters[6].QuantityType = ""Ratio"";";
        }

        /// <summary>
        /// Emits the rule block named after ConceptType, a separator, and then the check object
        /// named after conceptName; dataInfo and both paths are unused. The rule is named by
        /// ConceptType, not conceptName, so every check of this type refers to the same
        /// /Workspace/Rules path.
        /// </summary>
        public override string TranslateConstructor(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            StringBuilder sb = new StringBuilder();

            // With ConceptType equal to R, the output starts with Rules =
            // Reference("/Workspace/Rules"); followed by R = new StabilityRule(Rules, "R");.
            sb.AppendLine(string.Format(GetCreateScriptFormat(), ConceptType));
            // Separates the rule block from the check block in the emitted text.
            sb.AppendLine("//////");
            sb.AppendLine("Analyses = Reference(\"/Workspace/Analyses\");");
            sb.AppendLine($"{conceptName} = new StabilityRuleCheck(Analyses, \"{conceptName}\");");
            // Only the damage slot is attached; the intact slot is written out as null.
            sb.AppendLine($"{conceptName}.IntactStabilityRule = null;");
            // This path must match the /Workspace/Rules parent and the {0} name used in the
            // template, or the reference names a rule that was never created.
            sb.AppendLine($"{conceptName}.DamageStabilityRule = DeferredReference(\"/Workspace/Rules/{ConceptType}\");");

            return sb.ToString();
        }

        public string TranslateMethod_addStabilityAnalysis(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            StringBuilder sb = new StringBuilder();
            // dataInfo is trimmed and used as the analysis name. For example, conceptName C with
            // dataInfo " Ana1 " emits
            // C.StabilityAnalyses.Add(DeferredReference("/Workspace/Analyses/Ana1"));. A null
            // dataInfo throws NullReferenceException at Trim, and each call emits its own Add,
            // even for a repeated name.
            sb.AppendLine($"{conceptName}.StabilityAnalyses.Add(DeferredReference(\"/Workspace/Analyses/{dataInfo.Trim()}\"));");
            return sb.ToString();
        }
    }
}
