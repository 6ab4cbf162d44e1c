/*
 * Defines the "unit-response" command-line command, which gathers input, FEM, execution and output
 * paths plus node, cross-section, parallelism and output settings, and passes them to the injected
 * IUnitResponseGenerator. The constructor registers every option, and OnValidate checks how the
 * options combine before anything runs. OnExecuteAsync then turns the paths into absolute paths,
 * checks that the FEM files are in the input folder, works out the output formats and awaits
 * GenerateUnitResponses. Exceptions thrown during execution are caught and handed to the command
 * host, if one was imported.
 */
using System.ComponentModel.Composition;
using System.ComponentModel.DataAnnotations;
using System.Text.Json;
using System.Text.Json.Serialization;
using MELVENIX.Sesam.RecTool.UnitResponseGenerator.Options;
using McMaster.Extensions.CommandLineUtils;
using Sesam.Connector.Commands;
using Sesam.Connector.Interfaces;

namespace MELVENIX.Sesam.RecTool.UnitResponseGenerator.CLI;

/// <summary>
/// Exported under the contract name "UnitResponseCommand"; the NonShared policy gives each importer
/// its own instance rather than one shared instance.
/// </summary>
[Export("UnitResponseCommand", typeof(ICommand))]
[PartCreationPolicy(CreationPolicy.NonShared)]
public class UnitResponseCommand : CommandBase
{
    /// <summary>
    /// AllowDefault lets composition succeed without a provider; the property then stays null, the
    /// Host is built from empty strings and the current time, and caught exceptions go unreported.
    /// </summary>
    [Import(AllowDefault = true)]
    public ICommandHostProvider? CommandHostProvider { get; set; }

