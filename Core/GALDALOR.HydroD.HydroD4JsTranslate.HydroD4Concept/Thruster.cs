/*
 * Reports Thruster as unsupported and returns an empty script, so no object is created for it.
 */
namespace GALDALOR.HydroD.HydroD4JsTranslate.HydroD4Concept;

public class Thruster : H4ConceptBase
{
    public override string TranslateConstructor(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
    {
        AddNotSupportedInfo("Thruster", string.Empty);
        return (string.Empty);
    }

    public Thruster()
    {
    }
}
