/*
 * Builds the JSON input file for floating FLS results accumulation from a CSV of load case
 * definitions and command-line options. The constructor registers the options and hooks execution
 * to GenerateAccumulationInput, which runs inside the base class's hosted wrapper so that
 * exceptions reach the command host. That method first checks that a capacity model is given for
 * ElementScreening. It then reads the CSV through CsvHelperProxy, drops the fields that the chosen
 * mode or report type does not use, serializes the result and writes it to the output path or to a
 * timestamped default.
 */
using MELVENIX.Sesam.Results.AccumulationCommands.Helpers;
using MELVENIX.Sesam.Results.Floating.Accumulation;
using MELVENIX.Sesam.Results.Floating.Core;
using McMaster.Extensions.CommandLineUtils;
using Microsoft.Extensions.Logging;
using Sesam.Connector.Interfaces;
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace MELVENIX.Sesam.Results.AccumulationCommands.AccumulationInput;

/// <summary>
/// Exported under a named ICommand contract; NonShared gives every import its own instance, so
/// option state is not shared between uses.
/// </summary>
[Export("GenerateInputCommand", typeof(ICommand))]
[PartCreationPolicy(CreationPolicy.NonShared)]
public class GenerateInputCommand : BaseAccumulationCommand
{
    private const string _accumulationInputFileNamePrefix = "accumulation-input";

    [ImportingConstructor]
    public GenerateInputCommand(
        ICommandHostProvider hostProvider)
    {
        Name = "generate-input";
        Description = "Creates JSON input file for Floating OWT FLS results accumulation. " +
            "Requires load cases definition and accumulation arguments.";
        MakeSuggestionsInErrorMessage = true;
        ShowInHelpText = true;


        var reportType = GetReportTypeOption();
        var probabilityMode = GetProbabilityModeOption();
        var loadCasesDefinitionFile = this.Option<string>("-lcd|--loadcases <FILE>",
                "[Required] Full file path to CSV file with load cases definition.",
                CommandOptionType.SingleValue)
            .IsRequired().Accepts(v => v.ExistingFile().LegalFilePath());
        // The parser cannot tie this option to the report type, so the ElementScreening
        // requirement is enforced later in GenerateAccumulationInput.
        var capacityModelFile = this.Option<string>("-cm|--capmodel <FILE>",
                "[Optional] Full file path for capacity model JSON file. " +
                "Required only for 'ElementScreening' check type.",
                CommandOptionType.SingleValue).Accepts(v => v.ExistingFile().LegalFilePath());
        // Values outside 0 to 1000 are rejected by the parser; when the option is omitted the
        // value is 20.
        var accumulationTimeInYears = this.Option<double>("-at|--acctime <AccumulationInYears>",
                "[Optional] Accumulation time in years. Required for 'RelativeOccurrence' " +
                "of 'Probability' modes.",
                CommandOptionType.SingleValue).Accepts(v => v.Range(0, 1000));
        accumulationTimeInYears.DefaultValue = 20;
        // A NoValue flag is true when present and false otherwise.
        var useSelectedOnly = this.Option<bool>("-so|--useselectedonly <UseSelectedOnlyFlag>",
                "[Optional] Indicates if the probabilities should be summed only for " +
                "selected load cases. Used in 'Relative' and 'Probability' probability modes. " +
                "If 'True', only selected load cases are taken into account when 'OccurrenceFactor' is calculated, and results are accumulated. " +
                "If 'False', all load cases are taken into account in 'OccurrenceFactor' calculation, but not-selected results will not contribute to fatigue life and will not be accumulated.",
                CommandOptionType.NoValue);
        useSelectedOnly.DefaultValue = false;
        // No default file name is passed, so ParsedValue stays null when -o is omitted, and that
        // selects the timestamped path below.
        var outputFile = GetOutputOption(
            "[Optional] Full file path for created accumulation input file.");

        // Option values are read only here, after parsing, so they are not available while the
        // constructor runs.
        this.OnExecuteAsync(async ct =>
        {
            await ExecuteHostedCommandAsync(async () =>
                await GenerateAccumulationInput(
                    reportType.ParsedValue, probabilityMode.ParsedValue, accumulationTimeInYears.ParsedValue,
                    useSelectedOnly.ParsedValue, loadCasesDefinitionFile.ParsedValue,
                    capacityModelFile.ParsedValue, outputFile, ct), hostProvider);
        });
    }

    private async Task GenerateAccumulationInput(FloatingFlsReportType reportType, ProbabilityMode mode,
        double? accumulationYears, bool? useSelectedOnly, string loadCasesDefinitionFile,
        string capacityModelFile, CommandOption<string> outputPathOption, CancellationToken ct)
    {
        // Logs the error and returns without reading the CSV or writing any file.
        if (reportType == FloatingFlsReportType.ElementScreening &&
            string.IsNullOrWhiteSpace(capacityModelFile)) // CapacityFilePath is mandatory for ElementScreening
        {
            WriteToLogAndConsole($"Capacity model file is required for '{reportType}' report type.",
                LogLevel.Error);
            return;
        }

        // The whole CSV is read into a list before the input object is built.
        var lcs = CsvHelperProxy.DeserializeCsvFile<LoadCaseDefinition>(loadCasesDefinitionFile);

        // For AbsoluteOccurrence, AccumulationTime and SumProbabilitiesForSelectedOnly are nulled
        // even when given on the command line, and CapacityFilePath is kept only for
        // ElementScreening, so the JSON carries only the fields that apply.
        ResultsAccumulationInput<LoadCaseDefinition> accumulationInput = new()
        {
            FloatingFlsReportType = reportType,
            ProbabilityMode = mode,
            AccumulationTime = mode == ProbabilityMode.AbsoluteOccurrence ? null : accumulationYears,
            SumProbabilitiesForSelectedOnly = mode == ProbabilityMode.AbsoluteOccurrence ? null : useSelectedOnly,
            CapacityFilePath = reportType == FloatingFlsReportType.ElementScreening ? capacityModelFile : null,
            LoadCases = lcs,
        };

        var output = JsonSerializer.Serialize(accumulationInput);

        // The default name has the form accumulation-input-<ReportType>-yyyy-MM-dd-HH-mm-ss.json
        // in the current directory, built from local time.
        string accInputPath = string.IsNullOrWhiteSpace(outputPathOption.ParsedValue) ?
            Path.Combine(Directory.GetCurrentDirectory(), $"{_accumulationInputFileNamePrefix}-{reportType.ToString()}-{DateTime.Now:yyyy-MM-dd-HH-mm-ss}.json") :
            outputPathOption.ParsedValue;
        // The token lets a cancelled command stop the write; File.WriteAllTextAsync creates the
        // file or replaces an existing one.
        await File.WriteAllTextAsync(accInputPath, output, ct);
        WriteToLogAndConsole($"Accumulation input file saved to: '{accInputPath}'", LogLevel.Information);
    }
}
