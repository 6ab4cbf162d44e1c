/*
 * Writes a CSV file for defining load cases, built from the LoadCaseDefinition type with no data
 * rows. It shares the option and hosting setup of the other accumulation commands. The output is
 * handed off to CsvHelperProxy, which decides what the empty file contains.
 */
using MELVENIX.Sesam.Results.AccumulationCommands.Helpers;
using MELVENIX.Sesam.Results.Floating.Accumulation;
using McMaster.Extensions.CommandLineUtils;
using Microsoft.Extensions.Logging;
using Sesam.Connector.Commands;
using Sesam.Connector.Interfaces;
using System.ComponentModel.Composition;

namespace MELVENIX.Sesam.Results.AccumulationCommands.AccumulationInput
{
    [Export("GenerateLoadCasesTemplateCommand", typeof(ICommand))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class GenerateLoadCasesTemplateCommand : BaseAccumulationCommand
    {
        [ImportingConstructor]
        public GenerateLoadCasesTemplateCommand(ICommandHostProvider hostProvider)
        {
            Name = "generate-load-cases-template";
            Description = "Creates CSV template for defining load cases data needed for Floating OWT FLS results accumulation.";
            ShowInHelpText = true;

            // Omitting -o writes load-cases-definition-template.csv relative to the working
            // directory.
            var outputFile = GetOutputOption("Full file path for load cases definition CSV template.", 
                "load-cases-definition-template.csv");

            this.OnExecuteAsync(async (ct) =>
            {
                await ExecuteHostedCommandAsync(async () =>
                {
                    // Generation is synchronous, so the async wrapper awaits nothing of its own
                    // here.
                    GenerateCsvTemplate(outputFile.ParsedValue);
                }, hostProvider);
            });
        }

        private void GenerateCsvTemplate(string outputPath)
        {
            // An empty collection means no load case rows are written, and the file's content is
            // determined by CsvHelperProxy for the LoadCaseDefinition type alone.
            CsvHelperProxy.SerializeToCsv<LoadCaseDefinition>(outputPath, []);

            WriteToLogAndConsole($"Load cases definitions CSV template saved to: '{outputPath}'", LogLevel.Information);
        }
    }
}
