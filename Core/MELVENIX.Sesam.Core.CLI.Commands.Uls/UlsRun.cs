/*
 * Runs a ULS code-check analysis from an input specification and a JNL command file. ExecuteAsync
 * wraps Run, which checks licenses, reads the JNL actions and uses them to decide whether yield
 * and buckling checks are requested. It then validates the required input files, loads the FEM,
 * buckling and yield models, and builds the workflow nodes. RunAnalysisNetwork turns those nodes
 * into an AnalysisNetwork, posts one displacement input message (a reconstruction input or a
 * Sestra element input, depending on the options) and waits for the network to finish. Results
 * gather in the shared UlsResultStore, which the properties and getters read from. The analysis
 * field holds the live network so that GetWorkProgress and Dispose can reach it.
 */
using File = System.IO.File;
using System.Diagnostics;
using MELVENIX.Sesam.Core.Actions;
using MELVENIX.Sesam.Core.Directives;
using MELVENIX.Sesam.Core.Jnl.Uls.Directives.Run;
using MELVENIX.Sesam.Core.Messages;
using MELVENIX.Sesam.Core.Workflow.Network;
using MELVENIX.Sesam.Core.Sestra;
using MELVENIX.Sesam.Core.Workflow.Contracts;
using MELVENIX.Sesam.Core.Workflow.Sestra;
using MELVENIX.Sesam.Core.Workflow.Sestra.Jnl;
using MELVENIX.Sesam.Core.Workflow.Sestra.Messages;
using MELVENIX.Sesam.Core.Workflow.Sestra.Nodes;
using MELVENIX.Sesam.Core.Workflow.Sestra.WorkflowBuilders;
using MELVENIX.Sesam.Sif.Json;
using Sesam.Connector.Interfaces.exceptions;
using MELVENIX.Sesam.Sif.CapacityModel;

namespace MELVENIX.Sesam.Core.CLI.Commands.Uls;
using YieldCheck = MELVENIX.Sesam.Core.Jnl.Uls.Directives.Run.YieldCheck;

/// <summary>
/// Class to handle execution of ULS analysis.
/// </summary>
public class UlsRun : PostProcessingRun, IProvideWorkProgressInfo
{
    private readonly IDisplacementSourceFactory displacementSourceFactory;
    private readonly UlsAnalysisOptions executionOptions;
    /// <summary>
    /// Shared result sink: it is handed to UlsAnalysisNetworkBuilder in RunAnalysisNetwork and read
    /// by YieldMaxResults, YieldResultCases and the code-check getters.
    /// </summary>
    private readonly UlsResultStore results;
    private readonly UlsModelLoader modelLoader;
    /// <summary>
    /// Null until RunAnalysisNetwork creates the network, and null again after Dispose; while it is
    /// null, GetWorkProgress reports NotInitialized.
    /// </summary>
    private AnalysisNetwork? analysis;

    /// <summary>
    /// Initializes a new instance of the <see cref="UlsRun"/> class.
    /// </summary>
    /// <param name="executionOptions">The execution options.</param>
    /// <param name="displacementSourceFactory">The displacement source factory.</param>
    public UlsRun(UlsAnalysisOptions executionOptions, IDisplacementSourceFactory displacementSourceFactory) : base(executionOptions)
    {
        results = new UlsResultStore(executionOptions.StoreAllResultsToCache);
        // The loader gets the same working directory and path resolver as the rest of the run, so
        // model paths in the specification resolve the same way as the other inputs.
        modelLoader = new UlsModelLoader(WorkingDirectory, GetFilePath);
        this.executionOptions = executionOptions;
        this.displacementSourceFactory = displacementSourceFactory;
        // Falls back to non-verbose logging when the cast options are null.
        Logger.LogVerbose = ((PostProcessingAnalysisOptions)executionOptions)?.VerboseLogging ?? false;
        if (executionOptions.StoreAllResultsToCache)
        {
            Logger.WriteLine(
                "WARNING: StoreAllResultsToCache is set to true. This will store all code check results in memory, which may lead to high memory usage. " +
                "This parameter should only be used when testing.");
        }
    }

