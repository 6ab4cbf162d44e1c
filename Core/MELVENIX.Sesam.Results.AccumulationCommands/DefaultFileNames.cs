/*
 * Default names for files written when the command models are serialized. They are either complete
 * JSON or CSV file names or, for the input file, a bare prefix.
 */
namespace MELVENIX.Sesam.Results.AccumulationCommands;

/// <summary>
/// Default filenames for commands models serializations
/// </summary>
internal static class DefaultFileNames
{
    /// <summary>
    /// Unlike the other entries, this one has no extension and is named as a prefix.
    /// </summary>
    internal const string AccumulationInputFilePrefix = "accumulation-input";
    internal const string AccumulationInputSchema = "accumulation-input-schema.json";
    internal const string AccumulationInputExample = "accumulation-input-example.json";
    internal const string LoadCasesDefinitionExample = "load-cases-definition-example.csv";
    internal const string LoadCasesDefinitionTemplate = "load-cases-definition-template.csv";
}
