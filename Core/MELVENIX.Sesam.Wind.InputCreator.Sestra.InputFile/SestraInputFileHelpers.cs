/*
 * Fills the four prefix placeholder tags of a Sestra template with the matching prefixes from the
 * prefix model; the writers call it on each template.
 */
namespace MELVENIX.Sesam.Wind.InputCreator.Sestra.InputFile;

internal static class SestraInputFileHelpers
{
    /// <summary>
    /// Each tag is replaced wherever it appears, and a null prefix removes its tag.
    /// </summary>
    internal static string ReplacePrefixes(this string content, SestraInputPrefixesModel prefixes)
    {
        return content.Replace("#....................................................PREFIX#", prefixes.StructurePrefix)
            .Replace("#................................................LOADPREFIX#", prefixes.LoadsPrefix)
            .Replace("#..............................................MATRIXPREFIX#", prefixes.MatrixPrefix)
            .Replace("#.............................................RESULTSPREFIX#", prefixes.ResultsPrefix);

    }
}
