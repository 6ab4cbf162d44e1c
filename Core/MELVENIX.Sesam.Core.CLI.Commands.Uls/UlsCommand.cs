/*
 * Defines the base "uls" command, exported through MEF both as an ICommand and under the name
 * UlsCommand, which runs a full ULS analysis including a Sestra run. The constructor declares the
 * options and registers the frame-code-check subcommand with the same displacement source factory.
 * When invoked, ExecuteAsync requires an input file and reads it. It turns the parsed options into
 * UlsAnalysisOptions with the CodeCheckWithSestraRun workflow and hands the deserialized
 * specification to a UlsRun, whose exit code it returns.
 */
using MELVENIX.ApplicationVersionManager.Core;
using MELVENIX.Sesam.Core.Jnl.Uls;
using MELVENIX.Sesam.Core.Jnl.Uls.Directives;
using MELVENIX.Sesam.Core.Messages;
using MELVENIX.Sesam.Core.Sestra;
using MELVENIX.Sesam.Core.Workflow.Sestra.Jnl;
using OBBEBEX.ApplicationVersionManager.AzureBatch;
using McMaster.Extensions.CommandLineUtils;
using Newtonsoft.Json;
using Sesam.Connector.Extensions.Console;
using Sesam.Connector.Interfaces;
using Sesam.Connector.Interfaces.exceptions;
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace MELVENIX.Sesam.Core.CLI.Commands.Uls
{
	[Export(typeof(ICommand))]
	[Export("UlsCommand", typeof(ICommand))]
	public class UlsCommand : SesamCoreReconstructionEnabledCommandBase
	{
		/// <summary>
		/// Required: a null factory stops construction; the same instance goes to the subcommand
		/// and to the UlsRun created in ExecuteAsync.
		/// </summary>
		private readonly IDisplacementSourceFactory sestraFactory;

		// Options normally defined in the `uls frame-code-check` and `uls sestra` commands:
		private readonly CommandOption modelPathOption;
		private readonly CommandOption workingDirectoryOption;
		private readonly CommandOption degreeOfParallelism;
		private readonly CommandOption verboseLoggingOption;
		private readonly CommandOption resultOutputOption;
		private readonly CommandOption resultOutputUfThreshold;

		private readonly CommandOption runFromResultsOption;
		private readonly CommandOption progressReportingOption;
		private readonly CommandOption logToConsoleOption;

		[ImportingConstructor]
		public UlsCommand(
			IConsole console,
			IDisplacementSourceFactory sestraFactory,
			[Import(AllowDefault = true)] IObjectContainer objectContainer)
			: base(console)
		{
			if (sestraFactory == null)
			{
				const string message = "Sestra not initialized."; // Will only hit this in unit tests
				Console.WriteLineFailed(message);
				throw new ArgumentNullException(message, nameof(sestraFactory));
			}

			this.sestraFactory = sestraFactory;

			Name = "uls";
			Description = "Run Sesam Core ULS Analysis. By default a full analysis will be done, including a Sestra run.";
			ShowInHelpText = true;

			// Options normally defined in the `uls frame-code-check` and `uls sestra` command:
			modelPathOption = Option("-i|--input <FILE>", "Path to input file. Required when running the base 'uls' command.", CommandOptionType.SingleValue)
				.Accepts(v => v.ExistingFile().LegalFilePath());
			workingDirectoryOption = Option("-wd|--working-directory <DIRECTORY>", "Working directory. Output will be written to this directory.", CommandOptionType.SingleValue);
			degreeOfParallelism = Option("-pt|--parallel-tasks <number>", "The degree of parallelism in post processing (number of parallel post processing tasks).",CommandOptionType.SingleValue);
			verboseLoggingOption = Option("-v|--verbose", "Turn on verbose logging", CommandOptionType.SingleOrNoValue);

			resultOutputOption = Option("-ro|--result-output <option>", "Result output option (uf | all). Applies for both buckling check and element yield check. uf: Output only usage factors. all: Output usage factors + all intermediate results (buckling) + vonMises/axial stresses (yield).", CommandOptionType.SingleValue);
			// Parsed by UlsExecutionHelper: a number such as 0.8 becomes the threshold, "max" in
			// any case gives an infinite threshold and sets MaxResult, and anything else gives 0.
			resultOutputUfThreshold = Option("-uft|--uf-threshold <value>", "Applies for both buckling check and element yield check. Only results associated with usage factors greater than <value> will be stored. If <value> has the string value max, only the results associated with the maximum usage factor will be stored. For an element yield check, the the value max will result in only the file SesamCore_<run-name>_yield_max.csv being stored.", CommandOptionType.SingleValue);

			runFromResultsOption = Option("-p|--post-proc", "Run the analysis from displacement results on a (.SIN) file.", CommandOptionType.SingleOrNoValue);
			progressReportingOption = Option("-pr|--progress-reporting", "Enable progress reporting during post-processing analysis execution.", CommandOptionType.SingleOrNoValue);
			logToConsoleOption = Option("--log-to-console", "logs output to console.", CommandOptionType.SingleOrNoValue);

			AddSubcommand(new UlsFrameCodeCheckCommand(console, this.sestraFactory));
			this.OnExecuteAsync(async ct => await ExecuteAsync(ct));
		}

		/// <summary>
		/// Flag options count as set when given at all, with or without a value; run-from-results
		/// and progress reporting use the same test.
		/// </summary>
		private bool VerboseLogging => verboseLoggingOption.Values.Count > 0;

		/// <summary>
		/// True unless the value is exactly "all", so an absent option or "ALL" both mean usage
		/// factors only.
		/// </summary>
		private bool UsageFactorsOnly => resultOutputOption.Value() != "all";

		private bool RunFromResultsOnDisk => runFromResultsOption.Values.Count > 0;

		private bool ProgressReporting => progressReportingOption.Values.Count > 0;

		protected async Task<int> ExecuteAsync(CancellationToken ct)
		{
			Execute();

			var inputFile = modelPathOption.Value();

			if (string.IsNullOrEmpty(inputFile))
			{
				Console.WriteLineFailed("The -i|--input option is required for the 'uls' command.");
				ShowHelp();
				// Missing input returns -100 after printing help, without throwing.
				return -100;
			}

			// Reads the input file, logs its content and returns its directory, which becomes
			// InputRootDirectory for resolving file paths.
			var (analysisInput, inputRootDirectory) = UlsExecutionHelper.ValidateAndReadInput(inputFile, "buckling analysis");
			var resultOutputConfiguration = UlsExecutionHelper.BuildResultOutputConfiguration(UsageFactorsOnly, resultOutputUfThreshold.Value());

			var executionOptions = new UlsAnalysisOptions
			{
				InputRootDirectory = inputRootDirectory,
				WorkingDirectory = UlsExecutionHelper.ResolveWorkingDirectory(workingDirectoryOption.Value()),
				DegreeOfParallelism = UlsExecutionHelper.ParseDegreeOfParallelism(degreeOfParallelism.Value()),
				VerboseLogging = VerboseLogging,
				WorkflowType = UlsAnalysisWorkflows.CodeCheckWithSestraRun,
				ResultOutputConfiguration = resultOutputConfiguration,
				RunFromResultsOnDisk = RunFromResultsOnDisk,
				Reconstruction = ReconstructionWorkflow,
				ProgressReporting = ProgressReporting,
				SestraPath = SestraPath,
				ReconstructionOptions = new PostProcessingAnalysisOptions.ReconstructionSettings { NumberOfReconstructionThreads = 1 }
			};

			if (logToConsoleOption.HasValue())
			{
				executionOptions.LogToConsole = true;
			}

			// The run is disposed when the method ends, after the awaited execution completes.
			using var run = new UlsRun(executionOptions, sestraFactory);
			var analysisSpec = DeserializeAnalysisInput<UlsAnalysisSpecification>(analysisInput, inputFile);
			ReinterpretUnitResponseDatabaseFiles(analysisSpec);
			return await run.ExecuteAsync(analysisSpec, ct);
		}
	}
}
