/*
 * Exposes the "unit-pressure" subcommand, which checks four required paths and passes them, made
 * absolute, to an injected IUnitPressureGenerator with a Host describing the running program. When
 * a provider was imported, the command host is created from the output folder and the
 * console-logging flag. It supplies the program name, version and release date, and it receives
 * any exception the generator throws.
 */
using Sesam.Connector.Commands;
using Sesam.Connector.Interfaces;
using System.ComponentModel.Composition;
using System.ComponentModel;
using McMaster.Extensions.CommandLineUtils;

namespace MELVENIX.Sesam.RecTool.UnitResponseGenerator.CLI
{
    [Export("UnitPressureCommand", typeof(ICommand))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class UnitPressureCommand : CommandBase
    {
        [Import(AllowDefault = true)]
        public ICommandHostProvider? CommandHostProvider { get; set; }

        [ImportingConstructor]
        public UnitPressureCommand(IUnitPressureGenerator unitPressureGenerator)
        {
            Name = "unit-pressure";
            Description = "Computes unit pressure using Wadam.";
            ShowInHelpText = true;

            // The input, execute and output folders must already exist, and the Wadam file must be
            // an existing file. These checks run before the handler does.
            var inputPathOption = Option<string>("-i|--input-folder <FOLDER>", "path to input folder with Wadam analysis files", CommandOptionType.SingleValue).IsRequired().Accepts(v => v.ExistingDirectory().LegalFilePath());
            var wadamPathOption = Option<string>("-w|--wadam-file <WADAM_FILE>", "path to WADAM1.FEM file", CommandOptionType.SingleValue).IsRequired().Accepts(v => v.ExistingFile().LegalFilePath());
            var exePathOption = Option<string>("-e|--execute-folder <FOLDER>", "path to folder where unit pressure generator will run", CommandOptionType.SingleValue).IsRequired().Accepts(v => v.ExistingDirectory().LegalFilePath());
            var outputPathOption = Option<string>("-o|--output-folder <FOLDER>", "path to output folder with unit pressure results", CommandOptionType.SingleValue).IsRequired().Accepts(v => v.ExistingDirectory().LegalFilePath());
            outputPathOption.DefaultValue = null; // required option does not accept default value

            var logToConsoleOption = Option("--log-to-console", "logs output to console.", CommandOptionType.NoValue);

            this.OnExecuteAsync(async _ =>
            {
                // ParsedValue is set here because the option is required and checked, and the host
                // is disposed when the handler returns.
                using var commandHost = CommandHostProvider?.GetCommandHost(outputPathOption.ParsedValue!, logToConsoleOption.HasValue());
                try
                {
                    var wadamFilePath = Path.GetFullPath(wadamPathOption.ParsedValue!);
                    await unitPressureGenerator.GenerateUnitPressure(Path.GetFullPath(wadamFilePath), Path.GetFullPath(inputPathOption.ParsedValue!), Path.GetFullPath(exePathOption.ParsedValue!), Path.GetFullPath(outputPathOption.ParsedValue!),
                        new Host(commandHost?.Program ?? string.Empty, commandHost?.Version ?? string.Empty, commandHost?.ReleaseDate ?? DateTime.Now));
                }
                catch (Exception ex)
                {
                    // The exception is handed to the host and not rethrown, so the handler still
                    // completes normally.
                    commandHost?.HandleException(ex);
                }
            });
        }
    }
}
