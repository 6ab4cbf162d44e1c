/*
 * Defines the "displacement" subcommand, exported for composition as a new instance per import,
 * which reads the input path and flags and hands them to the imported response generator. At
 * execution it may open a command host, then calls Reconstruct with the absolute input path, the
 * parallel and GPU switches and the thread count, and routes any exception to that host.
 */
using System;
using System.ComponentModel.Composition;
using System.ComponentModel.DataAnnotations;
using System.IO;
using MELVENIX.Sesam.RecTool.RecTool1;
using McMaster.Extensions.CommandLineUtils;
using McMaster.Extensions.CommandLineUtils.Validation;
using Sesam.Connector.Commands;
using Sesam.Connector.Interfaces;

namespace MELVENIX.Sesam.RecTool.CLI;

[Export("DisplacementReconstructionCommand", typeof(ICommand))]
[PartCreationPolicy(CreationPolicy.NonShared)]
public class DisplacementReconstructionCommand : CommandBase
{
    /// <summary>
    /// AllowDefault lets composition succeed without a provider, leaving this null so that no
    /// command host is created.
    /// </summary>
    [Import(AllowDefault = true)]
    public ICommandHostProvider? CommandHostProvider { get; set; }

    [ImportingConstructor]
    public DisplacementReconstructionCommand(IDisplacementResponseGenerator reconstructor)
    {
        Name = "displacement";
        Description = "Reconstructs displacement responses from precomputed data.";

        ShowInHelpText = true;

        // The path must be given and be syntactically legal; LegalFilePath checks only its form,
        // not whether the file exists.
        CommandOption<string> inputFileOption =
            this.Option<string>("-i|--input <FILE>", "path to the input file (.json) containing data for analysis.", CommandOptionType.SingleValue)
                .IsRequired().Accepts(a => a.LegalFilePath());

        // Hidden from help but still parsed; HasValue is true only when the switch appears.
        CommandOption parallelOption = Option("-p|--parallel", "enables parallel execution.", CommandOptionType.NoValue);
        parallelOption.ShowInHelpText = false;

        CommandOption gpuOption = Option("-g|--gpu", "specifies that gpu can be utilised.", CommandOptionType.NoValue);
        gpuOption.ShowInHelpText = false;

        CommandOption<int> numberOfThreadsOption = this.Option<int>("-nrt|--number-rec-threads", "number of threads to use for reconstruction.", CommandOptionType.SingleValue);
        // When -nrt is omitted, ParsedValue yields this 1.
        numberOfThreadsOption.DefaultValue = 1;

        CommandOption logToConsoleOption =
            Option("--log-to-console", "logs output to console.", CommandOptionType.NoValue);

        // No checks beyond the per-option validators above.
        this.OnValidate(_ => ValidationResult.Success);

        this.OnExecuteAsync(async _ =>
        {
            using ICommandHost? commandHost = CommandHostProvider?.GetCommandHost(logToConsoleOption: logToConsoleOption.HasValue());

            try
            {
                // GetFullPath resolves a relative path against the working directory, e.g.
                // "in.json" run from /work becomes /work/in.json.
                await reconstructor.Reconstruct(Path.GetFullPath(inputFileOption.ParsedValue), parallelOption.HasValue(), gpuOption.HasValue(), numberOfThreadsOption.ParsedValue);
            }
            catch (Exception exception)
            {
                // The exception is not rethrown, so the command still ends normally; with no host
                // it is dropped.
                commandHost?.HandleException(exception);
            }
        });
    }
}
