/*
 * Turns an Array(...) of headings into a PhaseSet of single-angle intervals. "Array(0 deg,90 deg)"
 * loses "Array(" and every ")" and is split on commas into two items, each with From and To equal
 * to the heading and a 1 deg step. Empty entries are dropped.
 */
using System.Text;
using String=System.String;
using System;

namespace GALDALOR.HydroD.HydroD4JsTranslate.HydroD4Concept
{    
    public class PhaseSet : H4ConceptBase
    {
        public override string TranslateConstructor( string conceptName, String dataInfo, string cleanJsFilePath, string workspaceFolderPath )
        {
            string[] headings = dataInfo.Replace("Array(",string.Empty).Replace(")", string.Empty).Split(new string[]{","}, StringSplitOptions.RemoveEmptyEntries);
            StringBuilder sb = new StringBuilder();

            // The water scripts come first because the PhaseSet line names WaterFolder as its
            // parent.
            Translator.Workspace.AppendCreateScripts_Water(sb);
            sb.AppendLine($"{conceptName} = new PhaseSet({Translator.Workspace.WaterFolder}, \"{conceptName}\");");
            for (int i = 0; i < headings.Length; i++)
            {
                string heading = headings[i];
                sb.AppendLine($"{conceptName}.Items.Add(new AngleInterval());");
                sb.AppendLine($"{conceptName}.Items[{i}].From = {heading};");
                sb.AppendLine($"{conceptName}.Items[{i}].To = {heading};");
                sb.AppendLine($"{conceptName}.Items[{i}].Step = 1 deg;");
            }

            return sb.ToString();
        }
    }
}
