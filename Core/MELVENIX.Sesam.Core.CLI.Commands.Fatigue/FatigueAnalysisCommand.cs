/*
 * Implements the "fatigue" command-line command, which reads an analysis specification file, turns
 * the parsed options into execution settings and hands both to a fatigue analysis runner. Options
 * are registered in the constructor, and the command itself and a hidden "full" subcommand are
 * both bound to the same ExecuteAsync. ExecuteAsync reads the option values through small
 * properties and Get helpers that supply defaults. It then builds a FatigueExecutionOptions object
 * and runs the analysis with the injected displacement-source factory, whose result becomes the
 * command's exit code.
 */
using McMaster.Extensions.CommandLineUtils;
using Sesam.Connector.Interfaces;
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using MELVENIX.Sesam.Core.Messages;
using System.IO;
using Sesam.Connector.Extensions.Console;
using System.Threading;
using MELVENIX.Sesam.Core.Sestra;
using MELVENIX.Sesam.Core.Workflow.Network;

namespace MELVENIX.Sesam.Core.CLI.Commands.Fatigue
{
    /// <summary>
    /// Exported to MEF as ICommand twice, once without a contract name and once under the name
    /// "FatigueAnalysisCommand", so it can be found either by type or by that name.
    /// </summary>
    [Export(typeof(ICommand)), System.ComponentModel.Composition.Export("FatigueAnalysisCommand", typeof(ICommand))]
    public class FatigueAnalysisCommand : SesamCoreReconstructionEnabledCommandBase
    {
        /// <summary>
        /// Checked for null in the constructor and passed unchanged to every FatigueAnalysisRun
        /// this command creates.
        /// </summary>
        private readonly IDisplacementSourceFactory sestraFactory;
        private readonly CommandOption modelPathOption;
        private readonly CommandOption runHotspotCheckOption;
        private readonly CommandOption runScreeningCheckOption;
        private readonly CommandOption snCurvesPathOption;
        private readonly CommandOption userDefinedSnCurvesPathOption;
        private readonly CommandOption workingDirectoryOption;
        private readonly CommandOption degreeOfParallelism;
        private readonly CommandOption degreeOfParallelismPeakAndValley;
        private readonly CommandOption verboseLoggingOption;
        private readonly CommandOption runSestraOption;
        private readonly CommandOption runFromResultsOption;
        private readonly CommandOption displacementOnDiskOption;
        private readonly CommandOption elementStressToCsvOption;
        private readonly CommandOption recParallelThreads;
        private readonly CommandOption logToConsoleOption;
        /// <summary>
        /// Holds the directory of the last input file read, set on each execution before the
        /// options are built.
        /// </summary>
        private string inputFileLocation;

