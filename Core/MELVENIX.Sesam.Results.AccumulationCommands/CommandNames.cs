/*
 * Literal command-line names for the seven accumulation commands. CommandDescriptions covers the
 * same seven commands, though its constant names differ in places, e.g. Accumulate here is
 * AccumulateResults.
 */
namespace MELVENIX.Sesam.Results.AccumulationCommands;

/// <summary>
/// CLI commands names.
/// </summary>
internal static class CommandNames
{
    internal const string AccumulationRoot = "accumulation";
    internal const string AccumulateResults = "accumulate";
    internal const string GenerateInput = "generate-input";
    internal const string GenerateInputSchema = "generate-input-schema";
    internal const string GenerateInputExample = "generate-input-example";
    /// <summary>
    /// The typed names say "load-cases" while the constant names say "LoadCasesDefinition", so a
    /// search for one will not find the other.
    /// </summary>
    internal const string GenerateLoadCasesDefinitionTemplate = "generate-load-cases-template";
    internal const string GenerateLoadCasesDefinitionExample = "generate-load-cases-example";
}
