/*
 * Records a limitation note saying a separate Wasim Fourier activity cannot be translated, and
 * emits no script line for it.
 */
namespace GALDALOR.HydroD.HydroD4JsTranslate.HydroD4Concept
{
    public class WasimFourierActivity : H4ConceptBase
    {
        private const string LimitationMessageForWasimFourierActivity = @"Translation of a separate Wasim Fourier activity is not supported. In the new version, Wasim solve analyses
                                                                        can be multi-selected to start Postresp. Note that if the selected analyses have different velocities, the
                                                                        same frequency domain condition is required for the analyses.";

        public override string TranslateConstructor(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            AddLimitationInfo("WasimFourierActivity", LimitationMessageForWasimFourierActivity);
            // Returning an empty string keeps any script for this concept out of the output, so
            // only the note reaches the user.
            return string.Empty;
        }
    }

}