        [ImportingConstructor]
        public FatigueAnalysisCommand(
            IConsole console,
            IDisplacementSourceFactory sestraFactory,
            [Import(AllowDefault = true)] IObjectContainer objectContainer) : base(console)
        {
            // Writes a failure message to the console before throwing, so the message still
            // reaches the user.
            if (sestraFactory is null)
            {
                var message = "Sestra not initialized.";
                Console.WriteLineFailed(message);
                throw new ArgumentNullException(message, nameof(sestraFactory));
            }
            this.sestraFactory = sestraFactory;

            Name = "fatigue"; // sesam fatigue [Input options] <commands>
            Description = "Run Sesam Core Fatigue Analysis. By default a full analysis will be done, including a Sestra run.";

            // Only the input option is required, and it must name a legal path to a file that
            // exists, so argument parsing rejects a bad path before ExecuteAsync runs.
            modelPathOption = Option("-i|--input <FILE>", "path to input file", CommandOptionType.SingleValue)
                .IsRequired()
                .Accepts(v => v
                    .ExistingFile()
                    .LegalFilePath());

            runHotspotCheckOption = Option("-hs|--hotspot", "Run hot spot check", CommandOptionType.NoValue);
            runScreeningCheckOption = Option("-s|--screen", "Run screening check", CommandOptionType.NoValue);
            runSestraOption = Option("-sestra|--sestra-only", "Run Sestra without post processing", CommandOptionType.NoValue);

            snCurvesPathOption = Option("-sn|--sn-curves-path <PATH>", "Path to file containing SN-curves", CommandOptionType.SingleValue);
            userDefinedSnCurvesPathOption = Option("-usn|--user-defined-sn-curves-path <PATH>", "Path to file containing user-defined SN-curves", CommandOptionType.SingleValue);
            workingDirectoryOption = Option("-wd|--working-directory <DIRECTORY>", "Working directory. Output will be written to this directory.", CommandOptionType.SingleValue);

            degreeOfParallelism = Option("-pt|--parallel-tasks <number>", "The degree of parallelism in post processing (number of parallel post processing tasks).", CommandOptionType.SingleValue);
            degreeOfParallelismPeakAndValley = Option("-ptpv|--parallel-tasks-in-peak-valley-compression <number>", "The degree of parallelism in peak-and-valley compression. If not specified, the program will automatically determine the number of threads to use.", CommandOptionType.SingleValue);
            elementStressToCsvOption = Option("-csv|--print-csv <value>", "Print results to csv. Only value=stresses is supported", CommandOptionType.SingleValue);
            verboseLoggingOption = Option("-v|--verbose", "Turn on verbose logging", CommandOptionType.NoValue);
            runFromResultsOption = Option("-p|--post-proc", "Run fatigue analysis from displacement results on a (.SIN) file.", CommandOptionType.NoValue);
            displacementOnDiskOption = Option("-dd|--displacements-on-disk", "Temporary storage of displacements on disk", CommandOptionType.NoValue);
            recParallelThreads = Option("-nrt|--number-rec-threads <number>", "The number of reconstruction threads (default 1).", CommandOptionType.SingleValue);
            logToConsoleOption = Option("--log-to-console", "logs output to console.", CommandOptionType.NoValue);

            // The "full" subcommand is hidden from help and runs the same ExecuteAsync as the bare
            // command, so "fatigue -i x" and "fatigue -i x full" behave the same way.
            Command("full", application =>
            {
                application.Description = "Optional. Run a full fatigue analysis from a specified load file. This includes Sestra.";

                application.OnExecuteAsync(ExecuteAsync);
                application.ShowInHelpText = false;
            });

            this.OnExecuteAsync(async (ct) => {
                return await ExecuteAsync(ct);
            });
        }

        /// <summary>
        /// Options declared with NoValue are tested by counting their recorded values: the count is
        /// greater than zero only when the flag was given.
        /// </summary>
        private bool Screen => runScreeningCheckOption.Values.Count > 0;

        private bool CheckHotSpots => runHotspotCheckOption.Values.Count > 0;

        private string SnCurvesPath => snCurvesPathOption.Value();

        private string UserDefinedSnCurvesPath => userDefinedSnCurvesPathOption.Value();

        private string DegreeOfParallelism => degreeOfParallelism.Value();
        private string DegreeOfParallelismPeakAndValley => degreeOfParallelismPeakAndValley.Value();

        /// <summary>
        /// True only for the exact, case-sensitive value "stresses". Any other value, or no value
        /// at all, leaves CSV output off.
        /// </summary>
        private bool ElementStressToCsv => elementStressToCsvOption.Value() == "stresses";

        private bool VerboseLogging => verboseLoggingOption.Values.Count > 0;

        private bool DisplacementOnDisk => displacementOnDiskOption.Values.Count > 0;

        private string NumberOfReconstructionThreads => recParallelThreads.Value();

        private string RunSestraOnly => runSestraOption.Value();

        /// <summary>
        /// The -p flag switches to post-processing from existing results. Without it the workflow
        /// is Full.
        /// </summary>
        private FatigueAnalysisWorkflows WorkflowType => runFromResultsOption.Values.Count > 0 ? FatigueAnalysisWorkflows.PostProcessingOnly : FatigueAnalysisWorkflows.Full;

