namespace MELVENIX.One.Licensing.Thales;

/// <summary>
/// Supplies the texts of the host's current language (the licence manager registers one).
/// </summary>
public interface ITranslationProvider
{
    string Translate(string key, params string[] parameters);
}

/// <summary>
/// Translates the user-facing messages of the licensing client. Without a registered provider the
/// English texts are used.
/// </summary>
public static class TranslationService
{
    private static readonly Dictionary<string, string> English = new()
    {
        ["NetworkServerNotReachablePing"] = "Network server '{0}' is not reachable (ping failed)",
        ["NetworkServerNotReachablePort"] = "Network server '{0}' is not reachable on port {1}",
    };

    public static ITranslationProvider? TranslationProvider { get; set; }

    public static string Translate(string key, params string[] parameters)
    {
        if (TranslationProvider != null)
        {
            return TranslationProvider.Translate(key, parameters);
        }

        return English.TryGetValue(key, out var text) ? string.Format(text, parameters) : key;
    }
}
