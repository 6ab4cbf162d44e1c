/*
 * Runs Sestra for one pipeline input and streams its output through a post-processing pipeline.
 * Map first validates the input and, if no pipeline was injected, creates one that publishes each
 * pushed object through the network orchestrator. It then gets a runner from GetSestraRunner,
 * which asks the subclass for its completion. It pushes a ResultCaseLookupMessage and only then
 * starts the run. The sestraIsCompleted flag is false while a run is in progress, and Dispose
 * waits on it.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using MELVENIX.Sesam.Core.Messages;
using MELVENIX.Sesam.Core.Workflow.Network;
using MELVENIX.Sesam.Core.Workflow.Network.Nodes;
using MELVENIX.Sesam.Core.Workflow.Sestra.Messages;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.Nodes;
using MELVENIX.Sesam.Core.Sestra;
using static System.Diagnostics.Trace;
public abstract class SestraElementDisplacementMappingNode
    : MappingNode<SestraElementDisplacementPipelineInput>,
        IDisposable
{
    /// <summary>
    /// Starts as true, so Dispose returns at once on a node that has never run. It is volatile so
    /// that the thread spinning in Dispose sees the write made by the thread running Map.
    /// </summary>
    private volatile bool sestraIsCompleted = true;
    private readonly IDisplacementSourceFactory sestraFactory;

    /// <summary>
    /// Null until Map runs, unless a pipeline was injected through the constructor.
    /// </summary>
    private IPostProcessingPipeline pipeline;
    
    protected abstract ISestraElementCompletion GetSestraCompletion(
        IPostProcessingPipeline pipeline
    );

    protected SestraElementDisplacementMappingNode(
        IDisplacementSourceFactory sestraFactory,
        IPostProcessingPipeline pipeline = null
    )
    {
        this.pipeline = pipeline;
        this.sestraFactory = sestraFactory;
    }

    protected override void Map(
        IAnalysisNetworkOrchestrator networkOrchestrator,
        SestraElementDisplacementPipelineInput input
    )
    {
        ValidateInput(input);
        
        // The pipeline is created on the first Map call only; later runs reuse the same
        // orchestrator-backed pipeline.
        pipeline ??= new Pipeline(networkOrchestrator);
       
        // A null selection becomes an empty sequence, so the runner never receives null.
        var elements = input.SelectedElements ?? Enumerable.Empty<int>();
        var alsoConvertFemFile = input.SestraPath;
        var sestra = GetSestraRunner(sestraFactory, pipeline);
        string workingDirectory = input.WorkingDirectory;
        Logger.WriteLine($"{DateTime.Now:T} Starting Sestra run.");
        try
        {
            // The flag is cleared inside the try, so the finally restores it even when the push or
            // the run throws.
            sestraIsCompleted = false;
            // With the default Pipeline, Push blocks until publishing finishes, so the lookup
            // message has been published before RunSestra starts.
            pipeline.Push(new ResultCaseLookupMessage());
            sestra.RunSestra(
                elements,
                input.ValidElementTypes,
                input.InputFilePath,
                input.FemFilePath,
                input.LoadFilePath,
                input.CacheDisplacementsOnDisk,
                alsoConvertFemFile,
                workingDirectory
            );
            Logger.WriteLine($"{DateTime.Now:T} Sestra run completed.");
        }
        finally
        {
            sestraIsCompleted = true;
        }
    }

    protected virtual ISestra GetSestraRunner(
        IDisplacementSourceFactory sestraFactory,
        IPostProcessingPipeline pipeline
    )
    {
        // Reads the fields rather than the arguments; Map passes those same fields, so the values
        // match.
        var completion = GetSestraCompletion(this.pipeline);
        return this.sestraFactory.CreateBatchDisplacementRunner(this.pipeline, completion);
    }

    private class Pipeline(IAnalysisNetworkOrchestrator networkOrchestrator)
        : IPostProcessingPipeline
    {
        /// <summary>
        /// GetAwaiter().GetResult() blocks the calling thread and rethrows the publish exception
        /// itself, not an AggregateException.
        /// </summary>
        public void Push(object input)
        {
            // Synchronous for now for simplicity - we can still move on to the next element while this is working
            networkOrchestrator.PublishAsync(input).GetAwaiter().GetResult();
        }
    }

    /// <summary>
    /// Checks run in order (null input, FEM path, FEM file exists, input path, input file exists),
    /// and the first failure throws ArgumentException before any pipeline or runner is created.
    /// </summary>
    private void ValidateInput(SestraElementDisplacementPipelineInput input)
    {
        if (input == null)
        {
            throw new ArgumentException(paramName: nameof(input), message: "No input given");
        }

        if (string.IsNullOrEmpty(input.FemFilePath))
        {
            throw new ArgumentException(paramName: nameof(input), message: "No FEM file given");
        }

        if (!File.Exists(input.FemFilePath))
        {
            throw new ArgumentException(
                paramName: nameof(input),
                message: $"The given FEM file {input.FemFilePath} does not exist"
            );
        }

        if (string.IsNullOrEmpty(input.InputFilePath))
        {
            throw new ArgumentException(
                paramName: nameof(input),
                message: "No input (.inp) file given"
            );
        }

        if (!File.Exists(input.InputFilePath))
        {
            throw new ArgumentException(
                paramName: nameof(input),
                message: $"The given input file {input.InputFilePath} does not exist"
            );
        }
        
        // An empty working directory skips this step. A missing directory is created, and if
        // creation fails the exception leaves Map before the run starts.
        if (!string.IsNullOrEmpty(input.WorkingDirectory)
            && !Directory.Exists(input.WorkingDirectory))
        {
            TraceWarning($"Working directory {input.WorkingDirectory} does not exist. Attempting to create it...");
            Directory.CreateDirectory(input.WorkingDirectory);
            TraceInformation($"Working directory {input.WorkingDirectory} created.");
        }
    }

    public void Dispose()
    {
        // Spins until a running Map has finished; returns at once if no run is in progress.
        for (SpinWait spinWait = new(); !sestraIsCompleted; spinWait.SpinOnce()) { }
    }
}
