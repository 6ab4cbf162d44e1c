/*
 * Stores the frequency sum and direction difference settings of a second-order sum-frequency
 * concept, after unit translation, in Translator.Workspace.SecondOrderCombinationsDictionary under
 * the concept name plus the setting name. The constructor and both setters emit no script text,
 * and add calls only produce a not-supported note.
 */
namespace GALDALOR.HydroD.HydroD4JsTranslate.HydroD4Concept
{
    public class SecondOrderSumFrequencyCombinations : H4ConceptBase
    {
        public SecondOrderSumFrequencyCombinations() : base()
        {
            LineTranslators.Add(
                "waveFrequencySum",
                TranslateProperty_waveFrequencySum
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

        public string TranslateProperty_waveFrequencySum(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            // A repeated call for the same concept overwrites the earlier value under the same
            // key.
            Translator.Workspace.SecondOrderCombinationsDictionary[conceptName + ".waveFrequencySum"] = UnitTranslator.Translate(dataInfo);
            
            return string.Empty;
        } 
        
        public string TranslateProperty_waveDirectionDifference(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            // Uses the same ".waveDirectionDifference" suffix as the difference-frequency class,
            // so entries of the two are distinguished only by concept name.
            Translator.Workspace.SecondOrderCombinationsDictionary[conceptName + ".waveDirectionDifference"] = UnitTranslator.Translate(dataInfo);
            
            return string.Empty;
        }

        public string TranslateMethod_add(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            // The added combination is dropped from the output; only this note is recorded.
            AddNotSupportedInfo("SecondOrderSumFrequencyCombinations->add", 
                "HydroD always generates the second order wave combinations automatically based on the frequency sum and direction difference settings");
            return string.Empty;
        }
    }
}
