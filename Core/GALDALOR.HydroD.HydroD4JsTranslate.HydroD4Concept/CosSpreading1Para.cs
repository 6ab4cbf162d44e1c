/*
 * Creates a cosine spreading function in the water folder after the water-creation scripts,
 * copying the whole constructor argument text verbatim as its exponent.
 */
using System.Text;

namespace GALDALOR.HydroD.HydroD4JsTranslate.HydroD4Concept;

public class CosSpreading1Para : H4ConceptBase
{
    public override string TranslateConstructor(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
    {
        StringBuilder builder = new StringBuilder();
        Translator.Workspace.AppendCreateScripts_Water(builder);
        builder.AppendLine($"{conceptName} = new CosineSpreadingFunction({Translator.Workspace.WaterFolder}, \"{conceptName}\");");
        builder.AppendLine($"{conceptName}.Exponent = {dataInfo};");
        return builder.ToString();
    }
}
