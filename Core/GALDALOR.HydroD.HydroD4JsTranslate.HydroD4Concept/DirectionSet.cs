/*
 * Turns an Array(...) of directions into a direction set in the Environment container. Each
 * direction becomes an angle interval of its own.
 */
using System;
using System.Text;

namespace GALDALOR.HydroD.HydroD4JsTranslate.HydroD4Concept;

public class DirectionSet : H4ConceptBase
{
    public override string TranslateConstructor(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
    {
        var values = dataInfo.Replace("Array(", string.Empty)
                             .Replace(")", string.Empty)
                             .Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries);
        StringBuilder builder = new StringBuilder();
        Translator.TranslationBuilder.AppendContainerAndConceptTranslation(builder, "DirectionSet", conceptName, "Environment");
        for (int i = 0; i < values.Length; i++)
        {
            var value = values[i];
            builder.AppendLine($"{conceptName}.Items.Add(new AngleInterval());");
            // From and To are the same value with a 1 deg step, so Array(0,90) yields two
            // single-angle intervals, 0 to 0 and 90 to 90.
            builder.AppendLine($"{conceptName}.Items[{i}].From = {value};"); 
            builder.AppendLine($"{conceptName}.Items[{i}].To = {value};"); 
            builder.AppendLine($"{conceptName}.Items[{i}].Step = 1 deg;"); 
        }
        return builder.ToString();
    }
}
