/*
 * Turns a stochastic sea state concept into script text that creates a SeaState and sets
 * spreading, duration, wave-height surface and directional spectrum items. The constructor output
 * writes the water setup first, then the SeaState line, and it resets a static spectrum counter.
 * Each addDirectionalSpectrum call then appends one SpectrumItem at the next index. The
 * mainHeading property produces only a not-supported note.
 */
using System.Text;

namespace GALDALOR.HydroD.HydroD4JsTranslate.HydroD4Concept
{
    public class StochasticSeaState : H4ConceptBase
    {
        /// <summary>
        /// Static, so all instances share one counter. It stays correct only if each sea state's
        /// TranslateConstructor runs before its own addDirectionalSpectrum calls.
        /// </summary>
        private static int SpectrumItemIndex = 0;

        public StochasticSeaState()
        {
            LineTranslators.Add("spreading", TranslateProperty_spreading);
            LineTranslators.Add("mainHeading", TranslateProperty_mainHeading);
            LineTranslators.Add("duration", TranslateProperty_duration);
            LineTranslators.Add("waveHeightEvaluator", TranslateProperty_waveHeightEvaluator);
            LineTranslators.Add("setNoWaveHeightEvaluator", TranslateMethod_setNoWaveHeightEvaluator);
            LineTranslators.Add("setNoSpreading", TranslateMethod_setNoSpreading);
            LineTranslators.Add("addDirectionalSpectrum", TranslateMethod_addDirectionalSpectrum);
        }

        public override string TranslateConstructor(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            var sb = new StringBuilder();
            // The water create scripts are written into the same builder ahead of the SeaState
            // line.
            Translator.Workspace.AppendCreateScripts_Water(sb);
            sb.AppendLine($"{conceptName} = new SeaState({dataInfo}, \"{conceptName}\");");
            // Restarts numbering so this sea state's first spectrum item is written to index 0.
            SpectrumItemIndex = 0;
            return sb.ToString();
        }

        public string TranslateProperty_spreading(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            var sb = new StringBuilder();
            sb.AppendLine($"{conceptName}.UseSpreading = true;");
            sb.AppendLine($"{conceptName}.SpreadingFunction = {dataInfo};");
            return sb.ToString();
        }

        public string TranslateProperty_mainHeading(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            AddNotSupportedInfo("SeaState->mainHeading()", "There is no need to set a main heading. It will have no impact on the results.");
            return string.Empty;
        }

        public string TranslateProperty_duration(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            var sb = new StringBuilder();
            // Appends an hour unit to the raw value; dataInfo 3 emits Duration = 3 h;.
            sb.AppendLine($"{conceptName}.Duration = {dataInfo} h;");
            return sb.ToString();
        }

        public string TranslateProperty_waveHeightEvaluator(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            var sb = new StringBuilder();
            sb.AppendLine($"{conceptName}.UseWaveHeightSurface = true;");
            sb.AppendLine($"{conceptName}.WaveHeightSurface = {dataInfo};");
            return sb.ToString();
        }

        public string TranslateMethod_setNoWaveHeightEvaluator(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            StringBuilder sb = new();
            string line = $"{conceptName}.UseWaveHeightSurface = false;";
            sb.AppendLine(line);

            return sb.ToString();
        }

        public string TranslateMethod_setNoSpreading(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            StringBuilder sb = new();

            string line = $"{conceptName}.UseSpreading = false;";
            sb.AppendLine(line);

            return sb.ToString();
        }

        public string TranslateMethod_addDirectionalSpectrum(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            // The first two parameter entries are used as start heading and spectrum, so dataInfo
            // must yield at least two.
            var parameters = GetParameters(dataInfo);

            var sb = new StringBuilder();

            sb.AppendLine($"{conceptName}.SpectrumItems.Add(new SpectrumItem());");
            sb.AppendLine($"{conceptName}.SpectrumItems[{SpectrumItemIndex}].StartHeading = {parameters[0]};");
            sb.AppendLine($"{conceptName}.SpectrumItems[{SpectrumItemIndex}].Spectrum = {parameters[1]};");

            // The counter tracks the Add lines emitted so far: calls one and two write indices 0
            // and 1, matching the list positions the script builds.
            SpectrumItemIndex++;

            return sb.ToString();
        }
    }
}
