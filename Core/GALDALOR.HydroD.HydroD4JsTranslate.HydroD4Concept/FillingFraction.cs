/*
 * Creates a filling fraction under the fixed FillingFractions1 reference, re-emitting that
 * reference line on every call. The second constructor argument is wrapped in a Fraction as its
 * value.
 */
using System.Text;

namespace GALDALOR.HydroD.HydroD4JsTranslate.HydroD4Concept;

public class FillingFraction : H4ConceptBase
{
    public override string TranslateConstructor(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
    {
        StringBuilder builder = new StringBuilder();
        var parameters = GetParameters(dataInfo);
        var fillingFractionValue = parameters[1].Trim();
        builder.AppendLine("FillingFractions1 = Reference(\"/Workspace/Properties/FillingFractions1\");");
        builder.AppendLine($"{conceptName} = new FillingFraction(FillingFractions1, \"{conceptName}\");");
        builder.AppendLine($"{conceptName}.Value = new Fraction({fillingFractionValue});");
        return builder.ToString();
    }
}
