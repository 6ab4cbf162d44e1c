/*
 * Translates script calls on an additional critical damping matrix into lines of target script.
 * The constructor registers one handler for each script method name in LineTranslators.
 * TranslateConstructor first appends the creation scripts for the additional matrices, then emits
 * a CriticalDampingMatrix under the loading condition looked up from dataInfo. Each term handler
 * then sets one named degree-of-freedom property, chosen by the first parameter.
 */
using System.Text;

namespace GALDALOR.HydroD.HydroD4JsTranslate.HydroD4Concept;

public class AdditionalCriticalDampingMatrix : H4ConceptBase
{
    public AdditionalCriticalDampingMatrix()
    {
        LineTranslators.Add("setTranslationalTerm", TranslateMethod_setTranslationalTerm);
        LineTranslators.Add("setRotationalTerm", TranslateMethod_setRotationalTerm);
    }
    public override string TranslateConstructor(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
    {
        var stringBuilder = new StringBuilder();
        Translator.HydroModel.AppendCreateScripts_AdditionalMatrices(dataInfo, stringBuilder);
        // The same dataInfo used for the creation scripts is the lookup key here, and the name
        // found becomes the first constructor argument in the emitted line.
        var loadingConditionName = Translator.HydroModel.LoadingConditionToAdditionalMatricesDict[dataInfo];
        stringBuilder.AppendLine($"{conceptName} = new CriticalDampingMatrix({loadingConditionName}, \"{conceptName}\");");
        stringBuilder.AppendLine($"{conceptName}.MatrixType = DampingMatrixType.FirstAndSecondOrder;");
        return stringBuilder.ToString();
    }


    public string TranslateMethod_setTranslationalTerm(string conceptName,
        string dataInfo, string cleanJsFilePath, string? workspaceFolderPath)
    {
        // Only parameters[0] (selector 1 to 3) and parameters[2] are read, and the value is
        // emitted verbatim without unit translation: parameters 2, x, 5e4 give "Name.Sway = 5e4;".
        // The match is an exact string comparison, so any other selector returns an empty string.
        var parameters = GetParameters(dataInfo);
        var stringBuilder = new StringBuilder();
        if (parameters[0].Equals("1"))
        {
            stringBuilder.AppendLine($"{conceptName}.Surge = {parameters[2]};");
        }
        else if (parameters[0].Equals("2"))
        {            
            stringBuilder.AppendLine($"{conceptName}.Sway = {parameters[2]};");
        }
        else if (parameters[0].Equals("3"))
        {
            stringBuilder.AppendLine($"{conceptName}.Heave = {parameters[2]};");
        }
        return stringBuilder.ToString();
    }


    public string TranslateMethod_setRotationalTerm(string conceptName,
        string dataInfo, string cleanJsFilePath, string? workspaceFolderPath)
    {
        // Same scheme for rotations: selectors 4, 5 and 6 map to Roll, Pitch and Yaw, and anything
        // else emits nothing.
        var parameters = GetParameters(dataInfo);
        var stringBuilder = new StringBuilder();
        if (parameters[0].Equals("4"))
        {
            stringBuilder.AppendLine($"{conceptName}.Roll = {parameters[2]};");
        }
        else if (parameters[0].Equals("5"))
        {
            stringBuilder.AppendLine($"{conceptName}.Pitch = {parameters[2]};");
        }
        else if (parameters[0].Equals("6"))
        {
            stringBuilder.AppendLine($"{conceptName}.Yaw = {parameters[2]};");
        }
        return stringBuilder.ToString();
    }
}
