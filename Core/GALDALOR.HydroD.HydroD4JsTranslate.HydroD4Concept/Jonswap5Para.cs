/*
 * Emits a five-parameter JONSWAP spectrum under the workspace water folder, defined by peak
 * period. The arguments are copied verbatim, in order, as Hs, Tp, peakedness, SigmaA and SigmaB.
 */
using System.Text;

namespace GALDALOR.HydroD.HydroD4JsTranslate.HydroD4Concept
{
    public class Jonswap5Para : H4ConceptBase
    {
        public override string TranslateConstructor(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            // Only positions 0 to 4 are read, so the input needs at least five entries, and any
            // extra entries are ignored.
            var parameters = GetParameters(dataInfo);

            var sb = new StringBuilder();
            Translator.Workspace.AppendCreateScripts_Water(sb);

            sb.AppendLine($"{conceptName} = new Jonswap5Spectrum({Translator.Workspace.WaterFolder}, \"{conceptName}\");");
            sb.AppendLine($"{conceptName}.DefinedBy = Jonswap5SpectrumType.Tp;");
            sb.AppendLine($"{conceptName}.Hs = {parameters[0]};");
            sb.AppendLine($"{conceptName}.Tp = {parameters[1]};");
            sb.AppendLine($"{conceptName}.Peakedness = {parameters[2]};");
            sb.AppendLine($"{conceptName}.SigmaA = {parameters[3]};");
            sb.AppendLine($"{conceptName}.SigmaB = {parameters[4]};");

            return sb.ToString();
        }
    }
}
