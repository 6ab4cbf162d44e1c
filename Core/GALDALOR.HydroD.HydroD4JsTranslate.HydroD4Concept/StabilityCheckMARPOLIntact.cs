/*
 * Translates a concept into script text that builds an intact-stability rule and a rule check that
 * uses it, following the same shape as the damage translator. The constructor adds an
 * "addStabilityAnalysis" entry to the inherited LineTranslators collection. TranslateConstructor
 * fills the template with ConceptType as the rule name, then emits a StabilityRuleCheck under the
 * concept's name. That check's intact slot points to the rule by path, and its damage slot is
 * cleared. Each later addStabilityAnalysis line becomes one statement that appends an analysis
 * reference to the check variable that the constructor script created.
 */
using System.Text;

namespace GALDALOR.HydroD.HydroD4JsTranslate.HydroD4Concept;

public class StabilityCheckMARPOLIntact : H4ConceptBase
{
    /// <summary>
    /// Each instance registers its own mapping. The method given here has the same four-string
    /// parameter list as TranslateConstructor, so LineTranslators can call it in the same way.
    /// </summary>
    public StabilityCheckMARPOLIntact()
    {
        // Add additional Line translators
        LineTranslators.Add("addStabilityAnalysis", TranslateMethod_addStabilityAnalysis);
    }

