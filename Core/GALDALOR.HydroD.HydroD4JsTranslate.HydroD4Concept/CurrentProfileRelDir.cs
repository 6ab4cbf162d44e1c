/*
 * Translates a current profile from a flat array of values. The array holds n depths, then n
 * directions, then n velocities, and ends with a type token.
 */
using System;
using System.Text;

namespace GALDALOR.HydroD.HydroD4JsTranslate.HydroD4Concept;

public class CurrentProfileRelDir : H4ConceptBase
{
    public override string TranslateConstructor(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
    {
        // Every closing parenthesis is stripped, not just the one that closes the array.
        var values = dataInfo.Replace("Array(", string.Empty)
                             .Replace(")", string.Empty)
                             .Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries);
        // The count must be 3n + 1. Seven values give n = 2, while six values produce no script at
        // all.
        if (values.Length % 3 != 1)
        {
            return string.Empty;
        }

        StringBuilder builder = new StringBuilder();

        Translator.Workspace.AppendCreateScripts_Water(builder);

        builder.AppendLine($"{conceptName} = new CurrentProfile({Translator.Workspace.WaterFolder}, \"{conceptName}\");");

        var typeStr =  values[values.Length - 1].Trim();
        // An unrecognised type token emits no Type line, but the items are still written.
        if (typeStr.Equals("dtRelativeHeading"))
        {
            builder.AppendLine($"{conceptName}.Type = CurrentProfileType.RelativeHeading;");
        } 
        else if (typeStr.Equals("dtRelativeX"))
        {
            builder.AppendLine($"{conceptName}.Type = CurrentProfileType.RelativeX;");
        } 
        else if (typeStr.Equals("dtAlongHeading"))
        {
            builder.AppendLine($"{conceptName}.Type = CurrentProfileType.AlongHeading;");
        }

        // With values [z0, z1, d0, d1, v0, v1, type], arrSize is 2, so item 1 takes values[1],
        // values[3] and values[5].
        var arrSize = (values.Length - 1) / 3;

        for (int i = 0; i < arrSize; i++)
        {
            builder.AppendLine($"{conceptName}.Items.Add(new CurrentProfileItem());");
            builder.AppendLine($"{conceptName}.Items[{i}].Z = {values[i]};");
            builder.AppendLine($"{conceptName}.Items[{i}].Direction = {values[i + arrSize]};");
            builder.AppendLine($"{conceptName}.Items[{i}].Velocity = {values[i + 2 * arrSize]};");
        }

        return builder.ToString();
    }
}
