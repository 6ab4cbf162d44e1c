using GALDALOR.Sesam.Wind.ExecutionModel;
using MELVENIX.Sesam.Wind.Entitlement;
using MELVENIX.Sesam.Wind.Helpers.CmdLine;
using MELVENIX.Sesam.Wind.Helpers.Model;
using MELVENIX.Sesam.Wind.Helpers.Feature;
using MELVENIX.Sesam.Wind.Helpers.File;
using MELVENIX.Sesam.Wind.Logger;
using MELVENIX.Sesam.Wind.Workflow;
using OBBEBEX.One.TaskExecution.ExecutionModel;
using SesamWindModel;

namespace MELVENIX.Sesam.Wind.Manager;

/// <summary>
/// The start of the wind manager: takes the switches of <see cref="Args"/> and a workspace setup file,
/// reads the workspace and checks the wind licence before any analysis step runs.
/// Past the licence check, each selected load case runs its task chain (145's TaskRepository).
/// Exit codes: 0 done, 1 unknown switch, 2 no readable workspace, 3 licence refused, 4 a load case's chain failed.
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

        // Each selected load case runs its chain of 145's TaskRepository in its own folder under the workspace.
        var projectDirectory = Path.GetDirectoryName(Path.GetFullPath(workspaceFile));
        var failed = 0;
        bool Has(params string[] switches) => args.Any(a => switches.Contains(a, StringComparer.OrdinalIgnoreCase));
        foreach (var combination in setUp.WaveWindCombination?.Where(c => c.Selected) ?? [])
        {
            var loadCase = CreateLoadCase(setUp, combination, projectDirectory, Has);
            var task = TaskRepository.GetTaskDefinition(TaskDefinitionId(setUp, Has), setUp.ProjectSettings.GetNumberOfAdditionalPostProcessingFiles()).CreateTask();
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

        return failed == 0 ? 0 : 4;
    }

    /// <summary>The load case of a combination, with the steps the switches ask for.</summary>
    private static SesamWindLoadcase CreateLoadCase(SesamWindExtensionSetUp setUp, SesamWindExtensionSetUpWaveWindCombination combination, string projectDirectory, Func<string[], bool> has)
    {
        var folder = Directory.CreateDirectory(DamageResults.Helpers.GeneratePathForWaveWindCombinationOrTakeExistingIfExists(projectDirectory, combination)).FullName;
        return new SesamWindLoadcase
        {
            Model = setUp,
            Combination = combination,
            ProjectDirectory = projectDirectory,
            InitialWorkingDirectory = folder,
            WorkingDirectory = folder,
            StructureFilePath = FileUtils.GetValidatedPathUnderRoot(projectDirectory, setUp.ProjectSettings.StructureFile),
            UseMultipleLoadsFiles = Features.MultipleLoadFilesSupport,
            RunWajac = has([Args.WaveLoads, Args.WaveLoadsShort]),
            RunMerger = has([Args.InterfaceLoads, Args.InterfaceLoadsShort]),
            RunSestra = has([Args.StructuralAnalysis, Args.StructuralAnalysisShort]),
            RunPostProcessing = has([Args.PostProcessing, Args.PostProcessingShort]),
            RunFloatingWasimSetup = has([Args.WasimSetup]),
            RunFloatingWasimSolve = has([Args.WasimSolve]),
            RunFloatingWasimSnapshots = has([Args.WasimSnapshots]),
            RunFloatingWasimStru = has([Args.WasimStru]),
            RunBladedToSinConverter = has([Args.Bladed]),
        };
    }

    /// <summary>/Bladed converts the coupled simulation's results to SIN; floating structures run the Wasim chains, fixed ones the wave-wind chain (with load factors for /ULS).</summary>
    private static string TaskDefinitionId(SesamWindExtensionSetUp setUp, Func<string[], bool> has)
    {
        if (has([Args.Bladed]))
            return TaskRepository.BladedToSinConverterTask;
        if (setUp.ProjectSettings.StructureType == StructureType.Floating)
            return has([Args.PreComputeUnitResponse, Args.PreComputeUnitResponseShort]) ? TaskRepository.FloatingPrecomputeUnitResponseTask
                : has([Args.ResponseReconstruction, Args.ResponseReconstructionShort]) ? TaskRepository.FloatingAnalysisResponseReconstructionTask
                : TaskRepository.FloatingAnalysisTask;
        return has([Args.Uls]) ? TaskRepository.WaveWindLoadCaseLoadFactorsAnalysisTask : TaskRepository.WaveWindLoadCaseAnalysisTask;
    }

    /// <summary>
    /// A switch starts with '/'; on systems whose paths start with '/' too, an existing file or folder
    /// is a path.
    /// </summary>
    private static bool IsSwitch(string argument) => argument.StartsWith('/') && !File.Exists(argument) && !Directory.Exists(argument);
}
