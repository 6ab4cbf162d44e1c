using System.Reflection;
using System.Text.RegularExpressions;

namespace GALDALOR.HydroD.HydroD4JsTranslate.DeprecatedConcepts;

/// <summary>
/// Renames deprecated constructor calls in script text using every IDeprecatedConceptMapping found
/// in this assembly.
/// </summary>
public static class DeprecatedConceptTranslator
{
    // Discover all mapping types at startup → build a list of instances
    public static IReadOnlyList<IDeprecatedConceptMapping> RegisteredMappings { get; } = DiscoverMappings();

    // Build the regex cache: deprecated name → (Regex, replacement) tuple
    private static readonly IReadOnlyDictionary<string, (Regex Regex, string Replacement)> RegexCache =
        BuildRegexCache();

    // Apply all registered mappings using cached regex
    public static string Translate(string scriptContent)
    {
        // Replacements run in cache order, each on the previous result.
        return RegexCache.Values.Aggregate(scriptContent,
            (current, entry) => entry.Regex.Replace(current, entry.Replacement));
    }

    // Apply all mappings and report which deprecated concepts were found (for logging)
    public static string Translate(string scriptContent, Action<string, string> onDeprecatedConceptFound)
    {
        string result = scriptContent;
        foreach (KeyValuePair<string, (Regex Regex, string Replacement)> kvp in RegexCache)
        {
            // The callback fires once per deprecated name, before its replacement is applied.
            if (kvp.Value.Regex.IsMatch(result))
            {
                onDeprecatedConceptFound(kvp.Key, kvp.Value.Replacement);
                result = kvp.Value.Regex.Replace(result, kvp.Value.Replacement);
            }
        }

        return result;
    }

    // Check whether any deprecated concept is present
    public static bool ContainsDeprecatedConcepts(string scriptContent)
    {
        return RegexCache.Values.Any(entry => entry.Regex.IsMatch(scriptContent));
    }

    // Reflection: find all concrete IDeprecatedConceptMapping implementations
    private static List<IDeprecatedConceptMapping> DiscoverMappings()
    {
        List<IDeprecatedConceptMapping> mappings = new();
        // Every implementing class needs a public parameterless constructor, otherwise
        // CreateInstance throws during static initialisation.
        IEnumerable<Type> types = Assembly.GetExecutingAssembly().GetTypes()
            .Where(t => t.IsClass && !t.IsAbstract && typeof(IDeprecatedConceptMapping).IsAssignableFrom(t));

        foreach (Type type in types)
        {
            if (Activator.CreateInstance(type) is IDeprecatedConceptMapping instance)
            {
                mappings.Add(instance);
            }
        }
        return mappings;
    }

    // Compile and cache all regexes upfront
    private static IReadOnlyDictionary<string, (Regex Regex, string Replacement)> BuildRegexCache()
    {
        Dictionary<string, (Regex Regex, string Replacement)> cache = new();
        foreach (IDeprecatedConceptMapping mapping in RegisteredMappings)
        {
            // Word boundary and the lookahead for "(" restrict matches to whole names used as
            // calls, e.g. "UlsCapacityModel (" but not "MyUlsCapacityModel(" or a bare mention.
            string regexPattern = $@"\b{Regex.Escape(mapping.DeprecatedTypeName)}(?=\s*\()";
            // A later mapping with the same deprecated name overwrites an earlier one.
            cache[mapping.DeprecatedTypeName] = (new Regex(regexPattern), mapping.ReplacementTypeName);
        }
        return cache;
    }
}
