/*
 * Emits script that prefixes the workspace's water-creation scripts and then creates a
 * Bretschneider spectrum named after the concept, copying the first two constructor arguments
 * verbatim as Hs and Tp.
 */
using System.Text;

namespace GALDALOR.HydroD.HydroD4JsTranslate.HydroD4Concept;

public class Bretschneider : H4ConceptBase
{
    public override string TranslateConstructor(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
    {
        var parameters = GetParameters(dataInfo);
        StringBuilder builder = new StringBuilder(); 
        Translator.Workspace.AppendCreateScripts_Water(builder); 
        builder.AppendLine($"{conceptName} = new BretschneiderSpectrum({Translator.Workspace.WaterFolder}, \"{conceptName}\");");
        builder.AppendLine($"{conceptName}.Hs = {parameters[0]};");
        builder.AppendLine($"{conceptName}.Tp = {parameters[1]};");
        return builder.ToString();
    }
}
