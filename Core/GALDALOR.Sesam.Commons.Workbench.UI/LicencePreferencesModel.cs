/*
 * Exposes the licence-dialog preferences for editing: the constructor loads the startup flag
 * (default true) and the used licence keys (default empty) from the preferences service, the flag
 * can then be changed, and Save writes it back. Reset only assigns the defaults to the properties,
 * and nothing reaches the service until Save is called.
 */
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;

namespace GALDALOR.Sesam.Commons.Workbench.UI
{
    public class LicencePreferencesModel : PreferenceModel
    {
        public enum LocalizationKeys
        {
            Title,
            Description,
        }

        public LicencePreferencesModel(IPreferencesService preferencesService, ILocalizationService localizationService)
            : base(preferencesService, localizationService)
        {
            Title = this.GetLocalizedString(LocalizationKeys.Title);
            Description = this.GetLocalizedString(LocalizationKeys.Description);

            // When no entry is stored, these defaults apply, so a fresh profile shows the licences
            // dialog on startup.
            ShowLicencesDialogOnStartup = Get(PreferenceKeys.ShowLicencesDialogOnStartup, true);
            UsedLicenceKeys = Get(PreferenceKeys.UsedLicenceKeys, string.Empty);
        }

        private bool showLicencesDialogOnStartup;
        public bool ShowLicencesDialogOnStartup
        {
            get
            {
                return showLicencesDialogOnStartup;
            }

            set
            {
                SetValue(ref showLicencesDialogOnStartup, value);
            }
        }

        public string UsedLicenceKeys { get; private set; }

        public override void Reset()
        {
            ShowLicencesDialogOnStartup = true;
            UsedLicenceKeys = string.Empty;
        }

        /// <summary>
        /// Writes only the startup flag; UsedLicenceKeys has a private setter and is never written
        /// to the service here.
        /// </summary>
        public override void Save()
        {
            Set(PreferenceKeys.ShowLicencesDialogOnStartup, ShowLicencesDialogOnStartup);
        }
    }
}
