/*
 * Marks StabilityWizard as unsupported: its constructor translation records a not-supported note
 * and emits no script text.
 */
namespace GALDALOR.HydroD.HydroD4JsTranslate.HydroD4Concept
{
    public class StabilityWizard : H4ConceptBase
    {
        public override string TranslateConstructor(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            AddNotSupportedInfo("StabilityWizard", string.Empty);
            return string.Empty;
        }
    }
}
