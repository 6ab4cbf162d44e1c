/*
 * Option syntax templates, each written as short switch, "|", long switch, then an angle-bracketed
 * value placeholder. CompactOutput has no placeholder, so it is a bare switch that takes no value.
 */
namespace MELVENIX.Sesam.Results.AccumulationCommands;

/// <summary>
/// This static class contains only dedicated for cli commands options templates. Nothing else.
/// </summary>
internal static class OptionTemplates
{
    internal const string AccumulationTime = "-at|--acctime <AccumulationInYears>";
    internal const string CapacityModel = "-cm|--capmodel <FILE>";
    /// <summary>
    /// This is the only template with no value placeholder, so its presence alone carries the
    /// meaning.
    /// </summary>
    internal const string CompactOutput = "-co|--compact";
    internal const string InputFile = "-i|--input <FILE>";
    internal const string LoadCasesDefinition = "-lcd|--loadcases <FILE>";
    internal const string OutputFile = "-o|--output <FILE>";
    internal const string ProbabilityMode = "-m|--mode <ProbabilityMode>";
    internal const string ReportType = "-t|--type <FlsCheckType>";
    /// <summary>
    /// Unlike CompactOutput, this flag takes an explicit value after the switch.
    /// </summary>
    internal const string UseSelectedOnly = "-so|--useselectedonly <UseSelectedOnlyFlag>";
}
