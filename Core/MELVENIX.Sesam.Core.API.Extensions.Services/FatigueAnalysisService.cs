/*
 * Exposes a gRPC service that starts one fatigue analysis at a time and reports on it. Run checks
 * that the object container resolves the fatigue command, builds a specification and execution
 * options from the request, and starts the analysis on a thread-pool task without awaiting it. The
 * run and its task are held in static fields, so every service instance and call shares them.
 * GetWorkStatus reads that shared run, so its status always describes the most recently started
 * run, whatever work id the request carries.
 */
using Microsoft.Extensions.Logging;
using MELVENIX.Sesam.Core.API.Fatigue.Grpc;
using MELVENIX.Sesam.Core.CLI.Commands.Fatigue;
using MELVENIX.Sesam.Core.Messages;
using MELVENIX.Sesam.Core.Sestra;
using Grpc.Core;
using Sesam.Connector.Interfaces;
using ICommand = Sesam.Connector.Interfaces.ICommand;

namespace MELVENIX.Sesam.Core.API.Extensions.Services;

public class FatigueAnalysisService : FatigueService.FatigueServiceBase
{
    private readonly IObjectContainer? container;
    private readonly ILogger<FatigueAnalysisService> logger;
    /// <summary>
    /// Task of the most recently started run, shared by all instances; Run refuses a new start
    /// while this task has not completed.
    /// </summary>
    static Task<int>? currentFatigueTask;
    /// <summary>
    /// Most recently started run, which GetWorkStatus queries; it stays set after it finishes, so
    /// its final status remains readable.
    /// </summary>
    static FatigueAnalysisRun? currentFatigueRun;
    public FatigueAnalysisService(ILogger<FatigueAnalysisService> logger, IObjectContainer objectContainer)
    {
        this.logger = logger;
        this.container = objectContainer;
    }

    /// <summary>
    /// Starts fatigue runs.
    /// </summary>
    public override async Task<WorkStatusInfo> Run(FatigueAnalysisInput fatigueInput, ServerCallContext context)
    {
        // Awaiting an already completed task only satisfies the async signature; the rest of the
        // method runs synchronously.
        await Task.CompletedTask;
        // A faulted or cancelled task also counts as completed, so a run that failed does not
        // block the next one.
        if (currentFatigueTask != null && !currentFatigueTask.IsCompleted)
        {
            Console.Error.WriteLine("A run is in progress. No fatigue run may be started while another run is in progress.");
            return new WorkStatusInfo { Message = "A run is in progress. No fatigue run may be started while another run is in progress.", StatusCode = -1 };
        }

        // The pattern match fails both when the container is null and when the registered object
        // is a different type, and both cases give the same error reply.
        if (this.container?.GetObject<ICommand>("FatigueAnalysisCommand") is not MELVENIX.Sesam.Core.CLI.Commands.Fatigue.FatigueAnalysisCommand fatigueCommand)
        {
            return new WorkStatusInfo { Message = "FatigueAnalysisCommand command not found.", StatusCode = -1 };
        }

        Console.WriteLine("Run: Found fatigue command instance");

        // get a work id
        var workId = Guid.NewGuid().ToString();
        Console.WriteLine($"Running fatigue analysis. Work id = {workId}.");


        var fatigueAnalysisSpecification = new FatigueAnalysisSpecification
        {
            ModelFile = fatigueInput.ModelFile,
            LoadFile = fatigueInput.LoadFile,
            SestraInputFile = fatigueInput.SestraInputFile,
            HotSpotCommandFile = fatigueInput.HotSpotCommandFile,
            HotSpotModelFile = fatigueInput.HotSpotModelFile,
            ScreeningCommandFile = fatigueInput.ScreeningCommandFile,
            ScreeningModelFile = fatigueInput.ScreeningModelFile,
        };
        var options = new FatigueExecutionOptions
        {
            InputRootDirectory = fatigueInput.InputRootDirectory,
            WorkingDirectory = fatigueInput.Options.WorkingDirectory,
            DegreeOfParallelism = fatigueInput.Options.DegreeOfParallelism,
            SnCurvesPath = fatigueInput.SnCurvesPath,
            UserDefinedSnCurvesPath = fatigueInput.UserDefinedSnCurvesPath,
            VerboseLogging = fatigueInput.Options.VerboseLogging,
            WorkflowType = FatigueAnalysisWorkflows.FatigueAnalysis,
            CheckHotSpots = fatigueInput.RunHotSpotCheck,
            Screen = fatigueInput.RunScreeningCheck,
        };

        currentFatigueRun = new FatigueAnalysisRun(options, container.GetObject<IDisplacementSourceFactory>());
        // Task.Run returns at once, so the reply below is sent while the analysis continues in the
        // background.
        currentFatigueTask = Task.Run(() => currentFatigueRun.ExecuteAsync(fatigueAnalysisSpecification, CancellationToken.None));

        // These progress figures are fixed starting values, 0 completed and 100 remaining, and are
        // not read from the run.
        var taskProgress = new TaskProgress
        {
            TaskId = "Task1",
            Completed = 0,
            Remaining = 100
        };
        var workInfo = new WorkStatusInfo
        {
            WorkId = workId,
            Message = "Fatigue analysis started.",
            StatusCode = 2,
        };
        workInfo.TaskProgress.Add(taskProgress);
        return workInfo;
    }
    public override async Task<WorkStatusInfo> GetWorkStatus(WorkStatusRequest request, ServerCallContext context)
    {
        await Task.CompletedTask;
        var status = currentFatigueRun?.GetWorkStatus();
        if (status == null)
        {
            return new WorkStatusInfo { Message = "No work scheduled", StatusCode = -1 };
        }

        // The status value is cast to its integer for StatusCode, and the work id is echoed from
        // the request, falling back to empty.
        var statusInfo =  new WorkStatusInfo
        {
            WorkId = request.WorkId ?? string.Empty,
            Message = status.Message ?? string.Empty,
            StatusCode = (int)status.Status,
            TotalProgress = status.Progress, 
        };
        return statusInfo;
    }
}
