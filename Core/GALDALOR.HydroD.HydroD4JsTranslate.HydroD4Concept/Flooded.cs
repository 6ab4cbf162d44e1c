/*
 * Records under the concept name whether the second constructor argument is exactly "true"; no
 * script is emitted.
 */
namespace GALDALOR.HydroD.HydroD4JsTranslate.HydroD4Concept;

public class Flooded : H4ConceptBase
{
    public override string TranslateConstructor(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
    {
        var parameters = GetParameters(dataInfo);
        var isFlooded = parameters[1].Trim().Equals("true");
        Translator.HydroModel.FloodedDictionary.Add(conceptName, isFlooded);
        return string.Empty;
    }
}
