/*
 * Reads a JSON accumulation input file, validates it, asks the floating results provider to
 * accumulate FLS results, and writes them as an indented JSON array. Control runs from the
 * constructor's execute handler to AccumulateResultsAsync, which deserializes and validates the
 * input before calling the provider. If the input is null or invalid, the command stops without
 * writing a file. Provider errors are logged, and the results are serialized through a custom
 * write-only converter whose compact flag comes from the command line.
 */
using MELVENIX.Sesam.Results.Floating.Accumulation;
using MELVENIX.Sesam.Results.Floating.Core;
using McMaster.Extensions.CommandLineUtils;
using Microsoft.Extensions.Logging;
using Sesam.Connector.Interfaces;
using System.ComponentModel.Composition;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace MELVENIX.Sesam.Results.AccumulationCommands.Accumulate
{
    /// <summary>
    /// Write-only converter for one accumulated result. The top-level keys "WorstLoadCase",
    /// "CheckPoint" and "Fatigue" are written verbatim, so the camelCase naming policy in the
    /// options does not rename them. The nested values it serializes do get camelCase names.
    /// </summary>
    public sealed class AccumulatedResultsSerializer<TLoadCase>(bool exportCompactResults) : JsonConverter<IAccumulatedResults<TLoadCase>> where TLoadCase : ILoadCase
    {
        public override IAccumulatedResults<TLoadCase>? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            // Results are only ever written, so deserializing through this converter throws.
            throw new NotSupportedException();
        }

        public override void Write(Utf8JsonWriter writer, IAccumulatedResults<TLoadCase> value, JsonSerializerOptions options)
        {
            writer.WriteStartObject();

            // In compact mode the WorstLoadCase key is left out entirely rather than written as
            // null.
            if (!exportCompactResults)
            {
                writer.WritePropertyName("WorstLoadCase");
                // The same options are passed on so that nested objects keep the naming policy and
                // null handling chosen in SerializeResults.
                JsonSerializer.Serialize(writer, value.WorstLoadCase, options);
            }

            writer.WritePropertyName("CheckPoint");
            JsonSerializer.Serialize(writer, value.CheckPoint, options);

            writer.WritePropertyName("Fatigue");
            JsonSerializer.Serialize(writer, value.Fatigue, options);

            writer.WriteEndObject();
        }
    }


    /// <summary>
    /// The contract name must match the Import name in AccumulationRootCommand. NonShared gives
    /// each importer its own instance.
    /// </summary>
    [Export("AccumulateFloatingFlsResultsCommand", typeof(ICommand))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class AccumulateFloatingFlsResultsCommand : BaseAccumulationCommand
    {
        [ImportingConstructor]
        public AccumulateFloatingFlsResultsCommand(
            IFloatingResultsProvider floatingResultsProvider,
            ICommandHostProvider hostProvider)
        {
            Name = "accumulate";
            Description = "Accumulates FLS results for Floating OWT.";
            ShowInHelpText = true;

            // Accepts rejects a path that does not name an existing file, so the check happens
            // before the execute handler runs.
            var inputFile = this.Option<string>("-i|--input <FILE>", "[Required] Full file path for created accumulation input file.", CommandOptionType.SingleValue)
                .IsRequired()
                .Accepts(v => v.ExistingFile().LegalFilePath());
            // A null default leaves the value empty when the option is omitted, and
            // AccumulateResultsAsync then builds a timestamped path.
            var outputFile = GetOutputOption("[Optional] Full file path for serialized accumulated results.", null);

            // A NoValue option parses to true only when the flag is present, so results are
            // written in full unless -co is given.
            var compactResults = this.Option<bool>("-co|--compact", "[Optional] Indicates if the output should be compacted - ignore WorstLoadCase property.", CommandOptionType.NoValue);
            compactResults.DefaultValue = false;

            this.OnExecuteAsync(async (ct) =>
            {
                await ExecuteHostedCommandAsync(async () =>
                {
                    await AccumulateResultsAsync(inputFile, outputFile, compactResults, floatingResultsProvider, ct);
                }, hostProvider);
            });
        }

        private async Task AccumulateResultsAsync(
            CommandOption<string> inputFile,
            CommandOption<string> outputFile,
            CommandOption<bool> compactOutput,
            IFloatingResultsProvider floatingResultsProvider,
            CancellationToken ct)
        {
            // Uses default options, which match property names case-sensitively. The
            // generate-input-example command writes with the same defaults, so its output can be
            // read back here. Malformed JSON throws, while the literal null yields null and is
            // caught by the validity check.
            var accumulationInput = JsonSerializer.Deserialize<ResultsAccumulationInput<LoadCaseDefinition>>(
                await File.ReadAllTextAsync(inputFile.ParsedValue, ct));

            // Returning here ends the command with the errors logged and no output file written.
            if (!await IsAccumulationInputValid(accumulationInput))
            {
                return;
            }

            (var accumulatedResults, var errors) = await floatingResultsProvider.GetAccumulatedResultsAsync(accumulationInput);

            // Without -o, the file goes to the working directory as accumulation-results-{report
            // type}-{local time as yyyy-MM-dd-HH-mm-ss}.json. The null-forgiving operator holds
            // because a null input already returned above.
            var outputPath = !string.IsNullOrWhiteSpace(outputFile.ParsedValue)
                ? outputFile.ParsedValue
                : Path.Combine(Directory.GetCurrentDirectory(), $"accumulation-results-{accumulationInput!.FloatingFlsReportType.ToString()}-{DateTime.Now:yyyy-MM-dd-HH-mm-ss}.json");

            // Errors are reported but do not stop serialization, so whatever results the provider
            // did return are still written.
            await PrintOutErrors("Error occured during the accumulation", errors, LogLevel.Error);

            await SerializeResults(outputPath, compactOutput.ParsedValue, accumulatedResults, ct);
        }

        private async Task<bool> IsAccumulationInputValid(ResultsAccumulationInput<LoadCaseDefinition>? accumulationInput)
        {
            if (accumulationInput == null)
            {
                WriteToLogAndConsole("Failed to deserialize accumulation input model.", LogLevel.Error);
                return false;
            }

            // validateAllProperties makes TryValidateObject check every data-annotation attribute,
            // not only Required. It still does not descend into nested objects or the load case
            // list.
            List<System.ComponentModel.DataAnnotations.ValidationResult> results = [];
            var context = new System.ComponentModel.DataAnnotations.ValidationContext(accumulationInput, serviceProvider: null, items: null);
            if (!System.ComponentModel.DataAnnotations.Validator.TryValidateObject(accumulationInput, context, results, validateAllProperties: true))
            {
                await PrintOutErrors("Accumulation input validation failed:", results.Select(m => m.ErrorMessage), LogLevel.Error);
                return false;
            }
            return true;
        }

        private async Task SerializeResults<TLoadCase>(string outputFilePath, bool compactSerialization, IList<IAccumulatedResults<TLoadCase>> accumulatedResults, CancellationToken ct) where TLoadCase : ILoadCase
        {
            // An empty list only produces a warning; the file is still written and holds an empty
            // JSON array.
            if (accumulatedResults.Count < 1)
            {
                WriteToLogAndConsole($"No results to serialize.", LogLevel.Warning);
            }

            // Null properties are omitted and nested names are camelCased. The converter controls
            // the shape of each list element.
            JsonSerializerOptions jsonOptions = new()
            {
                WriteIndented = true,
                IgnoreNullValues = true,
                Converters = { new AccumulatedResultsSerializer<TLoadCase>(compactSerialization) },
                PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
            };

            var serializedResults = JsonSerializer.Serialize(accumulatedResults, jsonOptions);
            // An existing file at the path is replaced, so the output always holds a single JSON
            // array.
            await File.WriteAllLinesAsync(outputFilePath, [serializedResults], ct);

            WriteToLogAndConsole($"Accumulated results serialized to: '{outputFilePath}'", LogLevel.Information);
        }
    }


    /// <summary>
    /// Provider is separated as dependency for accumulate FLS results command so that it can be decoupled when running in other context.
    /// Better separation of concerns while at the same time proper for Workflow service collection exports.
    /// </summary>
    [Export(typeof(IFloatingResultsProvider))]
    public class InjectableFloatingResultsProvider : FloatingResultsProvider
    {
        [ImportingConstructor]
        public InjectableFloatingResultsProvider() : base(null, null)
        {
        }
    }
}
