/*
 * Records the frequency difference and direction difference settings of a second-order
 * difference-frequency concept in Translator.Workspace.SecondOrderCombinationsDictionary. Each
 * value is unit-translated and stored under the concept name plus the setting name. No script is
 * emitted here: the constructor and both setters return empty text, and explicit add calls are
 * only reported as not supported.
 */
namespace GALDALOR.HydroD.HydroD4JsTranslate.HydroD4Concept
{
    public class SecondOrderDifferenceFrequencyCombinations : H4ConceptBase
    {
        public SecondOrderDifferenceFrequencyCombinations() : base()
        {
            LineTranslators.Add(
                "waveFrequencyDifference",
                TranslateProperty_waveFrequencyDifference
            );
            LineTranslators.Add(
                "waveDirectionDifference",
                TranslateProperty_waveDirectionDifference
            );
            LineTranslators.Add(
                "add",
                TranslateMethod_add
            );
        }

        public override string TranslateConstructor(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            return string.Empty;
        }

        public string TranslateProperty_waveFrequencyDifference(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            // Keyed, for example, as "Combos1.waveFrequencyDifference"; a repeated call overwrites
            // the earlier value.
            Translator.Workspace.SecondOrderCombinationsDictionary[conceptName + ".waveFrequencyDifference"] = UnitTranslator.Translate(dataInfo);
            
            return string.Empty;
        } 
        
        public string TranslateProperty_waveDirectionDifference(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            // Same scheme as the frequency setter, with the ".waveDirectionDifference" suffix.
            Translator.Workspace.SecondOrderCombinationsDictionary[conceptName + ".waveDirectionDifference"] = UnitTranslator.Translate(dataInfo);
            
            return string.Empty;
        }

        public string TranslateMethod_add(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            // The explicitly added combination is not carried over; only this note is recorded.
            AddNotSupportedInfo("SecondOrderDifferenceFrequencyCombinations->add", 
              "HydroD always generates the second order wave combinations automatically based on the frequency difference and direction difference settings");
            return string.Empty;
        }
    }
}