    /// <summary>
    /// Gets the type of ULS analysis workflow being executed.
    /// </summary>
    public UlsAnalysisWorkflows WorkflowType => executionOptions?.WorkflowType ?? UlsAnalysisWorkflows.PostProcessLocalDisplacementProvider;

    /// <inheritdoc/>
    public IDictionary<string, IEnumerable<(int, double)>> YieldMaxResults => results.YieldMaxResults;

    /// <inheritdoc/>
    public IDictionary<string, IEnumerable<int>> YieldResultCases => results.YieldResultCases;

    /// <inheritdoc/>
    public override void Dispose()
    {
        // The network is disposed before the logger is closed and the base is disposed. Clearing
        // the field makes a second Dispose skip the network.
        analysis?.Dispose();
        analysis = null;
        CloseLogger();
        base.Dispose();
    }

    /// <inheritdoc/>
    public override WorkProgressInfo GetWorkProgress()
    {
        return analysis?.GetWorkProgress() ?? new WorkProgressInfo
        {
            Status = WorkStatus.NotInitialized
        };
    }

    /// <inheritdoc/>
    public IEnumerable<MELVENIX.Sesam.Core.Workflow.Sestra.Messages.UlsCodeCheckResult> GetCodeCheckResults()
    {
        return results.GetCodeCheckResults();
    }

    /// <inheritdoc/>
    public IEnumerable<IDictionary<(int checkpoint, int run), MELVENIX.Sesam.Core.Workflow.Sestra.Messages.UlsCodeCheckResult>> GetCodeCheckResultsFlattenedPerRun() => results.GetAllBucklingResults();

    /// <summary>
    /// Executes the ULS analysis.
    /// </summary>
    /// <param name="ulsAnalysisSpecification">The ULS analysis specification.</param>
    /// <param name="ct">The cancellation token.</param>
    /// <returns>Execution status</returns>
    /// <exception cref="ExceptionWithErrorCode">Needed input is not found.</exception>
    public async Task<int> ExecuteAsync(UlsAnalysisSpecification ulsAnalysisSpecification, CancellationToken ct)
    {
        // Taken before Run, so the logged duration also covers license checks, model loading and
        // validation, not only the network run.
        var startTime = DateTime.Now;

        try
        {
            await Run(ulsAnalysisSpecification, ct);
        }
        catch (ExceptionWithErrorCode)
        {
            // Errors that already carry a code pass through unchanged; every other exception is
            // logged with a timestamp and wrapped with code -100, including the plain Exceptions
            // thrown by Run and ReadJnlCommands.
            throw;
        }
        catch (Exception ex)
        {
            string errorText = $"{DateTime.Now:T}\t {ex.Message}.";
            Logger.LogError(errorText);
            throw new ExceptionWithErrorCode(ex, -100, errorText);
        }

        // The end time and duration are logged only on success; any exception skips them, and
        // success always returns 0.
        var endTime = DateTime.Now;
        LogContent.LogEnd(endTime);
        Logger.WriteLine(FormattableString.Invariant($"Duration: {endTime - startTime:g}"));
        return 0;
    }

