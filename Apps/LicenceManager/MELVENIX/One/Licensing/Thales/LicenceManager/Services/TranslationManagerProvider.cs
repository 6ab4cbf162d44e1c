/*
 * Adapts the static TranslationManager to ITranslationProvider; Register installs a new instance
 * as the global TranslationService provider, replacing any earlier one.
 */
namespace MELVENIX.One.Licensing.Thales.LicenceManager.Services
{
    public class TranslationManagerProvider : ITranslationProvider
    {
        public string Translate(string key, params string[] parameters)
        {
            return LicenseManager.Services.TranslationManager.Translate(key, parameters);
        }

        public static void Register()
        {
            TranslationService.TranslationProvider = new TranslationManagerProvider();
        }
    }
}
