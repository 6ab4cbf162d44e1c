/*
 * Generates a JSON schema for the accumulation input model with NJsonSchema and writes it to a
 * file. The schema is built by reflection from ResultsAccumulationInput<LoadCaseDefinition>, the
 * same type the accumulate command deserializes. Changes to that model therefore show up here
 * without touching this command.
 */
using MELVENIX.Sesam.Results.Floating.Accumulation;
using McMaster.Extensions.CommandLineUtils;
using Microsoft.Extensions.Logging;
using NJsonSchema;
using Sesam.Connector.Interfaces;
using System.ComponentModel.Composition;

namespace MELVENIX.Sesam.Results.AccumulationCommands.AccumulationInput
{
    [Export("GenerateInputSchemaCommand", typeof(ICommand))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class GenerateInputSchemaCommand : BaseAccumulationCommand
    {
        [ImportingConstructor]
        public GenerateInputSchemaCommand(ICommandHostProvider hostProvider)
        {
            Name = "generate-input-schema";
            Description = "Creates JSON input schema for Floating OWT FLS results accumulation.";
            ShowInHelpText = true;

            var outputFile = GetOutputOption("Full File path for accumulation input JSON schema file.", 
                $"accumulation-input-schema.json");

            this.OnExecuteAsync(async (ct) =>
            {
                await ExecuteHostedCommandAsync(async () =>
                {
                    await GenerateAccumulationInputSchema(outputFile.ParsedValue, ct);
                }, hostProvider);
            });
        }

        private async Task GenerateAccumulationInputSchema(string outputPath, CancellationToken ct)
        {
            // FromType reflects over the model's public properties, and ToJson renders the schema
            // as text.
            var json = JsonSchema.FromType<ResultsAccumulationInput<LoadCaseDefinition>>().ToJson();

            // Any existing file at the path is overwritten.
            await File.WriteAllTextAsync(outputPath, json, ct);

            WriteToLogAndConsole($"Accumulation input JSON schema saved to: '{outputPath}'", LogLevel.Information);
        }
    }
}
