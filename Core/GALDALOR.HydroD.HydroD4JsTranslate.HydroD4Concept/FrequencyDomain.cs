/*
 * Translates a frequency-domain condition. The constructor emits a FrequencyDomainCondition that
 * takes dataInfo verbatim as its first argument, and the two registered water-surface setters copy
 * the direction-set and frequency-set names into assignments. The frequency-set setter also
 * records its value in Translator.Workspace, keyed by the condition name, so other translation
 * steps can look it up.
 */
using System.Text;

namespace GALDALOR.HydroD.HydroD4JsTranslate.HydroD4Concept
{
    public class FrequencyDomain : H4ConceptBase
    {
        public FrequencyDomain()
        {
            LineTranslators.Add("waterSurface().directionSet", this.TranslateProperty_waterSurface_directionSet);
            LineTranslators.Add("waterSurface().frequencySet", this.TranslateProperty_waterSurface_frequencySet);
        }
        public override string TranslateConstructor(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            var sb = new StringBuilder();

            sb.AppendLine($"{conceptName} = new FrequencyDomainCondition({dataInfo}, \"{conceptName}\");");

            return sb.ToString();
        }
        public string TranslateProperty_waterSurface_directionSet(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            var sb = new StringBuilder();

            sb.AppendLine(conceptName + ".DirectionSet = " + dataInfo + ";");

            return sb.ToString();
        }

        public string TranslateProperty_waterSurface_frequencySet(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            // A second call for the same condition overwrites the earlier entry instead of
            // throwing.
            Translator.Workspace.FrequencyDomainToFrequencySetConceptName[conceptName] = dataInfo;

            var sb = new StringBuilder();

            sb.AppendLine(conceptName + ".FrequencySet = " + dataInfo + ";");

            return sb.ToString();
        }
    }
}
