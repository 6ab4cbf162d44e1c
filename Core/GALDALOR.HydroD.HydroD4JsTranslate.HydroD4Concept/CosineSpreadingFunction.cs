/*
 * Translates a cosine spreading function by splitting the arguments on commas. The first value
 * becomes the exponent in the emitted script. The second is parsed as the number of directions and
 * recorded in the workspace under the concept name.
 */
using System.Text;

namespace GALDALOR.HydroD.HydroD4JsTranslate.HydroD4Concept;

public class CosineSpreadingFunction : H4ConceptBase
{
    public override string TranslateConstructor(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
    {
        var parameters = GetParametersFromLine(dataInfo);
        // int.Parse throws on a non-integer count, and Add throws on a repeated concept name;
        // either happens before any script is generated.
        Translator.Workspace.CosineSpreadingToNumberOfDirectionsDictionary.Add(conceptName, int.Parse(parameters[1].Trim()));
        return GenerateSpreadingFunctionScript(conceptName, parameters);
    }

    private static string[] GetParametersFromLine(string dataInfo)
    {
        return dataInfo.Split(',');
    }

    private static string GenerateSpreadingFunctionScript(string conceptName, string[] parameters)
    {
        StringBuilder builder = new StringBuilder();
        Translator.Workspace.AppendCreateScripts_Water(builder);
        builder.AppendLine($"{conceptName} = new CosineSpreadingFunction({Translator.Workspace.WaterFolder}, \"{conceptName}\");");
        builder.AppendLine($"{conceptName}.Exponent = {parameters[0].Trim()};");
        return builder.ToString();
    }
}