    /// <summary>
    /// The order matters here. The JNL actions must be read before validation because they decide
    /// whether a buckling or yield check runs, and that in turn decides which files are required
    /// and whether the buckling model is loaded.
    /// </summary>
    private async Task Run(UlsAnalysisSpecification ulsAnalysisSpecification, CancellationToken ct)
    {
        // Check license for running ULS analysis
        CheckLicense("MELVENIX-RP-C201");
        if (executionOptions.Reconstruction)
        {
            CheckLicense("Reconstruction");
        }

        // ReadJnlCommands appends a default buckling run when no Run action exists, so runBuckling
        // is true whenever the JNL has no RUN or no JNL is given.
        var ulsActions = ReadJnlCommands(ulsAnalysisSpecification.UlsCommandFile);
        var runYield = ulsActions.Any(
                actions => actions is Actions.Run run && run.Directive is YieldCheck);
        var runBuckling = ulsActions.Any(
                actions => actions is Actions.Run run && run.Directive is BucklingCheck);
        ValidateUlsAnalysisSpecification(ulsAnalysisSpecification, runYield, runBuckling);

        // Stays null when no buckling run is requested; the modelLoader getters below receive it
        // either way.
        var bucklingModel = runBuckling ? modelLoader.LoadAndValidateBuckling(ulsAnalysisSpecification) : null;
        // The null-forgiving access relies on validation above having already thrown when
        // ModelFile is empty.
        var femFilePath = GetFilePath(ulsAnalysisSpecification.ModelFile!);
        var model = ElementModel.Open(femFilePath);
        var yieldModel = modelLoader.LoadYield(ulsAnalysisSpecification, model, ulsActions);
        // The selected elements are gathered from the FEM model together with the buckling and
        // yield models; they later become SelectedElements in the Sestra input.
        var allSelectedElements = modelLoader.GetSelectedElementsCheckMissing(model, modelLoader.GetBucklingModels(bucklingModel), yieldModel, ulsAnalysisSpecification);
        var femModel = new UlsFemModel(
            Path.GetDirectoryName(femFilePath)!,
            Path.GetFileName(femFilePath)!,
            WorkingDirectory);

        var builder = new UlsJnlWorkflowBuilder(
            modelLoader.GetBucklingModels(bucklingModel),
            femModel,
            modelLoader.GetEngineeringTolerances(bucklingModel),
            WorkingDirectory, executionOptions.ResultOutputConfiguration, yieldModel);
        // Materialized once, so the emptiness check and the network use the same node list.
        var ulsNodes = builder.BuildWorkflow(ulsActions).ToList();

        // An empty list means no RUN action produced a workflow node. ExecuteAsync wraps this
        // exception with code -100.
        if (ulsNodes.Count == 0)
        {
            throw new Exception($"No valid RUN command found in the JNL file {ulsAnalysisSpecification.UlsCommandFile}. Aborting execution...");
        }
        await RunAnalysisNetwork(ulsAnalysisSpecification, ct, bucklingModel, yieldModel, femFilePath, allSelectedElements, builder, ulsNodes);
    }

    /// <summary>
    /// Resolves and loads the JNL file, validates the command sequence, and guarantees at least one
    /// Run action. For example, a JNL holding only setup commands and no RUN gets a default
    /// buckling run named "buckling" appended.
    /// </summary>
    private IEnumerable<IExecutionAction> ReadJnlCommands(string ulsCommandFile)
    {
        var ulsJnlFile = GetFilePath(ulsCommandFile);
        var actions = new List<IExecutionAction>();
        // An empty resolved path skips loading entirely, so the list stays empty and ends up
        // holding only the default run.
        if (!string.IsNullOrEmpty(ulsJnlFile))
        {
            if (!File.Exists(ulsJnlFile))
            {
                throw new FileNotFoundException($"ULS command (JNL) file not found: {ulsJnlFile}. Verify the UlsCommandFile path in the input specification.", ulsJnlFile);
            }
            // LoadJnlCommands resolves the path itself, so it gets the path as given.
            actions = LoadJnlCommands(ulsCommandFile).ToList();
            var validationResult = UlsJnlValidator.ValidateCommandSequence(actions, false);
            if (!validationResult.IsValid)
            {
                // The validation errors are written out before throwing, because the exception
                // message only points to SCORE.MLG for details.
                LogJnlErrors(ulsJnlFile, validationResult);
                throw new Exception($"Error in buckling JNL file {ulsJnlFile}. Details can be found in the SCORE.MLG file.");
            }
        }
        // The default is always a buckling check, never a yield check.
        if (!actions.Any(x => x is Actions.Run))
        {
            actions.Add(new Actions.Run(new BucklingCheck
            {
                RunName = "buckling",
                RunDescription = "Default buckling run"
            }));
        }

        return actions;
    }

