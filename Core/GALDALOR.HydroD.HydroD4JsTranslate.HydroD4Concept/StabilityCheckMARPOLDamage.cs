/*
 * Translates a concept into script text that builds a damage-stability rule and a rule check that
 * points at it. The constructor registers one extra line translator, under the key
 * "addStabilityAnalysis", in the LineTranslators collection inherited from H4ConceptBase.
 * TranslateConstructor fills the rule template with ConceptType. It then appends lines that create
 * a StabilityRuleCheck named after the concept and link it to that rule by workspace path.
 * TranslateMethod_addStabilityAnalysis emits one line per call, and that line uses the same
 * conceptName variable that the TranslateConstructor output assigns.
 */
using System.Text;

namespace GALDALOR.HydroD.HydroD4JsTranslate.HydroD4Concept;

public class StabilityCheckMARPOLDamage : H4ConceptBase
{
    /// <summary>
    /// Registration happens per instance, so each new instance maps "addStabilityAnalysis" to the
    /// method below; that method takes the same four strings as the TranslateConstructor override.
    /// </summary>
    public StabilityCheckMARPOLDamage()
    {
        // Add additional Line translators
        LineTranslators.Add("addStabilityAnalysis", TranslateMethod_addStabilityAnalysis);
    }

    // The GetCreateScriptFormat responsible for formatting the static script created when objects
    // are created. This script is Auto gen based on a template C# code.
    public static string GetCreateScriptFormat()
    {
        // Because this is a verbatim string, each doubled quote becomes a single quote, and {0} is
        // the only format item. string.Format therefore replaces every {0} with the rule name. Any
        // literal brace added here must be written as {{ or }}, or Format throws FormatException.
        // Criteria are added and then addressed by index 0 to 5, and the eight parameters by index
        // 0 to 7, so inserting an entry means renumbering every later index. Parameter 4,
        // AngularRange, is listed under both CheckMaxGz and CheckGzArea, so one value serves both
        // criteria.
        return
            @"Rules = Reference(""/Workspace/Rules"");
{0} = new StabilityRule(Rules, ""{0}"");
{0}.StabilityRuleCategory = StabilityRuleCategory.Damage;
{0}.CriteriaSource = CriteriaSource.PredefinedCriteria;
{0}.CriteriaList =  StabilityRuleUtilities.GetRuleSet(""MARPOL-2006.Damaged-StabilityRule"");
{0}.StabilityRuleReference = ""MARPOL Consolidated Edition 2006"";
{0}.StabilityCriteria.Clear();
//
{0}.StabilityCriteria.Add(new StabilityCriterion(""MARPOL-2006.Damaged-StabilityRule"", ""Common.CheckHeightOfFloodableOpeningAtEquilibriumAngle""));
{0}.StabilityCriteria[0].StabilityCriteriaList = ""MARPOL-2006.Damaged-StabilityRule"";
{0}.StabilityCriteria[0].StabilityCriterionDefinition = ""Common.CheckHeightOfFloodableOpeningAtEquilibriumAngle"";
//
{0}.StabilityCriteria.Add(new StabilityCriterion(""MARPOL-2006.Damaged-StabilityRule"", ""Common.CheckInitialInclination""));
{0}.StabilityCriteria[1].StabilityCriteriaList = ""MARPOL-2006.Damaged-StabilityRule"";
{0}.StabilityCriteria[1].StabilityCriterionDefinition = ""Common.CheckInitialInclination"";
//
{0}.StabilityCriteria.Add(new StabilityCriterion(""MARPOL-2006.Damaged-StabilityRule"", ""Common.CheckRangeOfPositiveStability""));
{0}.StabilityCriteria[2].StabilityCriteriaList = ""MARPOL-2006.Damaged-StabilityRule"";
{0}.StabilityCriteria[2].StabilityCriterionDefinition = ""Common.CheckRangeOfPositiveStability"";
//
{0}.StabilityCriteria.Add(new StabilityCriterion(""MARPOL-2006.Damaged-StabilityRule"", ""Common.CheckMaxGz""));
{0}.StabilityCriteria[3].StabilityCriteriaList = ""MARPOL-2006.Damaged-StabilityRule"";
{0}.StabilityCriteria[3].StabilityCriterionDefinition = ""Common.CheckMaxGz"";
//
{0}.StabilityCriteria.Add(new StabilityCriterion(""MARPOL-2006.Damaged-StabilityRule"", ""Common.CheckGzArea""));
{0}.StabilityCriteria[4].StabilityCriteriaList = ""MARPOL-2006.Damaged-StabilityRule"";
{0}.StabilityCriteria[4].StabilityCriterionDefinition = ""Common.CheckGzArea"";
//
{0}.StabilityCriteria.Add(new StabilityCriterion(""MARPOL-2006.Damaged-StabilityRule"", ""Common.CheckIntactNonWeathertightFloodingAngle""));
{0}.StabilityCriteria[5].StabilityCriteriaList = ""MARPOL-2006.Damaged-StabilityRule"";
{0}.StabilityCriteria[5].StabilityCriterionDefinition = ""Common.CheckIntactNonWeathertightFloodingAngle"";
{0}.StabilityCriterionParameters.Clear();
//
{0}.StabilityCriterionParameters.Add(new StabilityCriterionParameter());
//
{0}.StabilityCriterionParameters[0].StabilityCriteria.Add(""Common.CheckHeightOfFloodableOpeningAtEquilibriumAngle"");
{0}.StabilityCriterionParameters[0].ParameterName = ""MinOpeningHeight"";
{0}.StabilityCriterionParameters[0].ParameterValue = 0;
{0}.StabilityCriterionParameters[0].DefaultValue = 0;
{0}.StabilityCriterionParameters[0].Unit = ""m"";
{0}.StabilityCriterionParameters[0].Description = ""The required lowest height of floodable opening."";
{0}.StabilityCriterionParameters[0].QuantityType = ""Length"";
//
{0}.StabilityCriterionParameters.Add(new StabilityCriterionParameter());
//
{0}.StabilityCriterionParameters[1].StabilityCriteria.Add(""Common.CheckInitialInclination"");
{0}.StabilityCriterionParameters[1].ParameterName = ""MaxInclination_IfSubmergedDeck"";
{0}.StabilityCriterionParameters[1].ParameterValue = 25;
{0}.StabilityCriterionParameters[1].DefaultValue = 25;
{0}.StabilityCriterionParameters[1].Unit = ""deg"";
{0}.StabilityCriterionParameters[1].Description = ""The maximum inclination angle with deck submerged."";
{0}.StabilityCriterionParameters[1].QuantityType = ""Angle"";
//
{0}.StabilityCriterionParameters.Add(new StabilityCriterionParameter());
//
{0}.StabilityCriterionParameters[2].StabilityCriteria.Add(""Common.CheckInitialInclination"");
{0}.StabilityCriterionParameters[2].ParameterName = ""MaxInclination_IfNoDeckSubmersion"";
{0}.StabilityCriterionParameters[2].ParameterValue = 30;
{0}.StabilityCriterionParameters[2].DefaultValue = 30;
{0}.StabilityCriterionParameters[2].Unit = ""deg"";
{0}.StabilityCriterionParameters[2].Description = ""The maximum inclination angle without deck submerged."";
{0}.StabilityCriterionParameters[2].QuantityType = ""Angle"";
//
{0}.StabilityCriterionParameters.Add(new StabilityCriterionParameter());
//
{0}.StabilityCriterionParameters[3].StabilityCriteria.Add(""Common.CheckRangeOfPositiveStability"");
{0}.StabilityCriterionParameters[3].ParameterName = ""MinRangeOfStability"";
{0}.StabilityCriterionParameters[3].ParameterValue = 20;
{0}.StabilityCriterionParameters[3].DefaultValue = 20;
{0}.StabilityCriterionParameters[3].Unit = ""deg"";
{0}.StabilityCriterionParameters[3].Description = ""The required minimum range of positive stability."";
{0}.StabilityCriterionParameters[3].QuantityType = ""Angle"";
//
{0}.StabilityCriterionParameters.Add(new StabilityCriterionParameter());
//
{0}.StabilityCriterionParameters[4].StabilityCriteria.Add(""Common.CheckMaxGz"");
{0}.StabilityCriterionParameters[4].StabilityCriteria.Add(""Common.CheckGzArea"");
{0}.StabilityCriterionParameters[4].ParameterName = ""AngularRange"";
{0}.StabilityCriterionParameters[4].ParameterValue = 20;
{0}.StabilityCriterionParameters[4].DefaultValue = 20;
{0}.StabilityCriterionParameters[4].Unit = ""deg"";
{0}.StabilityCriterionParameters[4].Description = ""The angular range beyond equilibrium to check GZ."";
{0}.StabilityCriterionParameters[4].QuantityType = ""Angle"";
//
{0}.StabilityCriterionParameters.Add(new StabilityCriterionParameter());
//
{0}.StabilityCriterionParameters[5].StabilityCriteria.Add(""Common.CheckMaxGz"");
{0}.StabilityCriterionParameters[5].ParameterName = ""MaxGZ"";
{0}.StabilityCriterionParameters[5].ParameterValue = 0.1;
{0}.StabilityCriterionParameters[5].DefaultValue = 0.1;
{0}.StabilityCriterionParameters[5].Unit = ""m"";
{0}.StabilityCriterionParameters[5].Description = ""The required maximum GZ within the angular range."";
{0}.StabilityCriterionParameters[5].QuantityType = ""Length"";
//
{0}.StabilityCriterionParameters.Add(new StabilityCriterionParameter());
//
{0}.StabilityCriterionParameters[6].StabilityCriteria.Add(""Common.CheckGzArea"");
{0}.StabilityCriterionParameters[6].ParameterName = ""MinGZArea"";
{0}.StabilityCriterionParameters[6].ParameterValue = 0.0175;
{0}.StabilityCriterionParameters[6].DefaultValue = 0.0175;
{0}.StabilityCriterionParameters[6].Unit = ""m*rad"";
{0}.StabilityCriterionParameters[6].Description = ""The required minimum area."";
{0}.StabilityCriterionParameters[6].QuantityType = ""LengthArea"";
//
{0}.StabilityCriterionParameters.Add(new StabilityCriterionParameter());
//
{0}.StabilityCriterionParameters[7].StabilityCriteria.Add(""Common.CheckIntactNonWeathertightFloodingAngle"");
{0}.StabilityCriterionParameters[7].ParameterName = ""NoFloodingRange"";
{0}.StabilityCriterionParameters[7].ParameterValue = 20;
{0}.StabilityCriterionParameters[7].DefaultValue = 20;
{0}.StabilityCriterionParameters[7].Unit = ""deg"";
{0}.StabilityCriterionParameters[7].Description = ""The angular range within which no flooding of intact non weathertight openings should occur."";
{0}.StabilityCriterionParameters[7].QuantityType = ""Angle"";"
            ;
    }