        protected async Task<int> ExecuteAsync(CancellationToken ct)
        {
            // Execute runs before any of the command's own work.
            Execute();
            var filename = modelPathOption.Value();
            // Guards against an empty value even though the option is marked required. In that
            // case the code throws an error carrying code -100.
            if (string.IsNullOrEmpty(filename))
            {
                throw new global::Sesam.Connector.Interfaces.exceptions.ExceptionWithErrorCode(null, 
                    -100, "No input file given");
            }

            Logger.WriteLine($"Running fatigue analysis with input from {filename}:", false);
            // The whole input file is read into memory and logged verbatim before it is parsed, so
            // the log shows exactly what was analysed.
            var data = System.IO.File.ReadAllText(filename);
            Logger.WriteLine(data, false);
            // Becomes InputRootDirectory below, so the base for relative paths follows where the
            // input file lives, not the process's current directory.
            inputFileLocation = Path.GetDirectoryName(filename);
            var spec = DeserializeAnalysisInput<FatigueAnalysisSpecification>(data, filename);
            ReinterpretUnitResponseDatabaseFiles(spec);

            var options = new FatigueExecutionOptions
            {
                CheckHotSpots = this.CheckHotSpots,
                Screen = this.Screen,
                InputRootDirectory = inputFileLocation,
                WorkingDirectory = GetWorkingDirectory(),
                DegreeOfParallelism = GetDegreeOfParallelism(),
                DegreeOfParallelismPeakAndValley = GetDegreeOfParallelismPeakAndValley(),
                SnCurvesPath = SnCurvesPath,
                UserDefinedSnCurvesPath = UserDefinedSnCurvesPath,
                VerboseLogging = VerboseLogging,
                WorkflowType = WorkflowType,
                DisplacementOnDisk = DisplacementOnDisk,
                ElementStressToCsv = ElementStressToCsv,
                Reconstruction = ReconstructionWorkflow,
                SestraPath = SestraPath,
                ReconstructionOptions = new PostProcessingAnalysisOptions.ReconstructionSettings
                {
                    NumberOfReconstructionThreads = GetNumberOfReconstructionThreads()
                }
            };

            // LogToConsole is set only when the flag is present. Otherwise it keeps the default
            // that FatigueExecutionOptions gives it.
            if (logToConsoleOption.HasValue())
            {
                options.LogToConsole = true;
            }

            // The using declaration disposes the runner when this method exits, which happens
            // after the awaited run has completed or thrown.
            using var runner = new FatigueAnalysisRun(options, sestraFactory);
            return await runner.ExecuteAsync(spec, ct);
        }

        /// <summary>
        /// Absent or non-integer input falls back to 2 parallel tasks, for example "-pt abc" gives
        /// 2 and "-pt 4" gives 4. Any integer that parses, including zero or a negative one, is
        /// returned unchanged.
        /// </summary>
        private int GetDegreeOfParallelism()
        {
            if (int.TryParse(DegreeOfParallelism, out int degreeOfParallelism))
            {
                return degreeOfParallelism;
            }

            return 2;
        }

        /// <summary>
        /// Without a parsable value this uses one task per logical processor, for example 8 on an
        /// 8-processor machine.
        /// </summary>
        private int GetDegreeOfParallelismPeakAndValley()
        {
            if (int.TryParse(DegreeOfParallelismPeakAndValley, out int degreeOfParallelism))
            {
                return degreeOfParallelism;
            }

            return Environment.ProcessorCount;
        }

        /// <summary>
        /// With no value or an unparsable one, this uses a single reconstruction thread, matching
        /// the "default 1" in the option's help text.
        /// </summary>
        private int GetNumberOfReconstructionThreads()
        {
            if (int.TryParse(NumberOfReconstructionThreads, out int numberOfReconstructionThreads))
            {
                return numberOfReconstructionThreads;
            }
            return 1;
        }
        
        /// <summary>
        /// Falls back to the process's current directory when -wd is not given.
        /// </summary>
        private string GetWorkingDirectory() => workingDirectoryOption.Value() ?? Environment.CurrentDirectory;
    }
}
