/*
 * Defines a hidden command-line subcommand that reads an analysis specification file and runs a
 * frame code check on it. The constructor registers the options and binds ExecuteAsync as the
 * handler. On execution, the input path is validated and read, and a UlsAnalysisOptions is built
 * from the working directory and flags. A FrameCodeCheckRun then executes the deserialized
 * specification, and its integer result becomes the command's exit code.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using MELVENIX.Sesam.Core.Messages;
using MELVENIX.Sesam.Core.Sestra;
using McMaster.Extensions.CommandLineUtils;

namespace MELVENIX.Sesam.Core.CLI.Commands.Uls
{
    public class UlsFrameCodeCheckCommand : SesamCoreCommandBase
    {
        private readonly IDisplacementSourceFactory sestraFactory;
        private readonly CommandOption modelPathOption;
        private readonly CommandOption workingDirectoryOption;
        private readonly CommandOption verboseLoggingOption;
        private readonly CommandOption resultOutputOption;
        private readonly CommandOption resultOutputUfThreshold;
        private readonly CommandOption progressReportingOption;
		private readonly CommandOption logToConsoleOption;
		
		/// <summary>
		/// The factory is only stored here and handed to the FrameCodeCheckRun that ExecuteAsync
		/// creates.
		/// </summary>
		public UlsFrameCodeCheckCommand(IConsole console, IDisplacementSourceFactory sestraFactory) : base(console)
        {
            this.sestraFactory = sestraFactory;
			Name = "frameCodeCheck";
            Description = "Run a frame code check (member check) analysis.";
            // Keeps the subcommand out of generated help output, though it can still be invoked by
            // name.
            ShowInHelpText = false;
            // Input validation runs during argument parsing, so a missing, nonexistent or illegal
            // path is rejected before ExecuteAsync is reached.
            modelPathOption = Option("-i|--input <FILE>", "Path to input file.", CommandOptionType.SingleValue)
                .IsRequired()
                .Accepts(v =>
                {
                    v.ExistingFile();
                    v.LegalFilePath();
                });
            workingDirectoryOption = Option("-wd|--working-directory <DIRECTORY>", "Working directory. Output will be written to this directory.", CommandOptionType.SingleValue);
            verboseLoggingOption = Option("-v|--verbose", "Turn on verbose logging.", CommandOptionType.NoValue);
            progressReportingOption = Option("-pr|--progress-reporting", "Enable progress reporting during execution.", CommandOptionType.NoValue);
            logToConsoleOption = Option("--log-to-console", "Logs output to console.", CommandOptionType.NoValue);
            OnExecuteAsync(ExecuteAsync);
        }

        /// <summary>
        /// A flag option counts as set when at least one value was recorded for it during parsing.
        /// </summary>
        private bool VerboseLogging => verboseLoggingOption.Values.Count > 0;

        private bool UsageFactorsOnly => resultOutputOption.Value() != "all";

        private bool ProgressReporting => progressReportingOption.Values.Count > 0;

        private async Task<int> ExecuteAsync(CancellationToken ct)
        {
            var modelPath = modelPathOption.Value();
            // Returns both the JSON text, which is deserialized further down, and the input root
            // directory stored in the options.
            var (json, inputRoot) = UlsExecutionHelper.ValidateAndReadInput(modelPath, "frame code check analysis");

            var options = new UlsAnalysisOptions
            {
                InputRootDirectory = inputRoot,
                WorkingDirectory = UlsExecutionHelper.ResolveWorkingDirectory(workingDirectoryOption.Value()),
                VerboseLogging = VerboseLogging,
                ProgressReporting = ProgressReporting
            };
            // Only switches console logging on; without the flag, the default from
            // UlsAnalysisOptions is left as it is.
            if (logToConsoleOption.HasValue())
                options.LogToConsole = true;

            // The using declaration disposes the run when the method exits, including when
            // deserialization or execution throws.
            using var run = new FrameCodeCheckRun(options, sestraFactory);
            var spec = DeserializeAnalysisInput<UlsAnalysisSpecification>(json, modelPath);
            // The run's integer result is returned as the process exit code.
            return await run.ExecuteAsync(spec, ct);
        }
    }
}
