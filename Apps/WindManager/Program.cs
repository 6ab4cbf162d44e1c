using GALDALOR.Sesam.Wind.ExecutionModel;
using GALDALOR.Sesam.Wind.ExecutionModel.Contexts;
using MELVENIX.Sesam.Results.AccumulationCommands.ExecutionModel;
using MELVENIX.Sesam.Results.Floating.Accumulation;
using MELVENIX.Sesam.Results.Floating.Core;
using MELVENIX.Sesam.Results.Floating.Helpers;
using MELVENIX.Sesam.Wind.DamageResults.Floating;
using MELVENIX.Sesam.Wind.Entitlement;
using MELVENIX.Sesam.Wind.Helpers.CmdLine;
using MELVENIX.Sesam.Wind.Helpers.DesignLoadCase;
using MELVENIX.Sesam.Wind.Helpers.Model;
using MELVENIX.Sesam.Wind.Helpers.Feature;
using MELVENIX.Sesam.Wind.Helpers.File;
using MELVENIX.Sesam.Wind.Logger;
using MELVENIX.Sesam.Wind.Workflow;
using OBBEBEX.One.TaskExecution.ExecutionModel;
using SesamWindModel;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

// The tests run the chains that the switches pick, past the licence check.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tests")]

namespace MELVENIX.Sesam.Wind.Manager;

/// <summary>
/// The start of the wind manager: takes the switches of <see cref="Args"/> and a workspace setup file,
/// reads the workspace and checks the wind licence before any analysis step runs.
/// Past the licence check, each selected load case runs its task chain (145's TaskRepository).
/// Exit codes: 0 done, 1 unknown switch, 2 no readable workspace, 3 licence refused, 4 a load case's chain or the FLS
/// accumulation failed.
/// </summary>
internal static class Program
{
    private static readonly ISWiMLog Log = LoggerFactory.CreateLogger(typeof(Program));

    private static int Main(string[] args)
    {
        if (args.Length == 0 || args.Any(a => a.Equals(Args.Help, StringComparison.OrdinalIgnoreCase) || a == Args.HelpShort))
        {
            Console.WriteLine("SesamWindManager [switches] <workspace setup file>");
            Console.WriteLine("Switches: " + string.Join(" ", Args.ListOfAllArguments));
            Console.WriteLine($"All fixed-structure steps: {Args.FixedWorkflowAllSteps} ({Args.FixedWorkflowAllStepsShort})");
            return 0;
        }

        var unknown = args.FirstOrDefault(a => IsSwitch(a) && !Args.ListOfAllArguments.Contains(a, StringComparer.OrdinalIgnoreCase));
        if (unknown != null)
        {
            Console.Error.WriteLine($"Unknown switch '{unknown}'; {Args.Help} lists the switches.");
            return 1;
        }

        // /LogOverrideDir takes the folder that follows it; the other argument is the workspace file.
        var logOverrideIndex = Array.FindIndex(args, a => a.Equals(Args.LogOverrideDir, StringComparison.OrdinalIgnoreCase));
        var workspaceFile = args.Where((a, i) => !IsSwitch(a) && (logOverrideIndex < 0 || i != logOverrideIndex + 1)).FirstOrDefault();
        var (setUp, readLog) = string.IsNullOrEmpty(workspaceFile) ? (null, "No workspace setup file given.") : ModelFile.DeserializeSetupFile(Path.GetFullPath(workspaceFile));
        if (setUp == null)
        {
            Console.Error.WriteLine(readLog);
            return 2;
        }

        LoggerFactory.SetLogOutputDirectory(logOverrideIndex >= 0 && logOverrideIndex + 1 < args.Length ? args[logOverrideIndex + 1] : Path.GetDirectoryName(Path.GetFullPath(workspaceFile)));
        Log.Info($"{string.Join(" ", args)}: {readLog}");

        bool licensed;
        string licenceMessage;
        try
        {
            (licensed, licenceMessage, _) = EntitlementCheck.CheckWindManagerLicenseAsync().GetAwaiter().GetResult();
        }
        catch (Exception exception)
        {
            // No licence configuration on this machine is a refused licence too.
            (licensed, licenceMessage) = (false, exception.Message);
        }

        if (!licensed)
        {
            Log.Error(licenceMessage);
            Console.Error.WriteLine(licenceMessage);
            return 3;
        }

        return Run(args, setUp, Path.GetDirectoryName(Path.GetFullPath(workspaceFile)));
    }