    /// <summary>
    /// Displacements come either from reconstruction (Reconstruction or RunFromResultsOnDisk)
    /// through a UlsReconstructionNode, or from a Sestra result-case handling node. The sequence is
    /// to create the network, define its nodes, post exactly one input message, signal completion,
    /// then await the network for up to seven days and close it.
    /// </summary>
    private async Task RunAnalysisNetwork(UlsAnalysisSpecification ulsAnalysisSpecification, CancellationToken ct,
        SifBucklingModel? bucklingModel, SifYieldModelJson? yieldModel, string femFilePath, IEnumerable<int> selectedElements,
        UlsJnlWorkflowBuilder workflowBuilder, List<IAnalysisNetworkNode> ulsNodes)
    {
        bool displacementConstructionWorkflow = executionOptions.Reconstruction || executionOptions.RunFromResultsOnDisk;

        // Assigned to the field before anything runs, so GetWorkProgress can report on the network
        // while it executes.
        analysis = new AnalysisNetwork(DegreeOfParallelism, ct);

        analysis.SetMessageQueueThrottling(200, 100);

        System.Diagnostics.Stopwatch timer = new ();
        var builder = new UlsAnalysisNetworkBuilder(results);
        var context = new UlsNetworkContext(
            displacementConstructionWorkflow ? new UlsReconstructionNode(displacementSourceFactory, modelLoader.GetBucklingModels(bucklingModel), executionOptions) : GetElementDisplacementProviderAndInput(ulsAnalysisSpecification),
            ulsNodes,
            workflowBuilder.NumberOfBucklingRuns,
            workflowBuilder.NumberOfYieldRuns,
            ReconstructionWorkflow);
        // The callback logs the temporary disk need in decimal megabytes, and only when it is
        // positive. For example, 2,500,000,000 bytes / 1,000,000 gives 2500 MB, with integer
        // division dropping any remainder.
        var ulsGraphNodes = builder.Build(context, (msg) =>
            {
                if (msg.SizeOfTemporaryStorageBytes > 0)
                {
                    Logger.WriteLine($"Disk requirement for temporary storage of displacements: {msg.SizeOfTemporaryStorageBytes/1000000} MB");
                }
            }
        );

        await analysis.Define([.. ulsGraphNodes], false);

        Logger.WriteLine($"{DateTime.Now:T} Starting ULS workflow execution.");
        timer.Start();

        // Input can only be posted after Define has set up the nodes; the choice between
        // reconstruction and Sestra input must match the first node chosen for the context above.
        await PostDisplacementInput(ulsAnalysisSpecification, displacementConstructionWorkflow, bucklingModel, yieldModel, femFilePath, selectedElements);
        // Called only after the single input message is posted, so no further input reaches the
        // network.
        await analysis.CompleteAsync();
        // The wait is bounded at seven days.
        await analysis.AwaitNetworkCompletionAsync(TimeSpan.FromDays(7));
        analysis.Close();
        timer.Stop();
        Logger.WriteLine($"Post processing duration (sec):\t{timer.Elapsed.TotalSeconds:F0}");

        Logger.WriteLine($"{DateTime.Now:T} Ending ULS workflow execution.");
        // The peak values are in bytes; dividing by 1,000,000 gives decimal megabytes.
        Logger.WriteLine($"Peak physical memory used: {Process.GetCurrentProcess().PeakWorkingSet64 / 1000000} MB");
        Logger.WriteLine($"Peak paged memory used: {Process.GetCurrentProcess().PeakPagedMemorySize64 / 1000000} MB");
    }