    // The GetCreateScriptFormat responsible for formatting the static script created when objects
    // are created. This script is Auto gen based on a template C# code.
    public static string GetCreateScriptFormat()
    {
        // Here {0} is the only format item, and doubled quotes collapse to single quotes in this
        // verbatim string, so a literal brace added here must be doubled or string.Format throws.
        // Six criteria are addressed by index 0 to 5 and ten parameters by index 0 to 9, in the
        // order they are added. LowAngle (index 4) is attached to two criteria. For
        // CheckRightingArmAreaAboveAngleLimit, LowAngle 30 and HighAngle 40 bound the range whose
        // GZ area must reach MinGZArea 0.03 m*rad. The descriptions of MinGZArea1 and MinGZArea2
        // repeat 30 deg and 40 deg as text, so they must be edited together with HighAngle1 and
        // HighAngle2.
        return
            @"Rules = Reference(""/Workspace/Rules"");
{0} = new StabilityRule(Rules, ""{0}"");
{0}.StabilityRuleCategory = StabilityRuleCategory.Intact;
{0}.CriteriaSource = CriteriaSource.PredefinedCriteria;
{0}.CriteriaList =  StabilityRuleUtilities.GetRuleSet(""MARPOL-2006.Intact-StabilityRule"");
{0}.StabilityRuleReference = ""MARPOL Consolidated Edition 2006"";
{0}.StabilityCriteria.Clear();
//
{0}.StabilityCriteria.Add(new StabilityCriterion(""MARPOL-2006.Intact-StabilityRule"", ""MARPOL.CheckRightingArmAreaBelowAngleLimit""));
{0}.StabilityCriteria[0].StabilityCriteriaList = ""MARPOL-2006.Intact-StabilityRule"";
{0}.StabilityCriteria[0].StabilityCriterionDefinition = ""MARPOL.CheckRightingArmAreaBelowAngleLimit"";
//
{0}.StabilityCriteria.Add(new StabilityCriterion(""MARPOL-2006.Intact-StabilityRule"", ""MARPOL.CheckRightingArmAreaBelowAngleLimitOrFlooding""));
{0}.StabilityCriteria[1].StabilityCriteriaList = ""MARPOL-2006.Intact-StabilityRule"";
{0}.StabilityCriteria[1].StabilityCriterionDefinition = ""MARPOL.CheckRightingArmAreaBelowAngleLimitOrFlooding"";
//
{0}.StabilityCriteria.Add(new StabilityCriterion(""MARPOL-2006.Intact-StabilityRule"", ""Common.CheckRightingArmAreaAboveAngleLimit""));
{0}.StabilityCriteria[2].StabilityCriteriaList = ""MARPOL-2006.Intact-StabilityRule"";
{0}.StabilityCriteria[2].StabilityCriterionDefinition = ""Common.CheckRightingArmAreaAboveAngleLimit"";
//
{0}.StabilityCriteria.Add(new StabilityCriterion(""MARPOL-2006.Intact-StabilityRule"", ""MARPOL.CheckMaxRightingArmAboveAngleLimit""));
{0}.StabilityCriteria[3].StabilityCriteriaList = ""MARPOL-2006.Intact-StabilityRule"";
{0}.StabilityCriteria[3].StabilityCriterionDefinition = ""MARPOL.CheckMaxRightingArmAboveAngleLimit"";
//
{0}.StabilityCriteria.Add(new StabilityCriterion(""MARPOL-2006.Intact-StabilityRule"", ""MARPOL.CheckAngleOfMaxRightingArm""));
{0}.StabilityCriteria[4].StabilityCriteriaList = ""MARPOL-2006.Intact-StabilityRule"";
{0}.StabilityCriteria[4].StabilityCriterionDefinition = ""MARPOL.CheckAngleOfMaxRightingArm"";
//
{0}.StabilityCriteria.Add(new StabilityCriterion(""MARPOL-2006.Intact-StabilityRule"", ""Common.CheckInitialMetacentricHeight""));
{0}.StabilityCriteria[5].StabilityCriteriaList = ""MARPOL-2006.Intact-StabilityRule"";
{0}.StabilityCriteria[5].StabilityCriterionDefinition = ""Common.CheckInitialMetacentricHeight"";
{0}.StabilityCriterionParameters.Clear();
//
{0}.StabilityCriterionParameters.Add(new StabilityCriterionParameter());
//
{0}.StabilityCriterionParameters[0].StabilityCriteria.Add(""MARPOL.CheckRightingArmAreaBelowAngleLimit"");
{0}.StabilityCriterionParameters[0].ParameterName = ""HighAngle1"";
{0}.StabilityCriterionParameters[0].ParameterValue = 30;
{0}.StabilityCriterionParameters[0].DefaultValue = 30;
{0}.StabilityCriterionParameters[0].Unit = ""deg"";
{0}.StabilityCriterionParameters[0].Description = ""The inclination angle below which to calculate GZ area."";
{0}.StabilityCriterionParameters[0].QuantityType = ""Angle"";
//
{0}.StabilityCriterionParameters.Add(new StabilityCriterionParameter());
//
{0}.StabilityCriterionParameters[1].StabilityCriteria.Add(""MARPOL.CheckRightingArmAreaBelowAngleLimit"");
{0}.StabilityCriterionParameters[1].ParameterName = ""MinGZArea1"";
{0}.StabilityCriterionParameters[1].ParameterValue = 0.055;
{0}.StabilityCriterionParameters[1].DefaultValue = 0.055;
{0}.StabilityCriterionParameters[1].Unit = ""m*rad"";
{0}.StabilityCriterionParameters[1].Description = ""The required GZ area below HighAngle1 (30 deg)."";
{0}.StabilityCriterionParameters[1].QuantityType = ""LengthArea"";
//
{0}.StabilityCriterionParameters.Add(new StabilityCriterionParameter());
//
{0}.StabilityCriterionParameters[2].StabilityCriteria.Add(""MARPOL.CheckRightingArmAreaBelowAngleLimitOrFlooding"");
{0}.StabilityCriterionParameters[2].ParameterName = ""HighAngle2"";
{0}.StabilityCriterionParameters[2].ParameterValue = 40;
{0}.StabilityCriterionParameters[2].DefaultValue = 40;
{0}.StabilityCriterionParameters[2].Unit = ""deg"";
{0}.StabilityCriterionParameters[2].Description = ""The inclination angle below which to calculate GZ area."";
{0}.StabilityCriterionParameters[2].QuantityType = ""Angle"";
//
{0}.StabilityCriterionParameters.Add(new StabilityCriterionParameter());
//
{0}.StabilityCriterionParameters[3].StabilityCriteria.Add(""MARPOL.CheckRightingArmAreaBelowAngleLimitOrFlooding"");
{0}.StabilityCriterionParameters[3].ParameterName = ""MinGZArea2"";
{0}.StabilityCriterionParameters[3].ParameterValue = 0.09;
{0}.StabilityCriterionParameters[3].DefaultValue = 0.09;
{0}.StabilityCriterionParameters[3].Unit = ""m*rad"";
{0}.StabilityCriterionParameters[3].Description = ""The required GZ area below HighAngle2 (40 deg)."";
{0}.StabilityCriterionParameters[3].QuantityType = ""LengthArea"";
//
{0}.StabilityCriterionParameters.Add(new StabilityCriterionParameter());
//
{0}.StabilityCriterionParameters[4].StabilityCriteria.Add(""Common.CheckRightingArmAreaAboveAngleLimit"");
{0}.StabilityCriterionParameters[4].StabilityCriteria.Add(""MARPOL.CheckMaxRightingArmAboveAngleLimit"");
{0}.StabilityCriterionParameters[4].ParameterName = ""LowAngle"";
{0}.StabilityCriterionParameters[4].ParameterValue = 30;
{0}.StabilityCriterionParameters[4].DefaultValue = 30;
{0}.StabilityCriterionParameters[4].Unit = ""deg"";
{0}.StabilityCriterionParameters[4].Description = ""Start of inclination range for calculating GZ area."";
{0}.StabilityCriterionParameters[4].QuantityType = ""Angle"";
//
{0}.StabilityCriterionParameters.Add(new StabilityCriterionParameter());
//
{0}.StabilityCriterionParameters[5].StabilityCriteria.Add(""Common.CheckRightingArmAreaAboveAngleLimit"");
{0}.StabilityCriterionParameters[5].ParameterName = ""HighAngle"";
{0}.StabilityCriterionParameters[5].ParameterValue = 40;
{0}.StabilityCriterionParameters[5].DefaultValue = 40;
{0}.StabilityCriterionParameters[5].Unit = ""deg"";
{0}.StabilityCriterionParameters[5].Description = ""End of inclination angle for calculating GZ area."";
{0}.StabilityCriterionParameters[5].QuantityType = ""Angle"";
//
{0}.StabilityCriterionParameters.Add(new StabilityCriterionParameter());
//
{0}.StabilityCriterionParameters[6].StabilityCriteria.Add(""Common.CheckRightingArmAreaAboveAngleLimit"");
{0}.StabilityCriterionParameters[6].ParameterName = ""MinGZArea"";
{0}.StabilityCriterionParameters[6].ParameterValue = 0.03;
{0}.StabilityCriterionParameters[6].DefaultValue = 0.03;
{0}.StabilityCriterionParameters[6].Unit = ""m*rad"";
{0}.StabilityCriterionParameters[6].Description = ""The required mininum GZ area."";
{0}.StabilityCriterionParameters[6].QuantityType = ""LengthArea"";
//
{0}.StabilityCriterionParameters.Add(new StabilityCriterionParameter());
//
{0}.StabilityCriterionParameters[7].StabilityCriteria.Add(""MARPOL.CheckMaxRightingArmAboveAngleLimit"");
{0}.StabilityCriterionParameters[7].ParameterName = ""MaxGZ"";
{0}.StabilityCriterionParameters[7].ParameterValue = 0.2;
{0}.StabilityCriterionParameters[7].DefaultValue = 0.2;
{0}.StabilityCriterionParameters[7].Unit = ""m"";
{0}.StabilityCriterionParameters[7].Description = ""The required maximum GZ."";
{0}.StabilityCriterionParameters[7].QuantityType = ""Length"";
//
{0}.StabilityCriterionParameters.Add(new StabilityCriterionParameter());
//
{0}.StabilityCriterionParameters[8].StabilityCriteria.Add(""MARPOL.CheckAngleOfMaxRightingArm"");
{0}.StabilityCriterionParameters[8].ParameterName = ""MaxGZAngle"";
{0}.StabilityCriterionParameters[8].ParameterValue = 25;
{0}.StabilityCriterionParameters[8].DefaultValue = 25;
{0}.StabilityCriterionParameters[8].Unit = ""deg"";
{0}.StabilityCriterionParameters[8].Description = ""The required minimum inclination angle of the maximum GZ."";
{0}.StabilityCriterionParameters[8].QuantityType = ""Angle"";
//
{0}.StabilityCriterionParameters.Add(new StabilityCriterionParameter());
//
{0}.StabilityCriterionParameters[9].StabilityCriteria.Add(""Common.CheckInitialMetacentricHeight"");
{0}.StabilityCriterionParameters[9].ParameterName = ""MinGM"";
{0}.StabilityCriterionParameters[9].ParameterValue = 0.15;
{0}.StabilityCriterionParameters[9].DefaultValue = 0.15;
{0}.StabilityCriterionParameters[9].Unit = ""m"";
{0}.StabilityCriterionParameters[9].Description = ""The minimum metacentric height."";
{0}.StabilityCriterionParameters[9].QuantityType = ""Length"";"
            ;
    }