    /// <summary>
    /// Past the licence check: each selected load case runs its chain of 145's TaskRepository in its own folder under
    /// the workspace (none with /FlsResultAccumulationOnly, which accumulates the results only); a report switch then
    /// accumulates the floating FLS results of its report type.
    /// </summary>
    internal static int Run(string[] args, SesamWindExtensionSetUp setUp, string projectDirectory)
    {
        var failed = 0;
        bool Has(params string[] switches) => args.Any(a => switches.Contains(a, StringComparer.OrdinalIgnoreCase));
        foreach (var combination in (setUp.WaveWindCombination ?? []).Where(c => c.Selected && !Has(Args.FlsResultAccumulationOnly)))
        {
            var loadCase = CreateLoadCase(setUp, combination, projectDirectory, Has);
            var task = TaskRepository.GetTaskDefinition(TaskDefinitionId(setUp, projectDirectory, Has), setUp.ProjectSettings.GetNumberOfAdditionalPostProcessingFiles()).CreateTask();
            try
            {
                task.Execute(new Scope(task, loadCase), loadCase);
                Log.Info($"{combination.Name}: done");
            }
            catch (Exception exception)
            {
                failed++;
                Log.Error($"{combination.Name}: {exception.Message}");
                Console.Error.WriteLine($"{combination.Name}: {exception.Message}");
            }
        }

        // The report switches name 052's report types one for one.
        FloatingFlsReportType? reportType = Has(Args.ReportFatigueHotspotPlate) ? FloatingFlsReportType.HotSpotPlate
            : Has(Args.ReportFatigueHotspotMultiDir) ? FloatingFlsReportType.HotSpotMultiDirectional
            : Has(Args.ReportFatigueElementScreening) ? FloatingFlsReportType.ElementScreening : null;
        if (Has(Args.FlsResultAccumulationOnly) || reportType != null)
        {
            try
            {
                AccumulateFloatingFlsResults(setUp, projectDirectory, reportType);
            }
            catch (Exception exception)
            {
                failed++;
                Log.Error($"FLS accumulation: {exception.Message}");
                Console.Error.WriteLine($"FLS accumulation: {exception.Message}");
            }
        }

        return failed == 0 ? 0 : 4;
    }

    /// <summary>
    /// The floating FLS results that the fatigue check left in each combination's folder (141's results file of the
    /// report type) accumulated over the combinations, as the workspace's probability mode asks: the accumulation
    /// input is written to the workspace (for the accumulation verb too), 026's command accumulates, and 141 writes
    /// the reports.
    /// </summary>
    private static void AccumulateFloatingFlsResults(SesamWindExtensionSetUp setUp, string projectDirectory, FloatingFlsReportType? reportType)
    {
        var (valid, message) = AccumulationInputValidator.Validate(reportType, setUp.ProjectSettings.SesamCoreScreeningModelFile);
        if (!valid)
            throw new ArgumentException(message);
        var type = reportType!.Value;
        var resultsFileName = FloatingHelper.GetSinFileNameForFloatingFlsReport(type, FileNames.GetSuperelementNumberFromStructureFileName(setUp.ProjectSettings.StructureFile));
        string ResultsFile(SesamWindExtensionSetUpWaveWindCombination c) => Path.Combine(DamageResults.Helpers.GeneratePathForWaveWindCombinationOrTakeExistingIfExists(projectDirectory, c), resultsFileName);
        Log.Info("Accumulation input: " + AccumulationInputExporter.ExportSwimModelToAccumulationInput(projectDirectory, setUp, type, ResultsFile));

        var settings = AccumulationInputConverter.ConvertFromSWiMModel(setUp, type, ResultsFile, FileUtils.GetValidatedPathUnderRoot(projectDirectory, setUp.ProjectSettings.SesamCoreScreeningModelFile));
        var input = new ResultsAccumulationInput<ILoadCase>
        {
            FloatingFlsReportType = type, ProbabilityMode = settings.ProbabilityMode, AccumulationTime = settings.AccumulationTime,
            SumProbabilitiesForSelectedOnly = settings.SumProbabilitiesForSelectedOnly, CapacityFilePath = settings.CapacityFilePath,
            LoadCases = [.. setUp.WaveWindCombination.Select(c => SlimWaveWindCombination.ConvertFrom(c, ResultsFile(c), c.GetSimulationLength(setUp.ProjectSettings), c.SimaOutputFilesFolder, c.SimaOutputFilesName))],
        };
        var command = new FloatingAccumulatedResultsCommandFactory().CreateFloatingAccumulatedResultsCommand(input);
        var task = command.GetExecutableTask();
        task.Execute(new Scope(task, input), command.GetTaskInput());
        var (accumulated, warnings) = ((List<IAccumulatedResults<ILoadCase>>, List<string>))command.GetTaskResult();
        warnings.ForEach(w => Log.Warn(w));

        var (perLoadCase, _) = new FloatingResultsProvider().ReadFatigueResultsFromFilesAsync(input).GetAwaiter().GetResult();
        WriteFlsReports(projectDirectory, type, accumulated, perLoadCase);
    }

