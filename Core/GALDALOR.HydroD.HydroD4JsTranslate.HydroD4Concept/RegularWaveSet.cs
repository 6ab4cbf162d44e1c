/*
 * Translates a regular wave set into script text that is accumulated in
 * Translator.Workspace.RegularWaveSetTranslatedConcept under the concept name instead of being
 * returned. TranslateConstructor resets the per-set counters and stores the constructor lines,
 * whose first argument is a literal {PLACEHOLDER}. Each add call reads the stored text, appends
 * one wave item and writes the result back. Every method here returns an empty string, so the wave
 * set's text is kept only in that dictionary.
 */
using System.Text;

namespace GALDALOR.HydroD.HydroD4JsTranslate.HydroD4Concept
{
    public class RegularWaveSet : H4ConceptBase
    {
        /// <summary>
        /// Index of the next item in the target list, counting add calls since
        /// TranslateConstructor.
        /// </summary>
        private int addCount;
        /// <summary>
        /// Becomes true after the first add, so the Type line is written once per wave set.
        /// </summary>
        private bool typeSet;

        private const string LimitationInfo =
            "One or more regular wave sets not used in any Wasim solve analysis have been specified. In the new\r\n"+
            "                                                                        version, regular wave sets are organized under location folders, but the current workspace does not\r\n"+
            "                                                                        contain any location folders. As a result, the unused wave set(s) will not be transferred to the new\r\n"+
            "                                                                        version";
        public RegularWaveSet() : base()
        {
            LineTranslators.Add(
                "add",
                (conceptName, dataInfo, _, _) => TranslateAdd(conceptName, dataInfo)
            );
        }

        public override string TranslateConstructor(string conceptName, string dataInfo, string cleanJsFilePath,
            string workspaceFolderPath)
        {
            // Resetting here makes each wave set start at item index 0 and write its own Type
            // line.
            addCount = 0;
            typeSet = false;
            AddLimitationInfo("RegularWaveSet", LimitationInfo);
            var waveSetConstructorLine = new StringBuilder();
            // The doubled braces in the interpolated string produce a literal {PLACEHOLDER} in the
            // emitted text.
            waveSetConstructorLine.AppendLine($"{conceptName} = new RegularWaveSet({{PLACEHOLDER}}, \"{conceptName}\");");
            waveSetConstructorLine.AppendLine($"{conceptName}.InputType = RegularWaveSetInputType.UserDefined;");
            Translator.Workspace.RegularWaveSetTranslatedConcept[conceptName] = waveSetConstructorLine.ToString();
            return string.Empty;
        }
        
        private string TranslateAdd( string conceptName, string dataInfo)
        {
            var regularSetParameters = GetRegularSetParameters(dataInfo);
            // Holds the text stored by TranslateConstructor plus every earlier add for this
            // concept, so the new lines are appended to it.
            var translateConcept = Translator.Workspace.RegularWaveSetTranslatedConcept[conceptName];
            var sb = new StringBuilder();
            sb.Append(translateConcept);
            var itemsFrequencyPeriod = "ItemsFrequencyPeriod";
            // The third argument decides the item type. WavePeriod and WaveFrequency both use
            // ItemsFrequencyPeriod, while WaveLength switches to ItemsWaveLength. The wrapper is
            // stripped to leave the value, so "WavePeriod(10 s)" becomes "10 s".
            if (regularSetParameters.RegularWaveParameter3.Contains("WavePeriod"))
            {
                if (!typeSet)
                {
                    sb.AppendLine($"{conceptName}.Type = RegularWaveSetType.FrequencyPeriod;");
                }
                sb.AppendLine($"{conceptName}.ItemsFrequencyPeriod.Add(new RegularWaveFrequencyPeriodItem());");
                sb.AppendLine($"{conceptName}.ItemsFrequencyPeriod[{addCount}].Period = {regularSetParameters.RegularWaveParameter3.Replace("WavePeriod(", "").Replace(")", "")};");
            }
            else if (regularSetParameters.RegularWaveParameter3.Contains("WaveFrequency"))
            {
                if (!typeSet)
                {
                    sb.AppendLine($"{conceptName}.Type = RegularWaveSetType.FrequencyPeriod;");
                }
                sb.AppendLine($"{conceptName}.ItemsFrequencyPeriod.Add(new RegularWaveFrequencyPeriodItem());");
                sb.AppendLine($"{conceptName}.ItemsFrequencyPeriod[{addCount}].Frequency = {regularSetParameters.RegularWaveParameter3.Replace("WaveFrequency(", "").Replace(")", "")};");
            }
            else if (regularSetParameters.RegularWaveParameter3.Contains("WaveLength"))   
            {
                if (!typeSet)
                {
                    sb.AppendLine($"{conceptName}.Type = RegularWaveSetType.WaveLength;");
                }
                itemsFrequencyPeriod = "ItemsWaveLength";
                sb.AppendLine($"{conceptName}.ItemsWaveLength.Add(new RegularWaveLengthItem());");
                sb.AppendLine($"{conceptName}.ItemsWaveLength[{addCount}].WaveLength = {regularSetParameters.RegularWaveParameter3.Replace("WaveLength(", "").Replace(")", "")};");
            }
            
            // The first argument becomes Direction, the second Height and the fourth Phase. All
            // are written to the list chosen above at the same index.
            sb.AppendLine($"{conceptName}.{itemsFrequencyPeriod}[{addCount}].Height = {regularSetParameters.RegularWaveParameter2};");
            sb.AppendLine($"{conceptName}.{itemsFrequencyPeriod}[{addCount}].Phase = {regularSetParameters.RegularWaveParameter4};");
            sb.AppendLine($"{conceptName}.{itemsFrequencyPeriod}[{addCount}].Direction = {regularSetParameters.RegularWaveParameter1};");
            Translator.Workspace.RegularWaveSetTranslatedConcept[conceptName] = sb.ToString();
            // The flags change only after the lines are appended, so the current item used the old
            // index.
            typeSet = true;
            addCount++;
            return string.Empty;
        }
        
        private (string RegularWaveParameter1, string RegularWaveParameter2, string RegularWaveParameter3, string RegularWaveParameter4) GetRegularSetParameters(string dataInfo)
        {
            // "RegularWave(a, b, WavePeriod(c), d)" loses its prefix, and TrimEnd drops the final
            // ')'. Splitting on commas then gives "a", " b", " WavePeriod(c)", " d", which are
            // trimmed on return.
            var parameters = dataInfo.Replace("RegularWave(", "").TrimEnd(')').Split(new[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
            
            return (parameters[0].Trim(), parameters[1].Trim(), parameters[2].Trim(), parameters[3].Trim());
        }   
    }
}