    /// <summary>
    /// Builds the one input message for the network's first node. The reconstruction branch gets a
    /// UlsReconstructionInput, and the other branch gets a Sestra pipeline input with resolved
    /// paths and the selected elements.
    /// </summary>
    private async Task PostDisplacementInput(UlsAnalysisSpecification ulsAnalysisSpecification,
        bool displacementConstructionWorkflow, SifBucklingModel? bucklingModel, SifYieldModelJson? yieldModel, string femFilePath, IEnumerable<int> selectedElements)
    {
        if (displacementConstructionWorkflow)
        {
            var inputMsg = CreateReconstructionInput(ulsAnalysisSpecification, bucklingModel, yieldModel, femFilePath);
            if (executionOptions.RunFromResultsOnDisk)
            {
                // With RunFromResultsOnDisk, the reconstruction reads displacements from the given
                // result file instead of computing them.
                inputMsg.DisplacementResultFile = GetFilePath(ulsAnalysisSpecification.ResultsInterfaceFile!);
                inputMsg.ReadDisplacementsFromFile = true;
            }
            await analysis!.PostMessageAsync(inputMsg);
        }
        else
        {
            // An empty LoadFile is left empty rather than resolved; validation has already warned
            // that the load is then taken from the model file.
            var loadFile = string.IsNullOrEmpty(ulsAnalysisSpecification.LoadFile) ? string.Empty : GetFilePath(ulsAnalysisSpecification.LoadFile);
            var elementInput = new SestraElementDisplacementPipelineInput
            {
                InputFilePath = GetFilePath(ulsAnalysisSpecification.SestraInputFile!),
                FemFilePath = femFilePath,
                LoadFilePath = loadFile,
                SelectedElements = [.. selectedElements],
                WorkingDirectory = WorkingDirectory,
                SestraPath = executionOptions.SestraPath
            };
            await analysis!.PostMessageAsync(elementInput);
        }
    }

    /// <summary>
    /// Fills the fixed inputs: resolved model path, buckling capacity models, yield model and
    /// thread counts. The specification-dependent properties are added afterwards.
    /// </summary>
    private UlsReconstructionInput CreateReconstructionInput(UlsAnalysisSpecification ulsAnalysisSpecification, SifBucklingModel? bucklingModel, SifYieldModelJson? yieldModel, string femFilePath)
    {
        var reconstructionInput = new UlsReconstructionInput
        {
            WorkingDirectory = WorkingDirectory,
            ModelFile = femFilePath,
            CapacityModels = [.. modelLoader.GetBucklingModels(bucklingModel)],
            YieldModel = yieldModel,
            NumberOfProcessingThreads = executionOptions.DegreeOfParallelism,
            NumberOfReconstructionThreads = NumberOfReconstructionThreads,
        };
        SetReconstructionProperties(reconstructionInput, ulsAnalysisSpecification);
        return reconstructionInput;
    }

    /// <summary>
    /// The specification parameter is not used; the node is created with no pipeline.
    /// </summary>
    private IAnalysisNetworkNode GetElementDisplacementProviderAndInput(UlsAnalysisSpecification ulsAnalysisSpecification)
    {
        return new SestraResultCaseDisplacementHandlingNode(displacementSourceFactory, pipeline: null);
    }