    /// <summary>
    /// The report of the accumulated damage, and the detailed report: each load case's damage at the check point, side
    /// and direction of each accumulated row (the rows are made anew for each, as the provider sets their damage in place).
    /// </summary>
    private static void WriteFlsReports(string projectDirectory, FloatingFlsReportType type, IEnumerable<IAccumulatedResults<ILoadCase>> accumulated, IEnumerable<IFatigueResult<ILoadCase>> perLoadCase)
    {
        var rows = accumulated.Select(a => FloatingResultsConverter.FromIAccumulatedResults(new AccumulatedResults<SlimWaveWindCombination>
            { WorstLoadCase = (SlimWaveWindCombination)a.WorstLoadCase, CheckPoint = a.CheckPoint, Fatigue = a.Fatigue })).ToList();
        var report = FileUtils.GetValidatedPathUnderRoot(projectDirectory, $"accumulation-results-{type}.txt");
        FloatingResultsWriter.FloatingFlsToFile(rows, report, type);

        var loadCaseRows = perLoadCase.Select(r => FloatingResultsConverter.FromIFatigueResult(new SwimFatigueResult
            { LoadCaseData = (SlimWaveWindCombination)r.LoadCaseData, CheckPoint = r.CheckPoint, FatigueData = r.FatigueData }));
        var lowerSide = CheckpointSideHelper.GetFatigueCheckPointSideName(SesamFatigueCheckPointSide.LowerSide);
        var detailed = rows.SelectMany(row => DetailedFloatingResultsProvider.PrepareDetailedResults(loadCaseRows, type, row.CheckpointId,
            row.PlateSide == lowerSide ? SesamFatigueCheckPointSide.LowerSide : SesamFatigueCheckPointSide.UpperSide, row.DominatingDamageType)).ToList();
        FloatingResultsWriter.FloatingFlsToFile(detailed, FileUtils.GetValidatedPathUnderRoot(projectDirectory, $"accumulation-results-{type}-detailed.txt"), type, detailedReport: true);
        Log.Info($"FLS accumulation: {rows.Count} rows in {report}");
    }

