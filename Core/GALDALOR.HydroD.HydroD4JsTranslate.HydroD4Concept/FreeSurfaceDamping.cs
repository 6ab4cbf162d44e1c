/*
 * Turns a free-surface damping concept into script lines. The constructor emits a
 * FreeSurfaceDamping object whose parent is a DampingSheets container for its loading condition,
 * creating that container the first time the condition is seen. setFreeSurfaceDampingSet emits one
 * table row per coefficient. The condition-to-container map lives on Translator.HydroModel, which
 * HydroModel.TranslateConstructor replaces, so the owning hydro model must be translated first.
 */
using System.Text;

namespace GALDALOR.HydroD.HydroD4JsTranslate.HydroD4Concept
{
    public class FreeSurfaceDamping : H4ConceptBase
    {
        public FreeSurfaceDamping()
        {
            LineTranslators.Add("setFreeSurfaceDampingSet", TranslateMethod_setFreeSurfaceDampingSet);
        }

        public override string TranslateConstructor(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            StringBuilder sb = new StringBuilder();

            var cleanLoadCondName = dataInfo.Trim();
            string dampingSheetName;

            // Ensure we only create each DampingSheets object once
            if (Translator.HydroModel.LoadingConditionToDampingSheetsDict.ContainsKey(cleanLoadCondName))
            {
                dampingSheetName = Translator.HydroModel.LoadingConditionToDampingSheetsDict[cleanLoadCondName];
            }
            else
            {
                // Each loading condition gets its own DampingSheets container, keyed by the trimmed name.
                dampingSheetName = "DampingSheets" + (Translator.HydroModel.LoadingConditionToDampingSheetsDict.Count + 1);
                // Container names come from the map's size, so the first new condition gets
                // DampingSheets1 and the second gets DampingSheets2; a repeat of the first
                // condition reuses DampingSheets1 and emits no second container line.
                Translator.HydroModel.LoadingConditionToDampingSheetsDict[cleanLoadCondName] = dampingSheetName;
                sb.AppendLine("// ***********************************************************");
                sb.AppendLine($"{dampingSheetName} = new DampingSheets({cleanLoadCondName}, \"{dampingSheetName}\");");
            }

            sb.AppendLine($"{conceptName} = new FreeSurfaceDamping({dampingSheetName}, \"{conceptName}\");");

            return sb.ToString();
        }


        public static string TranslateMethod_setFreeSurfaceDampingSet(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            StringBuilder sb = new StringBuilder();

            // input : Array(1,2,3)
            string[] parameters = dataInfo.TrimStart(new char[] { 'A', 'r', 'r', 'a', 'y', '(' }).TrimEnd(')').Split(',');
            // TrimStart strips any leading run of the characters A, r, y and "(", and TrimEnd
            // strips the ")", so "Array(1,2,3)" splits into three strings.
            for (int index = 0; index < parameters.Length; index++)
            {
                // Parsing with the invariant culture and printing back normalises each value, so
                // "0.50" is written as 0.5; a non-numeric entry throws FormatException. Rows sit
                // at zero-based positions but are numbered from 1.
                var param = double.Parse(parameters[index], System.Globalization.CultureInfo.InvariantCulture);
                sb.AppendLine($"{conceptName}.FreeSurfaceDampingTable.Add(new FreeSurfaceDampingItem());");
                sb.AppendLine($"{conceptName}.FreeSurfaceDampingTable[{index}].Index = {index + 1};");
                sb.AppendLine($"{conceptName}.FreeSurfaceDampingTable[{index}].DampingCoefficient = {param.ToString(System.Globalization.CultureInfo.InvariantCulture)};");
            }

            return sb.ToString();
        }
    }
}
