/*
 * Handles a compartment point constructor by recording a not-supported notice and emitting no
 * script.
 */
namespace GALDALOR.HydroD.HydroD4JsTranslate.HydroD4Concept;

public class CompartmentPoint : H4ConceptBase
{
    public override string TranslateConstructor(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
    {
        AddNotSupportedInfo("CompartmentPoint", "User defined compartment point is not supported. This is in most cases no longer needed since the complete compartment model can always be used");
        return string.Empty;
    }
}