    /// <summary>
    /// The load case of a combination, with the steps the switches ask for: the structural analysis runs Sestra, or in
    /// the pile-soil chain Splice (and before it Gensod where the workspace holds its input); on a workspace that sets
    /// a seismic type the seismic merge runs with the load steps or /UpdateSeismicFiles; the static ULS
    /// load case runs where the combination's load factors make it one; the solver's input is by modal superposition
    /// where the workspace asks for it; the converters take the combination's wind input file.
    /// </summary>
    private static SesamWindLoadcase CreateLoadCase(SesamWindExtensionSetUp setUp, SesamWindExtensionSetUpWaveWindCombination combination, string projectDirectory, Func<string[], bool> has)
    {
        var folder = Directory.CreateDirectory(DamageResults.Helpers.GeneratePathForWaveWindCombinationOrTakeExistingIfExists(projectDirectory, combination)).FullName;
        var structuralAnalysis = has([Args.StructuralAnalysis, Args.StructuralAnalysisShort]);
        var loadCase = new SesamWindLoadcase
        {
            Model = setUp,
            Combination = combination,
            ProjectDirectory = projectDirectory,
            InitialWorkingDirectory = folder,
            WorkingDirectory = folder,
            StructureFilePath = FileUtils.GetValidatedPathUnderRoot(projectDirectory, setUp.ProjectSettings.StructureFile),
            UseMultipleLoadsFiles = Features.MultipleLoadFilesSupport,
            DoDynamicanalysisModelSuperPosition = setUp.ProjectSettings.DoDynamicAnalysisModalSuperposition,
            WindMergeData = new WindMergeData { TimeIncrement = setUp.ProjectSettings.TimeIncrement },
            SeismicAccelerationMergeData = new SeismicAccelerationMergeData { TimeIncrement = setUp.ProjectSettings.TimeIncrement },
            RunWajac = has([Args.WaveLoads, Args.WaveLoadsShort]),
            RunMerger = has([Args.InterfaceLoads, Args.InterfaceLoadsShort]),
            RunSeismicAccelerationMerger = (setUp.ProjectSettings.UseSameSeismicTypeForAllPrescribedNodes || setUp.ProjectSettings.UseDifferentSeismicTypePerPrescribedNode || setUp.ProjectSettings.UseSeismicApplicationPerZLevel)
                && has([Args.WaveLoads, Args.WaveLoadsShort, Args.InterfaceLoads, Args.InterfaceLoadsShort, Args.UpdateSeismicFiles]),
            RunSestra = structuralAnalysis,
            RunUlsStaticLoadCase = Utils.IsThisAnUlsStaticLoadCase(combination, setUp.ProjectSettings.WorkspaceType),
            RunGensod = structuralAnalysis && File.Exists(FileUtils.GetValidatedPathUnderRoot(projectDirectory, GensodInputFile)),
            RunSplice = structuralAnalysis,
            RunPostProcessing = has([Args.PostProcessing, Args.PostProcessingShort]),
            RunFloatingWasimSetup = has([Args.WasimSetup]),
            RunFloatingWasimSolve = has([Args.WasimSolve]),
            RunFloatingWasimSnapshots = has([Args.WasimSnapshots]),
            RunFloatingWasimStru = has([Args.WasimStru]),
            RunBladedToSinConverter = has([Args.Bladed]),
            RunVtsToInterfaceConverter = has([Args.VtsFlex5]),
            RunBHawCToInterfaceConverter = has([Args.BHawC]),
            BHawCAndVtsToInterfaceContext = string.IsNullOrEmpty(combination.WindInputFile) ? null
                : new BHawCAndVtsToInterfaceContext { FileToConvert = FileUtils.GetValidatedPathUnderRoot(projectDirectory, combination.WindInputFile) },
        };
        // The merge steps take the run's time increment and simulation length, also where no Wajac step sets the latter.
        loadCase.WajacContext.SeastateSimlength = loadCase.GetSimulationLength();
        return loadCase;
    }

    // The inputs that Splice and Gensod take from the workspace folder (123's SpliceTask and GensodTask).
    private const string SpliceInputFile = "splice.inp";
    private const string GensodInputFile = "gensod.inp";

    /// <summary>
    /// /Bladed converts the coupled simulation's results to SIN, /VTSFlex5 and /BHawC a turbine's time series to an
    /// interface file; floating structures run the Wasim chains; fixed ones the wave-wind chain, with load factors
    /// for /ULS, and with pile-soil interaction (Gensod, Splice) where the workspace holds Splice's input.
    /// </summary>
    private static string TaskDefinitionId(SesamWindExtensionSetUp setUp, string projectDirectory, Func<string[], bool> has)
    {
        if (has([Args.Bladed]))
            return TaskRepository.BladedToSinConverterTask;
        if (has([Args.VtsFlex5]))
            return TaskRepository.VtsToInterfaceConverterTask;
        if (has([Args.BHawC]))
            return TaskRepository.BHawCToInterfaceConverterTask;
        if (setUp.ProjectSettings.StructureType == StructureType.Floating)
            return has([Args.PreComputeUnitResponse, Args.PreComputeUnitResponseShort]) ? TaskRepository.FloatingPrecomputeUnitResponseTask
                : has([Args.ResponseReconstruction, Args.ResponseReconstructionShort]) ? TaskRepository.FloatingAnalysisResponseReconstructionTask
                : TaskRepository.FloatingAnalysisTask;
        if (has([Args.Uls]))
            return TaskRepository.WaveWindLoadCaseLoadFactorsAnalysisTask;
        return File.Exists(FileUtils.GetValidatedPathUnderRoot(projectDirectory, SpliceInputFile)) ? TaskRepository.WaveWindLoadCasePileSoilAnalysisTask : TaskRepository.WaveWindLoadCaseAnalysisTask;
    }

    /// <summary>
    /// A switch starts with '/' and holds no other '/'; on systems whose paths start with '/' too, a path (a
    /// further '/', or an existing file or folder) is no switch.
    /// </summary>
    private static bool IsSwitch(string argument) => argument.StartsWith('/') && argument.IndexOf('/', 1) < 0 && !File.Exists(argument) && !Directory.Exists(argument);
}
