/*
 * Records under the concept name whether the second constructor argument is exactly "true", for
 * Compartment's deckTank translator to look up; no script is emitted.
 */
namespace GALDALOR.HydroD.HydroD4JsTranslate.HydroD4Concept;

public class DeckTank : H4ConceptBase
{
    public override string TranslateConstructor(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
    {
        var parameters = GetParameters(dataInfo);
        var isDeckTank = parameters[1].Trim().Equals("true");
        Translator.Workspace.DeckTankDictionary.Add(conceptName, isDeckTank);
        return string.Empty;
    }
}
