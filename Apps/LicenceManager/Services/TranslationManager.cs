/*
 * Resolves translation keys against the application's merged resource dictionaries and swaps the
 * language dictionary at runtime. Translate prefers a ResourceInclude whose source path contains
 * "/Lang/" and otherwise reads the first plain ResourceDictionary. ChangeLanguage sets the current
 * culture, removes that include, and adds one built from the assembly name and the language code,
 * which the next Translate then finds.
 */
using System.Globalization;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml.Styling;

namespace MELVENIX.One.Licensing.Thales.LicenseManager.Services;

public static class TranslationManager
{
    public static string Language { get; private set; } = "en-GB";

    public static string Translate(string key, params string[] parameters)
    {
        var value = "";
        var resourceInclude = Application.Current?.Resources.MergedDictionaries.OfType<ResourceInclude>().FirstOrDefault(x => x.Source?.OriginalString?.Contains("/Lang/") == true);
        if (resourceInclude == null)
        {
            value = Application.Current?.Resources.MergedDictionaries.OfType<ResourceDictionary>().FirstOrDefault()?[key]?.ToString() ?? "";
        }
        else
        {
            value = resourceInclude?.Loaded[key]?.ToString() ?? "";
        }
        // Parameters fill numbered placeholders, so "Checking {0}" with "srv1" gives "Checking
        // srv1". A key that is not found gives an empty string, and the key itself is returned
        // instead.
        value = string.Format(value, parameters);
        return string.IsNullOrEmpty(value) ? key : value;
    }
    public static void ChangeLanguage(string language)
    {
        // The culture is set before any dictionary is touched, so an unknown culture name throws
        // with the resources unchanged.
        CultureInfo.CurrentCulture = new CultureInfo(language);
        Language = language;
        var mergedDictionaries = Application.Current?.Resources.MergedDictionaries;
        var languageResource = mergedDictionaries?.OfType<ResourceInclude>().FirstOrDefault(x => x.Source?.OriginalString?.Contains("/Lang/") == true);
        if(languageResource != null)
        {
            // The old include is removed first so that Translate's "/Lang/" lookup matches only
            // the newly added language.
            mergedDictionaries?.Remove(languageResource);
        }

        if(mergedDictionaries != null)
        {
            var assemblyName = typeof(TranslationManager).Assembly.GetName().Name;
            var uri = $"avares://{assemblyName}/Lang/{language}.axaml";
            mergedDictionaries.Add(new ResourceInclude(new System.Uri(uri))
            {
                Source = new System.Uri(uri)
            });
        }
    }
}
