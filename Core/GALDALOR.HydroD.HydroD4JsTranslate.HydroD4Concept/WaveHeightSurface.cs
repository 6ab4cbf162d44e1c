/*
 * Translates a WaveHeightSurface in two steps. The constructor writes the period and heading axes
 * and resets a shared counter, and each following set call fills the next grid cell in call order.
 * The counts and the counter are static, so only one surface is in progress at a time, and its set
 * lines must come right after its constructor.
 */
using System.Text;

namespace GALDALOR.HydroD.HydroD4JsTranslate.HydroD4Concept
{
    public class WaveHeightSurface : H4ConceptBase
    {
        /// <summary>
        /// These are written by TranslateConstructor and read by later set calls, so they always
        /// describe the surface constructed most recently.
        /// </summary>
        public static int NumberOfWavePeriods;
        public static int NumberOfWaveHeadings;
        public static int ItemIndex;

        public WaveHeightSurface()
        {
            LineTranslators.Add("set", TranslateMethod_set);
        }

        public override string TranslateConstructor(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            string[] parameters = GetParameters(dataInfo);

            StringBuilder sb = new();

            Translator.Workspace.AppendCreateScripts_Water(sb);

            sb.AppendLine($@"{conceptName} = new WaveHeightSurface({Translator.Workspace.WaterFolder}, ""{conceptName}"");");
            sb.AppendLine($@"{conceptName}.FirstWavePeriod = {parameters[0]};");
            sb.AppendLine($@"{conceptName}.WavePeriodStep = {parameters[1]};");
            sb.AppendLine($@"{conceptName}.NumberOfWavePeriods = {parameters[2]};");
            sb.AppendLine($@"{conceptName}.FirstWaveHeading = {parameters[3]};");
            sb.AppendLine($@"{conceptName}.WaveHeadingStep = {parameters[4]};");
            sb.AppendLine($@"{conceptName}.NumberOfWaveHeadings = {parameters[5]};");

            // The counts must be plain integers, because int.Parse throws otherwise.
            NumberOfWavePeriods = int.Parse(parameters[2]);
            NumberOfWaveHeadings = int.Parse(parameters[5]);

            ItemIndex = 0;
            return sb.ToString();
        }

        public string TranslateMethod_set(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            string[] parameters = GetParameters(dataInfo);

            StringBuilder sb = new();

            // Cells fill row by row: with 3 headings, ItemIndex 4 gives Items[1][1]. A heading
            // count of zero makes the division throw DivideByZeroException.
            int waveHeadingIndex = ItemIndex / NumberOfWaveHeadings;
            int wavePeriodIndex = ItemIndex % NumberOfWaveHeadings;

            // Only the third set argument is written, and the cell position comes purely from call
            // order.
            sb.AppendLine($@"{conceptName}.Items[{waveHeadingIndex}][{wavePeriodIndex}] = {parameters[2]};");
            ItemIndex++;

            return sb.ToString();
        }
    }
}
