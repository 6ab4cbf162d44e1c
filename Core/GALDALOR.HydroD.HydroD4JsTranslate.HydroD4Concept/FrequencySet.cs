/*
 * Emits a FrequencySet under the workspace water folder from an "Array(type,value,...)" argument.
 * The first entry picks frequency, wavelength or period. Each following entry becomes one interval
 * whose From and To are that same value, with a fixed step in matching units. The water setup
 * lines are appended first, ahead of the constructor line that names
 * Translator.Workspace.WaterFolder as its parent.
 */
using System.Text;

namespace GALDALOR.HydroD.HydroD4JsTranslate.HydroD4Concept
{
    public class FrequencySet : H4ConceptBase
    {
        public override string TranslateConstructor(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            // Every ")" is removed, not only the closing one, so "Array(FrequencyTypePeriod,5 s,10
            // s)" becomes "FrequencyTypePeriod,5 s,10 s".
            var cleanParameters = dataInfo.Replace("Array(", string.Empty).Replace(")", string.Empty);

            // Empty entries are dropped, so "Array()" yields no parameters and reading
            // parameters[0] below throws IndexOutOfRangeException.
            var parameters = cleanParameters.Split(new string[] { "," }, System.StringSplitOptions.RemoveEmptyEntries);

            var sb = new StringBuilder();
            Translator.Workspace.AppendCreateScripts_Water(sb);

            sb.AppendLine($"{conceptName} = new FrequencySet({Translator.Workspace.WaterFolder}, \"{conceptName}\");");

            var frequencySetType = parameters[0];
            // The type names are compared with case-sensitive Equals; an unknown type emits only
            // the water setup and constructor lines, with no Type line and no items.
            if (frequencySetType.Equals("FrequencyTypeFrequency"))
            {
                sb.AppendLine($"{conceptName}.Type = FrequencySetType.Frequency;");
                for (int index = 1; index < parameters.Length; ++index)
                {
                    sb.AppendLine($"{conceptName}.WaveFrequencyItems.Add(new FrequencyInterval());");
                    sb.AppendLine($"{conceptName}.WaveFrequencyItems[{index - 1}].From = {parameters[index]};");
                    sb.AppendLine($"{conceptName}.WaveFrequencyItems[{index - 1}].To = {parameters[index]};");
                    sb.AppendLine($"{conceptName}.WaveFrequencyItems[{index - 1}].Step = 1 rad/s;");
                }
            }
            else if (frequencySetType.Equals("FrequencyTypeWavelength"))
            {
                sb.AppendLine($"{conceptName}.Type = FrequencySetType.WaveLength;");
                for (int index = 1; index < parameters.Length; ++index)
                {
                    sb.AppendLine($"{conceptName}.WaveLengthItems.Add(new LengthInterval());");
                    sb.AppendLine($"{conceptName}.WaveLengthItems[{index - 1}].From = {parameters[index]};");
                    sb.AppendLine($"{conceptName}.WaveLengthItems[{index - 1}].To = {parameters[index]};");
                    sb.AppendLine($"{conceptName}.WaveLengthItems[{index - 1}].Step = 1 m;");
                }
            }
            else if (frequencySetType.Equals("FrequencyTypePeriod"))
            {
                sb.AppendLine($"{conceptName}.Type = FrequencySetType.Period;");
                // Parameter 1 goes into slot 0: for the period example, 5 s becomes
                // WavePeriodItems[0] from 5 s to 5 s, and 10 s becomes WavePeriodItems[1] from 10
                // s to 10 s, each with a 1 s step.
                for (int index = 1; index < parameters.Length; ++index)
                {
                    sb.AppendLine($"{conceptName}.WavePeriodItems.Add(new TimeInterval());");
                    sb.AppendLine($"{conceptName}.WavePeriodItems[{index - 1}].From = {parameters[index]};");
                    sb.AppendLine($"{conceptName}.WavePeriodItems[{index - 1}].To = {parameters[index]};");
                    sb.AppendLine($"{conceptName}.WavePeriodItems[{index - 1}].Step = 1 s;");
                }
            }

            return sb.ToString();
        }
    }
}