    [ImportingConstructor]
    public UnitResponseCommand(IUnitResponseGenerator unitResponseGenerator)
    {
        this.Name = "unit-response";
        this.Description = "Computes unit responses using Wadam and Sestra.";
        this.ShowInHelpText = true;

        // Required; the value must name a directory that already exists when the options are
        // parsed.
        CommandOption<string> inputPathOption = this.Option<string>("-i|--input-folder <FOLDER>", "path to the input folder containing Wadam analysis files.", CommandOptionType.SingleValue)
                .IsRequired()
                .Accepts(v => v.ExistingDirectory().LegalFilePath());

        // Parsing only checks that the file exists; that it lies inside the input folder is
        // checked at execution time.
        CommandOption<string> femPathOption = this.Option<string>("-m|--fem-file <FEM_FILE>", "path to the finite element model file *.FEM, which must exist in the input folder.", CommandOptionType.SingleValue)
             .IsRequired()
             .Accepts(v => v.ExistingFile().LegalFilePath());

        CommandOption removeLoadsOption = this.Option("--remove-loads", "removes any load data types from all the FEM files in the input directory after copying them to the execution folder. Dummy hydro pressure and TDLOAD data types are not affected.", CommandOptionType.NoValue);

        // Can be repeated, so "-n 5 -n 12" yields the nodes [5, 12]; each ID must be at least 1.
        CommandOption<int> nodes = this.Option<int>("-n|--nodes <NODES>", "specifies the external node IDs.", CommandOptionType.MultipleValue)
            .Accepts(v => v.Range(1, int.MaxValue));

        CommandOption<int> crossSections = this.Option<int>("-c|--cross-sections <CROSS-SECTIONS>", "specifies the cross-section type IDs. The program will precompute unit-nodal responses required to reconstruct line-load responses for the associated beam members.", CommandOptionType.MultipleValue)
           .Accepts(v => v.Range(1, int.MaxValue));

        CommandOption<string> simaForceFile = this.Option<string>("--nodes-sima-force <FILE>", "path to a SIMA force file for extracting node coordinates and identifying external nodes.", CommandOptionType.SingleValue)
            .Accepts(v => v.ExistingFile().LegalFilePath());

        CommandOption<string> bladedPosFile = this.Option<string>("--nodes-bladed-pos <FILE>", "path to a BLADED .pos file for extracting node coordinates and identifying external nodes.", CommandOptionType.SingleValue)
            .Accepts(v => v.ExistingFile().LegalFilePath());

        CommandOption<string> exePathOption = this.Option<string>("-e|--execute-folder <FOLDER>", "path to the folder where the unit response generator will run.", CommandOptionType.SingleValue)
             .IsRequired()
             .Accepts(v => v.ExistingDirectory().LegalFilePath());

        CommandOption<string> outputPathOption = this.Option<string>("-o|--output-folder <FOLDER>", "path to the folder where the unit response results will be stored.", CommandOptionType.SingleValue)
            .IsRequired()
            .Accepts(v => v.ExistingDirectory().LegalFilePath());
        outputPathOption.DefaultValue = null;

        CommandOption parallelOption = this.Option("-p|--parallel", "enables parallel execution across multiple directories in the execution folder. By default, it runs sequentially in a single directory.", CommandOptionType.NoValue);

        CommandOption formattedOption = this.Option("-f|--formatted", "specifies that output R files should be formatted. By default, they are unformatted.", CommandOptionType.NoValue);

        CommandOption excludeTanksOption = this.Option("--exclude-tanks", "controls whether tanks should be excluded from the simulation, even if defined using HYDTENS data types.", CommandOptionType.NoValue);

        // Accepts 1 to 8 and defaults to 4. It is passed to the generator whether or not
        // --parallel is set.
        CommandOption<int> maxDegreeOfParallelismOption = this.Option<int>("--max-parallel", "defines how many processes can be used for parallel processing.", CommandOptionType.SingleValue).Accepts(v => v.Range(1, 8));

        maxDegreeOfParallelismOption.DefaultValue = 4;

        // Can be repeated; the chosen values are OR-combined into one RunOptions value before the
        // call to the generator.
        CommandOption<RunOptions> runOptions = this.Option<RunOptions>("-r|--run-option", "defines the run options.", CommandOptionType.MultipleValue).Accepts(v => v.Enum<RunOptions>());

        runOptions.DefaultValue = RunOptions.All;

        CommandOption<OutputFormat> outputFormatOptions = this.Option<OutputFormat>("-of|--output-format <FORMAT>", "specifies the output format. Allowed values are 'Sesam' (SIN/SIF) and 'Optimized' (binary .bin). Can be specified multiple times to produce both formats. Defaults to both Sesam and Optimized (Sesam only with --formatted).", CommandOptionType.MultipleValue).Accepts(v => v.Enum<OutputFormat>());

        CommandOption logToConsoleOption = this.Option("--log-to-console", "logs output to console.", CommandOptionType.NoValue);

        // Runs the unit-nodal response checks first and returns only their first failure, so the
        // format check below is reached only when those checks pass.
        this.OnValidate(_ =>
        {
            IEnumerable<ValidationResult> unitResponseValidationResults = InputValidatorHelper.ValidateUnitNodalResponse(
                  [.. runOptions.ParsedValues],
                  [.. nodes.ParsedValues],
                  [.. crossSections.ParsedValues],
                  simaForceFile.ParsedValue,
                  bladedPosFile.ParsedValue
              );

            if (unitResponseValidationResults.Any())
            {
                return unitResponseValidationResults.First();
            }

            // Binary output cannot be combined with formatted output; an omitted --output-format
            // is not checked here, since with --formatted it later defaults to Sesam only.
            if (formattedOption.HasValue() && outputFormatOptions.ParsedValues.Contains(OutputFormat.Optimized))
            {
                return new ValidationResult("Optimized binary output is not supported with formatted (SIF) output. Remove --formatted or use --output-format Sesam.");
            }

            // The null-forgiving operator is needed because ValidationResult.Success is declared
            // as a nullable value.
            return ValidationResult.Success!;
        });

        // The host receives the output folder and the console-logging flag, and the using
        // declaration disposes it when the lambda finishes.
        this.OnExecuteAsync(async _ =>
        {
            using ICommandHost? commandHost = this.CommandHostProvider?.GetCommandHost(outputPathOption.ParsedValue, logToConsoleOption.HasValue());
            try
            {
                // Both paths are made absolute so that relative arguments resolve against the
                // current directory before the containment check.
                string optimizedFemPath = Path.GetFullPath(femPathOption.ParsedValue);
                string optimizedInputPath = Path.GetFullPath(inputPathOption.ParsedValue);
                InputValidatorHelper.AssertFileExistsInDirectory(optimizedFemPath, optimizedInputPath);
                // Besides the user's model, the input folder must also contain a file named
                // WADAM1.FEM.
                InputValidatorHelper.AssertFileExistsInDirectory(Path.Combine(optimizedInputPath, "WADAM1.FEM"), optimizedInputPath);

                // Duplicates are removed so each format is produced once; with no option both
                // formats are requested, or Sesam only with --formatted.
                OutputFormat[] outputFormats = outputFormatOptions.HasValue()
                    ? [.. outputFormatOptions.ParsedValues.Distinct()]
                    : formattedOption.HasValue() ? [OutputFormat.Sesam] : [OutputFormat.Sesam, OutputFormat.Optimized];

                // Paths are resolved again here rather than reusing the variables above. The
                // sequential flag is the inverse of --parallel. Repeated run options are
                // de-duplicated and then OR-ed together, so passing A twice and B once gives A |
                // B. The optional SIMA and BLADED paths become null when those options are absent.
                await unitResponseGenerator.GenerateUnitResponses(
                    Path.GetFullPath(femPathOption.ParsedValue),
                    Path.GetFullPath(inputPathOption.ParsedValue),
                    Path.GetFullPath(exePathOption.ParsedValue),
                    Path.GetFullPath(outputPathOption.ParsedValue),
                    excludeTanksOption.HasValue(),
                    [.. nodes.ParsedValues],
                    [.. crossSections.ParsedValues],
                    new Host(commandHost?.Program ?? string.Empty, commandHost?.Version ?? string.Empty, commandHost?.ReleaseDate ?? DateTime.Now),
                    simaForceFile.HasValue() ? Path.GetFullPath(simaForceFile.ParsedValue) : null,
                    bladedPosFile.HasValue() ? Path.GetFullPath(bladedPosFile.ParsedValue) : null,
                    !parallelOption.HasValue(),
                    formattedOption.HasValue(),
                    maxDegreeOfParallelismOption.ParsedValue,
                    runOptions.ParsedValues.Distinct().Aggregate((co, b) => co | b),
                    removeLoadsOption.HasValue(),
                    outputFormats);
            }
            catch (Exception ex)
            {
                // The exception is handed to the host rather than rethrown; with no host, the task
                // simply completes.
                commandHost?.HandleException(ex);
            }
        });
    }
}
