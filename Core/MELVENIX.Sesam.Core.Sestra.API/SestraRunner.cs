/*
 * Runs a Sestra analysis through the gRPC client, feeding its streamed results to a listener that
 * a subclass supplies. RunSestra picks a working directory, asks GetSestraListener for the
 * listener, checks the executable path, runs the job, logs the path and timing figures, and then
 * disposes the client.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using MELVENIX.Sesam.Core.Workflow.Network;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;
using OBBEBEX.Sestra.API;

namespace MELVENIX.Sesam.Core.Sestra.API;

public abstract class SestraRunner : ISestra
{
    private readonly IPostProcessingPipeline pipeline;
    private ISestraElementCompletion displacementCompletion;

    /// <summary>
    /// Subclasses build the result listener here; RunSestra passes its own arguments through
    /// together with the pipeline given at construction.
    /// </summary>
    protected abstract ISestraSummaryResultListenerN GetSestraListener(
        IPostProcessingPipeline pipeline,
        IEnumerable<int> selectedElements,
        IEnumerable<SesamFiniteElementType> validElementTypes,
        bool cacheDisplacementsOnDisk,
        string workingDirectory);

    protected SestraRunner(IPostProcessingPipeline pipeline, ISestraElementCompletion displacementCompletion)
    {
        this.pipeline = pipeline;
        this.displacementCompletion = displacementCompletion;
    }

    protected ISestraElementCompletion DisplacementCompletion => this.displacementCompletion;

    public void RunSestra(
            IEnumerable<int> selectedElements,
            IEnumerable<SesamFiniteElementType> validElementTypes,
            string inputFilePath,
            string femFilePath,
            string loadFilePath,
            bool cacheDisplacementsOnDisk,
            string sestraPath,
            string workingDirectory)
    {
        // An empty or null working directory falls back to the process's current directory.
        if (string.IsNullOrEmpty(workingDirectory))
            workingDirectory = Environment.CurrentDirectory;

        // The listener is created before the executable path is checked, so a missing path still
        // throws after this call.
        var sestraResultListener = this.GetSestraListener(
            this.pipeline, selectedElements, validElementTypes, cacheDisplacementsOnDisk, workingDirectory);
        var sestraInfo = new SestraInfo();

        if (string.IsNullOrEmpty(sestraPath))
            throw new Exception("Path to the Sestra executable could not be found. Ensure Sestra version 11.2-00 or later is installed.");

        // The using block disposes the client after both the run and the timing log, so the
        // elapsed-time properties are read while it still exists.
        using (var sestraAPI = new SestraGrpcAPI(sestraPath, string.Empty, workingDirectory))
        {
        sestraAPI.RunSestra(inputFilePath, femFilePath, loadFilePath,
                sestraResultListener, sestraInfo);

            Logger.WriteLine("Path to Sestra executable: " + sestraPath, true);
            Logger.LogInfo($"Sestra gRPC timings: process start={sestraAPI.ProcessStartElapsed.TotalSeconds:F2}s, channel setup={sestraAPI.ChannelSetupElapsed.TotalSeconds:F2}s, stream read={sestraAPI.StreamReadElapsed.TotalSeconds:F2}s, dispatch={sestraAPI.DispatchElapsed.TotalSeconds:F2}s, engine CPU={sestraAPI.EngineCpuTime.TotalSeconds:F2}s", true);
        }
    }
}