    /// <summary>
    /// Each required input that is missing or names a file that does not exist is traced as an
    /// error and throws an ArgumentException naming the specification property. An optional input
    /// that is missing (the JNL for buckling, the load file) only traces a warning. Every path is
    /// resolved through GetFilePath before the existence check.
    /// </summary>
    private void ValidateUlsAnalysisSpecification(UlsAnalysisSpecification ulsAnalysisSpecification, bool runYield, bool runBuckling)
    {
        var femFilePath = ulsAnalysisSpecification.ModelFile;
        if (string.IsNullOrEmpty(femFilePath))
        {
            var error = "An element model file (T*.FEM) is not given.";
            Trace.TraceError(error);
            throw new ArgumentException(error, nameof(ulsAnalysisSpecification.ModelFile));
        }
        femFilePath = GetFilePath(femFilePath);
        if (!File.Exists(femFilePath))
        {
            var error = "The element model ((T*.FEM) file " + femFilePath + " does not exist.";
            Trace.TraceError(error);
            throw new ArgumentException(error, nameof(ulsAnalysisSpecification.ModelFile));
        }

        // runBuckling can be true because of the default run even when no UlsCommandFile is given;
        // in that case only a warning is traced.
        if (runBuckling)
        {
            var ulsJnlFile = ulsAnalysisSpecification.UlsCommandFile;
            if (string.IsNullOrEmpty(ulsJnlFile))
            {
                Trace.TraceWarning("WARNING: A JNL file for the buckling run is not given. If needed, please add 'UlsCommandFile' to the input JSON file.");
            }
            else
            {
                ulsJnlFile = GetFilePath(ulsJnlFile);
                if (!File.Exists(ulsJnlFile))
                {
                    var error = $"The JNL file {ulsJnlFile} does not exist.";
                    Trace.TraceError(error);
                    throw new ArgumentException(error, nameof(ulsAnalysisSpecification.UlsCommandFile));
                }
            }
        }
        // Outside the reconstruction workflow, only these two workflow types get file checks. They
        // need the Sestra input file for a fresh run, or the .SIN result file when
        // RunFromResultsOnDisk is set.
        if (ReconstructionWorkflow)
        {
            ValidateReconstructionInput(ulsAnalysisSpecification);
        }
        else if (WorkflowType == UlsAnalysisWorkflows.PreProcessWithSestraLocalDisplacementProvider ||
                 WorkflowType == UlsAnalysisWorkflows.PostProcessLocalDisplacementProvider)
        {
            if (!executionOptions.RunFromResultsOnDisk)
            {
                var sestraInputFile = ulsAnalysisSpecification.SestraInputFile;
                if (string.IsNullOrEmpty(sestraInputFile))
                {
                    var error = "A Sestra run is needed, but a Sestra input file is not given.";
                    Trace.TraceError(error);
                    throw new ArgumentException(error, nameof(ulsAnalysisSpecification.SestraInputFile));
                }
                sestraInputFile = GetFilePath(sestraInputFile);
                if (!File.Exists(sestraInputFile))
                {
                    var error = "A Sestra run  is needed, but the specified Sestra input file " + sestraInputFile + " does not exist.";
                    Trace.TraceError(error);
                    throw new ArgumentException(error, nameof(ulsAnalysisSpecification.SestraInputFile));
                }
            }
            else
            {
                var resultForEachCheckpoint = ulsAnalysisSpecification.ResultsInterfaceFile;
                if (string.IsNullOrEmpty(resultForEachCheckpoint))
                {
                    var error = "A Sestra result (.SIN) file  is needed, but no such file were given.";
                    Trace.TraceError(error);
                    throw new ArgumentException(error, nameof(ulsAnalysisSpecification.ResultsInterfaceFile));
                }
                resultForEachCheckpoint = GetFilePath(resultForEachCheckpoint);
                if (!File.Exists(resultForEachCheckpoint))
                {
                    var error = "The specified Sestra result (.SIN) file does not exist: " + resultForEachCheckpoint + ".";
                    Trace.TraceError(error);
                    throw new ArgumentException(error, nameof(ulsAnalysisSpecification.ResultsInterfaceFile));
                }
            }
            // The load file is checked in both sub-branches above, whether Sestra runs or results
            // are read from disk.
            var sestraLoadFile = ulsAnalysisSpecification.LoadFile;
            if (string.IsNullOrEmpty(sestraLoadFile))
            {
                Trace.TraceWarning("A Sestra run is needed, but a load file is not given. It is assumed that the load is specified at the model file.");
            }
            else
            {
                sestraLoadFile = GetFilePath(sestraLoadFile);
                if (!File.Exists(sestraLoadFile))
                {
                    var error = "A Sestra run  is needed, but the load file " + sestraLoadFile + " does not exist.";
                    Trace.TraceError(error);
                    throw new ArgumentException(error, nameof(ulsAnalysisSpecification.LoadFile));
                }
            }
        }

        // A capacity model is required for any buckling run, including the default run added when
        // the JNL lacks a RUN command.
        if (runBuckling)
        {
            var ulsModelFile = ulsAnalysisSpecification.UlsModelFile;
            if (string.IsNullOrEmpty(ulsModelFile))
            {
                var error = "A buckling capacity model (JSON) file is not given.";
                Trace.TraceError(error);
                throw new ArgumentException(error, nameof(ulsAnalysisSpecification.UlsModelFile));
            }
            ulsModelFile = GetFilePath(ulsModelFile);
            if (!File.Exists(ulsModelFile))
            {
                var error = $"A buckling check is requested, but the specified buckling capacity model (JSON) file {ulsModelFile} does not exist.";
                Trace.TraceError(error);
                throw new ArgumentException(error, nameof(ulsAnalysisSpecification.UlsModelFile));
            }
        }
    }
}
