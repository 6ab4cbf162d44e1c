/*
 * Writes a sample accumulation input JSON file for a chosen report type and probability mode. It
 * fills a ResultsAccumulationInput with the shared example load cases and serializes it with
 * default options. Those are the same options the accumulate command uses to deserialize, so the
 * output has the structure that command reads back.
 */
using MELVENIX.Sesam.Results.AccumulationCommands.Helpers;
using MELVENIX.Sesam.Results.Floating.Accumulation;
using MELVENIX.Sesam.Results.Floating.Core;
using McMaster.Extensions.CommandLineUtils;
using Microsoft.Extensions.Logging;
using Sesam.Connector.Interfaces;
using System.ComponentModel.Composition;
using System.Text.Json;

namespace MELVENIX.Sesam.Results.AccumulationCommands.AccumulationInput
{
    [Export("GenerateInputExampleCommand", typeof(ICommand))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class GenerateInputExampleCommand : BaseAccumulationCommand
    {
        [ImportingConstructor]
        public GenerateInputExampleCommand(ICommandHostProvider hostProvider)
        {
            Name = "generate-input-example";
            Description = "Creates JSON input file example for Floating OWT FLS results accumulation.";
            ShowInHelpText = true;

            // The report type and probability mode options are parsed before execution, and their
            // values pick which optional fields the example fills.
            var reportType = GetReportTypeOption();
            var probabilityMode = GetProbabilityModeOption();
            // Omitting -o writes accumulation-input-example.json relative to the working
            // directory.
            var outputFile = GetOutputOption("Full file path for accumulation input file example file.", 
                $"accumulation-input-example.json");

            this.OnExecuteAsync(async (ct) =>
            {
                await ExecuteHostedCommandAsync(async () =>
                {
                    await GenerateAccumulationInputExample(reportType.ParsedValue, probabilityMode.ParsedValue, outputFile.ParsedValue, ct);
                }, hostProvider);
            });
        }

        private async Task GenerateAccumulationInputExample(FloatingFlsReportType reportType, ProbabilityMode mode, string outputPath, CancellationToken ct)
        {
            var inputExample = new ResultsAccumulationInput<LoadCaseDefinition>
            {
                FloatingFlsReportType = reportType,
                ProbabilityMode = mode,
                AccumulationTime = mode == ProbabilityMode.AbsoluteOccurrence ? null : 20.0,
                SumProbabilitiesForSelectedOnly = mode == ProbabilityMode.AbsoluteOccurrence ? null : false,
                CapacityFilePath = @"C:\path\to\capacity-model.json",
                LoadCases = ExamplesHelper.GetExampleLoadCases().ToList()
            };

            // Default options keep PascalCase names and write null fields, so in
            // AbsoluteOccurrence mode both optional fields still appear, with a null value.
            var json = JsonSerializer.Serialize(inputExample);
            await File.WriteAllTextAsync(outputPath, json, ct);

            WriteToLogAndConsole($"Accumulation input JSON example saved to: '{outputPath}'", LogLevel.Information);
        }
    }
}
