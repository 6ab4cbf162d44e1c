/*
 * Emits a RollGZCurve for a loading condition from an array. The first entry is the condition
 * name, and the remaining entries alternate heel angle and GZ value, each passed through
 * UnitTranslator. The condition is also added to
 * Translator.Workspace.LoadingConditionWithGzCurveSet.
 */
using System.Text;

namespace GALDALOR.HydroD.HydroD4JsTranslate.HydroD4Concept
{
    public class GZCurve : H4ConceptBase
    {
        public override string TranslateConstructor(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            var cleanParameters = dataInfo.Replace("Array(", string.Empty).Replace(")", string.Empty);
            var parameters = GetParameters(cleanParameters);
            var loadCondName = parameters[0];

            Translator.Workspace.LoadingConditionWithGzCurveSet.Add(loadCondName);

            var sb = new StringBuilder();
            sb.AppendLine($"{conceptName} = new RollGZCurve({loadCondName}, \"{conceptName}\");");
            // Pairs are counted by integer division, so 5 entries give (5 - 1) / 2 = 2 items and
            // an unpaired sixth entry is ignored; pair i reads entries 2i + 1 and 2i + 2.
            for (int index = 0; index < (parameters.Length - 1) / 2; ++index)
            {
                sb.AppendLine($"{conceptName}.GZCurveSpecified.Add(new GZCurveItem());");
                var heelAngle = UnitTranslator.Translate(parameters[1 + (2 * index)]);
                var gzValue = UnitTranslator.Translate(parameters[(1 + (2 * index)) + 1]);
                sb.AppendLine($"{conceptName}.GZCurveSpecified[{index}].HeelAngle = {heelAngle};");
                sb.AppendLine($"{conceptName}.GZCurveSpecified[{index}].GZValue = {gzValue};");
            }        

            return sb.ToString();
        }
    }
}
