/*
 * Runs unit-response generation from a JSON settings file. The file named by -i is read and
 * deserialized into UnitResponseGeneratorOptions, then checked against its data annotations. Next
 * the FEM file and WADAM1.FEM are checked, and absolute paths plus the settings go to the injected
 * generator. Parse and validation failures are printed to the command's error stream and the
 * command returns; later exceptions go to the host, or are dropped when no host was imported.
 */
namespace MELVENIX.Sesam.RecTool.UnitResponseGenerator.CLI;

using System.ComponentModel.Composition;
using System.ComponentModel.DataAnnotations;
using System.Text.Json;
using System.Text.Json.Serialization;
using MELVENIX.Sesam.RecTool.UnitResponseGenerator.Options;
using McMaster.Extensions.CommandLineUtils;
using global::Sesam.Connector.Commands;
using global::Sesam.Connector.Interfaces;

/// <summary>
/// Same MEF contract pattern as the command-line variant, but settings come from a JSON file
/// instead of options.
/// </summary>
[Export("UnitResponseJsonCommand", typeof(ICommand))]
[PartCreationPolicy(CreationPolicy.NonShared)]
public class UnitResponseJsonCommand : CommandBase
{
    [Import(AllowDefault = true)]
    public ICommandHostProvider? CommandHostProvider { get; set; }

    [ImportingConstructor]
    public UnitResponseJsonCommand(IUnitResponseGenerator unitResponseGenerator)
    {
        this.Name = "unit-response-json";
        this.Description = "Computes unit responses using Wadam and Sestra.";
        this.ShowInHelpText = true;

        CommandOption<string> inputFile = this.Option<string>("-i|--input <FILE>", "path to input file", CommandOptionType.SingleValue)
            .IsRequired()
            .Accepts(v => v.ExistingFile().LegalFilePath());

        CommandOption logToConsoleOption = this.Option("--log-to-console", "logs output to console.", CommandOptionType.NoValue);

        // The cancellation token reaches only the file read, not the generation call.
        this.OnExecuteAsync(async ct =>
        {
            UnitResponseGeneratorOptions? options;
            try
            {
                // Enums are read from their names through JsonStringEnumConverter; a literal JSON
                // null yields null rather than throwing.
                options = JsonSerializer.Deserialize<UnitResponseGeneratorOptions>(
                    await File.ReadAllTextAsync(inputFile.ParsedValue, ct), new JsonSerializerOptions()
                    {
                        Converters = { new JsonStringEnumConverter() }
                    });
                if (options == null)
                {
                    this.Error.WriteLine("- invalid " + inputFile.ParsedValue);
                    return;
                }
            }
            catch (Exception ex)
            {
                // This catch covers both an unreadable file and malformed JSON; the command
                // returns without running anything.
                this.Error.WriteLine("Failed to parse input json file. Message: " + ex.Message + ".");
                return;
            }

            List<ValidationResult> validationResults = [];
            // The context carries no service provider or items, so only attribute rules on the
            // options object itself apply.
            ValidationContext validationContext = new(options, null, null);
            // Passing true validates all properties, not just Required ones, and every message is
            // printed before returning.
            if (!Validator.TryValidateObject(options, validationContext, validationResults, true))
            {
                foreach (ValidationResult validationResult in validationResults)
                {
                    this.Error.WriteLine("- " + validationResult.ErrorMessage);
                }

                return;
            }

            // Raw values are kept here for the existence checks; absolute forms are built
            // separately for the generator.
            string femPath = options.FemPath;
            string inputPath = options.InputPath;

            using ICommandHost? commandHost = this.CommandHostProvider?.GetCommandHost(options.OutputPath, logToConsoleOption.HasValue());
            // The host is opened only after validation passes and is keyed to the output folder
            // from the file, so earlier failures never reach it.
            try
            {
                // Unlike the option-based command, these checks receive the raw paths from the
                // file rather than absolute ones.
                InputValidatorHelper.AssertFileExistsInDirectory(femPath, inputPath);
                InputValidatorHelper.AssertFileExistsInDirectory(Path.Combine(inputPath, "WADAM1.FEM"), inputPath);

                // Missing node or cross-section lists become empty arrays. IsParallel is negated
                // into the sequential flag. Unlike the option-based command, the SIMA and BLADED
                // paths are passed as written. Output formats are passed through without the Sesam
                // or Optimized defaulting. A missing RunOptions list falls back to All; otherwise,
                // distinct values are OR-combined.
                await unitResponseGenerator.GenerateUnitResponses(
                    Path.GetFullPath(options.FemPath),
                    Path.GetFullPath(options.InputPath),
                    Path.GetFullPath(options.ExecutePath),
                    Path.GetFullPath(options.OutputPath),
                    options.ExcludeTanks,
                    options.Nodes ?? [],
                    options.CrossSectionTypes ?? [],
                    new Host(commandHost?.Program ?? string.Empty, commandHost?.Version ?? string.Empty, commandHost?.ReleaseDate ?? DateTime.Now),
                    options.SimaForcePath,
                    options.BladedPosPath,
                    !options.IsParallel,
                    options.IsFormatted,
                    options.MaxDegreeOfParallelism,
                    options.RunOptions?.Distinct().Aggregate((a, b) => a | b) ?? RunOptions.All,
                    options.RemoveLoads,
                    options.OutputFormats);
            }
            catch (Exception ex)
            {
                // With no host imported, the exception is dropped and the command still completes
                // normally.
                commandHost?.HandleException(ex);
            }
        });
    }
}
