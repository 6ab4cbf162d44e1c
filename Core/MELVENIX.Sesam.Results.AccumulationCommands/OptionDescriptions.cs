/*
 * Help texts for the command-line options. Each is tagged "[Optional]" or "[Required]" by string
 * concatenation at compile time. The input-file text is declared once and used for both an
 * optional and a required variant, so one option can carry either tag. The example, schema and
 * template path texts have no tag.
 */
namespace MELVENIX.Sesam.Results.AccumulationCommands;

/// <summary>
/// This static class contains only dedicated for cli commands options descriptions. Nothing else.
/// Everything else is in CommandDescriptions class
/// </summary>
internal static class OptionDescriptions
{
    /// <summary>
    /// These two tags stay private and only appear as prefixes in the public texts.
    /// </summary>
    private const string Optional = "[Optional]";
    private const string Required = "[Required]";

    private const string AccumulationInputFile = "Full file path for created accumulation input file.";
    /// <summary>
    /// The text becomes "[Optional] Full file path for created accumulation input file.", because
    /// the separating space is added here and not stored in either part.
    /// </summary>
    internal const string OptionalAccumulationInputFile = Optional + " " + AccumulationInputFile;
    internal const string RequiredAccumulationInputFile = Required + " " + AccumulationInputFile;

    internal const string AccumulationInputExample = "Full file path for accumulation input file example file.";
    internal const string AccumulationInputSchema = "Full File path for accumulation input JSON schema file.";

    /// <summary>
    /// In this and the following texts the leading space is written inside the literal instead of
    /// being joined separately.
    /// </summary>
    internal const string AccumulatedResultsFile = Optional + " Full file path for serialized accumulated results.";

    /// <summary>
    /// The option is tagged optional although the text says two probability modes require it. This
    /// class only states that rule and does not check it.
    /// </summary>
    internal const string AccumulationTime = Optional + " Accumulation time in years. Required for 'RelativeOccurrence' of 'Probability' modes.";

    internal const string CapacityModel = Optional + " Full file path for capacity model JSON file. Required only for 'ElementScreening' check type.";

    internal const string CompactOutput = Optional + " Indicates if the output should be compacted - ignore WorstLoadCase property.";

    internal const string LoadCasesDefinitionExample = "Full file path for load cases definition CSV example.";
    internal const string LoadCasesDefinitionFile = Required + " Full file path to CSV file with load cases definition.";
    internal const string LoadCasesDefinitionTemplate = "Full file path for load cases definition CSV template.";

    internal const string ProbabilityMode = Required + " Mode of calculating the occurence factor.";

    internal const string ReportType = Required + " Type of floating FLS results check.";

    /// <summary>
    /// The text is built from three joined literals. The trailing space on each of the first two
    /// keeps the sentences apart in the final help text.
    /// </summary>
    internal const string UseSelectedOnly = Optional + " Indicates if the probabilities should be summed only for selected load cases. Used in 'Relative' and 'Probability' probability modes. "
        + "If 'True', only selected load cases are taken into account when 'OccurrenceFactor' is calculated, and results are accumulated. "
        + "If 'False', all load cases are taken into account in 'OccurrenceFactor' calculation, but not-selected results will not contribute to fatigue life and will not be accumulated.";
}