    /// <summary>
    /// Only conceptName and the inherited ConceptType shape the output. For example, with
    /// ConceptType "R" and conceptName "C", the script creates rule R under /Workspace/Rules and
    /// check C under /Workspace/Analyses, and sets C.DamageStabilityRule to the path
    /// /Workspace/Rules/R.
    /// </summary>
    public override string TranslateConstructor(string conceptName, string dataInfo, string cleanJsFilePath,
        string workspaceFolderPath)
    {
        StringBuilder addStatementBuilder = new StringBuilder();
        // The rule is named after ConceptType, not conceptName, so each call emits the whole rule
        // script again under the same name, whatever the concept is called.
        addStatementBuilder.AppendLine(string.Format(GetCreateScriptFormat(), ConceptType));
        // This marker line only separates the rule part of the script from the check part; it sets
        // nothing.
        addStatementBuilder.AppendLine("//////");
        addStatementBuilder.AppendLine("Analyses = Reference(\"/Workspace/Analyses\");");
        // Analyses is bound on the previous line, so the check is created as a child of
        // /Workspace/Analyses under the concept's own name.
        addStatementBuilder.AppendLine($"{conceptName} = new StabilityRuleCheck(Analyses, \"{conceptName}\");");
        addStatementBuilder.AppendLine($"{conceptName}.IntactStabilityRule = null;");
        // DeferredReference is given a path string rather than the rule variable. The path reuses
        // the same ConceptType that named the rule above, so changing how the rule is named means
        // changing this path as well.
        addStatementBuilder.AppendLine($"{conceptName}.DamageStabilityRule = DeferredReference(\"/Workspace/Rules/{ConceptType}\");");
        return addStatementBuilder.ToString();
    }

    /// <summary>
    /// dataInfo carries the analysis name. Trim strips surrounding whitespace, so " A1 " yields the
    /// path /Workspace/Analyses/A1, while a null dataInfo throws NullReferenceException at Trim.
    /// </summary>
    public string TranslateMethod_addStabilityAnalysis(string conceptName, string dataInfo, string cleanJsFilePath,
        string workspaceFolderPath)
    {
        StringBuilder addStatementBuilder = new StringBuilder();
        addStatementBuilder.AppendLine(
            $"{conceptName}.StabilityAnalyses.Add(DeferredReference(\"/Workspace/Analyses/{dataInfo.Trim()}\"));");
        // The text returned ends with the newline added by AppendLine, just like the
        // TranslateConstructor output.
        return addStatementBuilder.ToString();
    }
}
