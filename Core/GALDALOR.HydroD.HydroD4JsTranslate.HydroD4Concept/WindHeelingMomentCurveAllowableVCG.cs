/*
 * Reports AllowableVCG curves as unsupported and emits no script, so the translation drops them.
 */
namespace GALDALOR.HydroD.HydroD4JsTranslate.HydroD4Concept
{
    public class WindHeelingMomentCurveAllowableVCG : H4ConceptBase
    {
        public WindHeelingMomentCurveAllowableVCG() { }
        public override string TranslateConstructor(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            AddNotSupportedInfo("WindHeelingMomentCurveAllowableVCG", "Used by the unsupported feature: AllowableVCGAnalysis");
            return string.Empty;
        }
    }
}
