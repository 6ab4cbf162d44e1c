/*
 * Creates a fluid under the fixed Contents1 reference, re-emitting that reference line for each
 * fluid. Its density line is produced by a separate property handler.
 */
using System.Text;

namespace GALDALOR.HydroD.HydroD4JsTranslate.HydroD4Concept;

public class Fluid : H4ConceptBase
{
    public Fluid()
    {
        LineTranslators.Add("density", TranslateProperty_density);
    }

    public override string TranslateConstructor(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
    {
        StringBuilder builder = new StringBuilder();
        builder.AppendLine($"Contents1 = Reference(\"/Workspace/Properties/Contents1\");");
        builder.AppendLine($"{conceptName} = new Fluid(Contents1, \"{conceptName}\");");
        return builder.ToString();
    }

    public string TranslateProperty_density(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
    {
        StringBuilder builder = new StringBuilder();
        // The density text is passed through UnitTranslator before assignment rather than copied
        // verbatim.
        string translatedLine = $"{conceptName}.Density = {UnitTranslator.Translate(dataInfo)};";
        builder.AppendLine(translatedLine);
        return builder.ToString();
    }
}
