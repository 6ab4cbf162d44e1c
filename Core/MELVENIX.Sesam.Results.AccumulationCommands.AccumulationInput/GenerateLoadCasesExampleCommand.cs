/*
 * Writes a CSV file of example load case definitions for the accumulation input. The rows come
 * from ExamplesHelper.GetExampleLoadCases, the same source the input JSON example uses. This keeps
 * the two examples consistent with each other. The file writing itself is delegated to
 * CsvHelperProxy.
 */
using MELVENIX.Sesam.Results.AccumulationCommands.Helpers;
using MELVENIX.Sesam.Results.Floating.Accumulation;
using McMaster.Extensions.CommandLineUtils;
using Microsoft.Extensions.Logging;
using Sesam.Connector.Interfaces;
using System.ComponentModel.Composition;

namespace MELVENIX.Sesam.Results.AccumulationCommands.AccumulationInput
{
    [Export("GenerateLoadCasesExampleCommand", typeof(ICommand))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class GenerateLoadCasesExampleCommand : BaseAccumulationCommand
    {
        [ImportingConstructor]
        public GenerateLoadCasesExampleCommand(ICommandHostProvider hostProvider)
        {
            Name = "generate-load-cases-example";
            Description = "Creates CSV example for defining load cases data needed for Floating OWT FLS results accumulation.";
            ShowInHelpText = true;

            // Omitting -o writes load-cases-definition-example.csv relative to the working
            // directory.
            var outputFile = GetOutputOption("Full file path for load cases definition CSV example.", 
                "load-cases-definition-example.csv");

            this.OnExecuteAsync(async (ct) =>
            {
                await ExecuteHostedCommandAsync(async () =>
                {
                    await GenerateCsvExample(outputFile.ParsedValue, ct);
                }, hostProvider);
            });
        }

        private async Task GenerateCsvExample(string outputPath, CancellationToken ct)
        {
            var loadCases = ExamplesHelper.GetExampleLoadCases();

            // The explicit type argument fixes the CSV layout to LoadCaseDefinition.
            CsvHelperProxy.SerializeToCsv<LoadCaseDefinition>(outputPath, loadCases);

            WriteToLogAndConsole($"Load cases definition CSV example saved to: '{outputPath}'", LogLevel.Information);
        }
    }
}
