/*
 * Reads presentation settings straight from the preferences service on every property access, with
 * nothing cached. Fonts and window scale fall back to PreferenceDefaults, and the status list
 * addresses fall back to the application constants.
 */
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;
using GALDALOR.Sesam.Commons.PresentationCore;

namespace GALDALOR.Sesam.Commons.Workbench.UI
{
    public class PresentationPreferences : IPresentationPreferences
    {
        public PresentationPreferences(IPreferencesService preferencesService, IApplicationConstants applicationConstants)
        {
            this.preferencesService = preferencesService;
            this.applicationConstants = applicationConstants;
        }

        readonly IPreferencesService preferencesService;
        readonly IApplicationConstants applicationConstants;

        public string OutputViewFontFamily { get => preferencesService.Get(PreferenceKeys.OutputViewFontFamily, PreferenceDefaults.OutputViewFontFamily); }
        public double OutputViewFontSize { get => preferencesService.Get(PreferenceKeys.OutputViewFontSize, PreferenceDefaults.OutputViewFontSize); }
        public double ShellWindowScale
        {
            get => preferencesService.Get(PreferenceKeys.ShellWindowScale, PreferenceDefaults.ShellWindowScale);
            // Writes straight to the preferences service; this is the only settable property here.
            set => preferencesService.Set(PreferenceKeys.ShellWindowScale, value);
        }

        /// <summary>
        /// The fallback comes from the injected application constants, so each application can
        /// supply its own status list URIs when none is stored.
        /// </summary>
        public string StatusListFeedUri { get => preferencesService.Get(PreferenceKeys.StatusListFeedUri, applicationConstants.StatusListFeedUri); }
        public string StatusListUri { get => preferencesService.Get(PreferenceKeys.StatusListUri, applicationConstants.StatusListUri); }
    }
}
