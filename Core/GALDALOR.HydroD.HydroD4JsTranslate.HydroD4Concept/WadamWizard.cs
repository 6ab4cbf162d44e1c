/*
 * Handles the WadamWizard concept by passing its name to AddNotSupportedInfo and returning an
 * empty string.
 */
namespace GALDALOR.HydroD.HydroD4JsTranslate.HydroD4Concept
{
    public class WadamWizard : H4ConceptBase
    {
        /// <summary>
        /// All four parameters are ignored, so every call gives the same result.
        /// </summary>
        public override string TranslateConstructor(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            AddNotSupportedInfo("WadamWizard", string.Empty);
            return string.Empty;
        }
    }
}