    /// <summary>
    /// The output depends only on conceptName and the inherited ConceptType. For example,
    /// ConceptType "R" and conceptName "C" give rule R under /Workspace/Rules and check C under
    /// /Workspace/Analyses, with C.IntactStabilityRule set to the path /Workspace/Rules/R.
    /// </summary>
    public override string TranslateConstructor(string conceptName, string dataInfo, string cleanJsFilePath,
        string workspaceFolderPath)
    {
        StringBuilder addStatementBuilder = new StringBuilder();
        // The rule takes ConceptType as its name, so every concept of this type re-emits a rule
        // with that same name. The path assigned further down relies on this name.
        addStatementBuilder.AppendLine(string.Format(GetCreateScriptFormat(), ConceptType));
        addStatementBuilder.AppendLine("//////");
        // This line binds Analyses so that the next line can create the check as a child of
        // /Workspace/Analyses.
        addStatementBuilder.AppendLine("Analyses = Reference(\"/Workspace/Analyses\");");
        addStatementBuilder.AppendLine($"{conceptName} = new StabilityRuleCheck(Analyses, \"{conceptName}\");");
        // This is the reverse of the damage translator: here the damage slot is set to null and
        // the intact slot is filled.
        addStatementBuilder.AppendLine($"{conceptName}.DamageStabilityRule = null;");
        // The reference is built as a path from ConceptType rather than from the rule variable, so
        // it stays correct only while the template names the rule with the same ConceptType.
        addStatementBuilder.AppendLine($"{conceptName}.IntactStabilityRule = DeferredReference(\"/Workspace/Rules/{ConceptType}\");");
        return addStatementBuilder.ToString();
    }

    /// <summary>
    /// dataInfo holds the analysis name, and Trim removes whitespace around it, so "\tA2 " becomes
    /// /Workspace/Analyses/A2. A null dataInfo throws NullReferenceException at Trim before
    /// anything is appended.
    /// </summary>
    public string TranslateMethod_addStabilityAnalysis(string conceptName, string dataInfo, string cleanJsFilePath,
        string workspaceFolderPath)
    {
        StringBuilder addStatementBuilder = new StringBuilder();
        // The emitted statement adds to the StabilityAnalyses of the variable named conceptName,
        // which is the same name the TranslateConstructor output assigns the check to.
        addStatementBuilder.AppendLine(
            $"{conceptName}.StabilityAnalyses.Add(DeferredReference(\"/Workspace/Analyses/{dataInfo.Trim()}\"));");
        // Like TranslateConstructor, this returns text that ends with a newline from AppendLine.
        return addStatementBuilder.ToString();
    }
}
