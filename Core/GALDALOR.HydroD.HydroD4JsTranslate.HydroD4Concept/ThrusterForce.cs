/*
 * Reports ThrusterForce as unsupported, giving the unsupported Thruster as the reason, and returns
 * an empty script so nothing is emitted.
 */
namespace GALDALOR.HydroD.HydroD4JsTranslate.HydroD4Concept;

public class ThrusterForce : H4ConceptBase
{
    public override string TranslateConstructor(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
    {
        AddNotSupportedInfo("ThrusterForce", "Used by the unsupported feature: Thruster");
        return (string.Empty);
    }

    public ThrusterForce()
    {
    }
}
