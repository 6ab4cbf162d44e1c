/*
 * Holds the Python home directory preference, detecting it automatically when nothing is stored
 * and letting the user override it through a directory-path field. Save writes the current value,
 * while Reset clears it in memory only.
 */
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;
using OBBEBEX.Sigma.ApplicationCore;
using System.IO;

namespace GALDALOR.Sesam.Commons.Workbench.UI
{
    public class PythonPreferenceModel : PreferenceModel
    {
        public enum LocalizationKeys
        {
            Title,
            Description,
        }

        public PythonPreferenceModel(IPreferencesService preferencesService, ILocalizationService localizationService)
            : base(preferencesService, localizationService)
        {
            Title = this.GetLocalizedString(LocalizationKeys.Title);
            Description = this.GetLocalizedString(LocalizationKeys.Description);

            var pythonHome = Get(PythonPreferenceKeys.PythonHome, string.Empty);
            if (string.IsNullOrEmpty(pythonHome))
            {
                pythonHome = PythonScriptingService.FindPythonHomeDirectory();
                // A detected path is stored at once, without waiting for Save, but only if the
                // folder exists; a detected path that does not exist is still assigned to
                // PythonHome below, just not stored.
                if (!string.IsNullOrEmpty(pythonHome) && Directory.Exists(pythonHome))
                {
                    Set(PythonPreferenceKeys.PythonHome, pythonHome);
                }
            }
            PythonHome = pythonHome;
        }

        [DirectoryPath]
        public string PythonHome { get; set; }

        /// <summary>
        /// Saving after Reset stores an empty string, so the next construction runs detection
        /// again.
        /// </summary>
        public override void Reset()
        {
            PythonHome = string.Empty;
        }

        public override void Save()
        {
            Set(PythonPreferenceKeys.PythonHome, PythonHome);
        }
    }
}
