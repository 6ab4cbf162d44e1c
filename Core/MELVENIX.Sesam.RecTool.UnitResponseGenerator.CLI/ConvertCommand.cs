/*
 * Registers the "convert" subcommand, which hands each SIN input path to an injected
 * IPrecomputeDatabaseConverter along with an output folder and format. The constructor only
 * declares options and an async handler. At run time the handler gets an optional command host,
 * converts the inputs one by one, and passes any exception to that host.
 */
using Sesam.Connector.Commands;
using Sesam.Connector.Interfaces;
using McMaster.Extensions.CommandLineUtils;
using System.ComponentModel.Composition;
using System.ComponentModel;

namespace MELVENIX.Sesam.RecTool.UnitResponseGenerator.CLI
{
    /// <summary>
    /// The contract name lets PrecomputationCommand import this command by name, and NonShared
    /// gives each import its own instance.
    /// </summary>
    [Export("ConvertCommand", typeof(ICommand))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class ConvertCommand : CommandBase
    {
        /// <summary>
        /// AllowDefault leaves this null when no provider is exported, which is why every use goes
        /// through ?.
        /// </summary>
        [Import(AllowDefault = true)]
        public ICommandHostProvider? CommandHostProvider { get; set; }

        [ImportingConstructor]
        public ConvertCommand(IPrecomputeDatabaseConverter precomputeFileConverter)
        {
            Name = "convert";
            Description = "Converts one or multiple SIN precomputed database files to optimized binary format.";
            ShowInHelpText = true;

            var inputPathOption = Option<string>("-i|--input-file <FILE>", "Path to input SIN file. Wildcards are allowed (e.g. *.SIN). Can be specified multiple times.", CommandOptionType.MultipleValue).IsRequired();
            var outputPathOption = Option<string>("-o|--output-folder <FOLDER>", "Path to folder where output files will be generated.", CommandOptionType.SingleValue).IsRequired().Accepts(v => v.ExistingDirectory().LegalFilePath());
            outputPathOption.DefaultValue = null; // required option does not accept default value

            // Values("MMF") rejects any other value, so MMF is the only format accepted.
            var fileFormatOption = Option<string>("-f|--file-format <FILE_FORMAT>", "specifies the file format to convert to. Supported formats are: 'MMF'.", CommandOptionType.SingleValue).IsRequired().Accepts(v => v.Values("MMF"));
            fileFormatOption.ShowInHelpText = false;
            fileFormatOption.DefaultValue = "MMF"; // default file format

            var logToConsoleOption = Option("--log-to-console", "logs output to console.", CommandOptionType.NoValue);

            this.OnExecuteAsync(async _ =>
            {
                // The host is built from the output folder and from whether --log-to-console was
                // given, and using disposes it when the handler finishes.
                using var commandHost = CommandHostProvider?.GetCommandHost(outputPathOption.ParsedValue, logToConsoleOption.HasValue());
                try
                {
                    // The try wraps the whole loop, so an exception from one input skips all
                    // inputs after it.
                    foreach (var inputpath in inputPathOption.Values)
                    {
                        // Both paths are made absolute against the current directory, and each
                        // conversion is awaited before the next one starts.
                        await precomputeFileConverter.Convert(Path.GetFullPath(inputpath!), Path.GetFullPath(outputPathOption.ParsedValue!),fileFormatOption.ParsedValue!);
                    };
                }
                catch (Exception ex)
                {
                    commandHost?.HandleException(ex);
                }
            });

         
        }

    }
}
