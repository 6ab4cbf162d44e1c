namespace MELVENIX.Sesam.Results.AccumulationCommands;

/// <summary>
/// Various commands descriptions. Contains general commands descriptions, as well as descriptions of some less complex commands,
/// to keep them hiden from any other code.
/// Contains only dedicated for cli commands names and options, as well as their dedicated descriptions, used in cli commands building.
/// </summary>
internal static class CommandDescriptions
{
    /// <summary>
    /// Root help text, kept apart from the per-command texts that follow; each matches a name in
    /// CommandNames.
    /// </summary>
    internal const string AccumulationRoot = "FOWT FLS results accumulation and accumulation input JSON file generation.";

    /// <summary>
    /// One description per subcommand; the input generator's text states both inputs it needs, so
    /// change it if those inputs change.
    /// </summary>
    internal const string Accumulate = "Accumulates FLS results for Floating OWT.";
    internal const string GenerateInput = "Creates JSON input file for Floating OWT FLS results accumulation. Requires load cases definition and accumulation arguments.";
    internal const string GenerateInputSchema = "Creates JSON input schema for Floating OWT FLS results accumulation.";
    internal const string GenerateInputExample = "Creates JSON input file example for Floating OWT FLS results accumulation.";
    internal const string GenerateLoadCasesDefinitionTemplate = "Creates CSV template for defining load cases data needed for Floating OWT FLS results accumulation.";
    internal const string GenerateLoadCasesDefinitionExample = "Creates CSV example for defining load cases data needed for Floating OWT FLS results accumulation.";
}
