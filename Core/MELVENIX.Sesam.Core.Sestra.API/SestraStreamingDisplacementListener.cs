/*
 * Streams result-case descriptors from the base listener's callbacks into a bounded channel, which
 * one background task drains. For each descriptor, the task instances element results once every
 * displacement of that case is cached, then frees that case from memory. The consumer task starts
 * only after the displacement cache is initialized and the model is completed. Stop closes the
 * writer, waits for the consumer to drain the queue, and rethrows any consumer failure. When the
 * queue is full the producer blocks, and the listener records that performance was limited.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using MELVENIX.Sesam.Core.Workflow.Network;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.Core.Sestra.API;

/// <summary>
/// Sestra listener that streams result cases directly into sif API element instances.
/// Downstream listeners (e.g. SESTRA Shell Listener) operate on a per-element-instance (global beam id)
/// basis to avoid the need for spanning trees and element grouping across constraint/shell/line elements.
/// </summary>
public class SestraStreamingDisplacementListener : SestraDisplacementListenerBase, IStreamingListener
{
    /// <summary>
    /// Guards lazy creation of the channel, so that concurrent first callers share one instance.
    /// </summary>
    private readonly object _channelInitLock = new();
    private Channel<double[]>? _resultCaseChannel;
    private Task? _processingTask;
    /// <summary>
    /// Set the first time a producer has to wait for queue space, and never reset.
    /// </summary>
    private bool _performanceWasLimited;

    public SestraStreamingDisplacementListener(
        List<int> externalElements,
        IEnumerable<SesamFiniteElementType> validElementTypes,
        ISestraElementCompletion instanceCompletion,
        string workingFolder)
        : base(externalElements, validElementTypes, instanceCompletion, workingFolder)
    {
        // Default queue limit; GetChannel reads it only when it creates the channel, so later
        // changes have no effect.
        MaxResultCaseQueueSize = 100;
    }

    /// <summary>
    /// Maximum number of result cases that may remain queued while the consumer is running behind.
    /// </summary>
    public int MaxResultCaseQueueSize { get; set; }

    public bool PerformanceWasLimited() => _performanceWasLimited;

    public override void Stop()
    {
        // TryComplete does not throw if the channel was already completed, for example by the
        // fault continuation, and it lets the consumer loop exit once the queue is drained.
        GetChannel().Writer.TryComplete();

        // Null if the cache was never initialized; otherwise this blocks until the consumer
        // finishes and rethrows its exception.
        _processingTask?.GetAwaiter().GetResult();

        ThrowIfNoResultCasesReceived();
    }

    /// <summary>
    /// Gets internal element IDs of element <paramref name="externalElementId"/>.
    /// </summary>
    /// <returns><c>true</c> when lookup succeeds; otherwise <c>false</c>.</returns>
    bool IStreamingListener.GetNodesInternalOnElementExternal(int externalElementId, out List<int> nodesInternal)
    {
        if (!ModelListener.GetElementInternalForElementExternal(externalElementId, out int internalElementId))
        {
            // null! meets the non-nullable out contract on failure.
            nodesInternal = null!;
            return false;
        }

        return ModelListener.GetGlobalNodesInternalOnElementInternal(internalElementId, out nodesInternal);
    }

    /// <summary>
    /// Gets internal node IDs of internal element <paramref name="internalElementId"/>.
    /// </summary>
    /// <returns><c>true</c> when lookup succeeds; otherwise <c>false</c>.</returns>
    bool IStreamingListener.GetNodesInternalOnElementInternal(int internalElementId, out List<int>? nodesInternal)
    {
        return ModelListener.GetGlobalNodesInternalOnElementInternal(internalElementId, out nodesInternal);
    }

    /// <summary>
    /// Gets internal element ID of element <paramref name="externalElementId"/>.
    /// </summary>
    /// <returns><c>true</c> when lookup succeeds; otherwise <c>false</c>.</returns>
    bool IStreamingListener.GetElementInternalForElementExternal(int externalElementId, out int internalElementId)
    {
        return ModelListener.GetElementInternalForElementExternal(externalElementId, out internalElementId);
    }

    ISestraElementCompletion IStreamingListener.GetElementCompletion()
    {
        return InstanceCompletion;
    }

    /// <summary>
    /// Creates the <see cref="IDisplacementCache"/> to be used by this listener.
    /// </summary>
    protected override IDisplacementCache CreateDisplacementCache()
    {
        return DisplacementCacheFactory.Create(
            false,
            ModelListener.GetNumberOfRelevantNodesInModel(),
            ModelListener.GetRegisteredNodesInternalSorted(),
            WorkingFolder,
            ModelListener.GetDisplacementTransformer());
    }

    protected override void HandleResultCase(double[] rdresref)
    {
        EnqueueResultCase(rdresref);
    }

    protected override void HandleStoredDisplacement(int caseId, int nodeId, List<int> relatedElements, double[] rdresref)
    {
        // The consumer skips cases whose displacements are not all stored yet, so enqueuing after
        // each stored displacement lets a later descriptor trigger processing.
        EnqueueResultCase(rdresref);
    }

    protected override void OnDisplacementCacheInitialized()
    {
        // Completes the model before the consumer starts instancing result cases.
        InstanceCompletion.CompleteModel();

        _processingTask = ProcessResultCases();
        // On fault, completes the writer with the inner exception, so a producer blocked in
        // WriteAsync fails instead of waiting forever.
        _processingTask.ContinueWith(
            t => GetChannel().Writer.TryComplete(t.Exception?.InnerException),
            CancellationToken.None,
            TaskContinuationOptions.OnlyOnFaulted | TaskContinuationOptions.ExecuteSynchronously,
            TaskScheduler.Default);
    }

    private Channel<double[]> GetChannel()
    {
        // Fast path that skips the lock once the channel exists.
        if (_resultCaseChannel is not null)
        {
            return _resultCaseChannel;
        }

        lock (_channelInitLock)
        {
            // Capacity is at least 1, so a limit of 0 becomes 1; Wait mode blocks writers rather
            // than dropping items, and SingleReader matches the single consumer task.
            return _resultCaseChannel ??= Channel.CreateBounded<double[]>(new BoundedChannelOptions(Math.Max(1, MaxResultCaseQueueSize))
            {
                SingleReader = true,
                FullMode = BoundedChannelFullMode.Wait,
            });
        }
    }

    private void EnqueueResultCase(double[] rdresref)
    {
        ChannelWriter<double[]> writer = GetChannel().Writer;
        // Fails when the queue is full or the channel is closed.
        if (writer.TryWrite(rdresref))
        {
            return;
        }

        _performanceWasLimited = true;
        // Blocks the calling thread until space frees up, and throws if the channel was completed.
        writer.WriteAsync(rdresref).AsTask().GetAwaiter().GetResult();
    }

    private async Task ProcessResultCases()
    {
        if (InstanceCompletion is not ISestraElementInstance elementInstance)
        {
            throw new InvalidOperationException($"{nameof(InstanceCompletion)} does not implement {nameof(ISestraElementInstance)}.");
        }

        ChannelReader<double[]> reader = GetChannel().Reader;
        int maxActualResultQueueSize = 0;

        while (true)
        {
            // Drains everything available before awaiting again.
            while (reader.TryRead(out double[]? rdresref))
            {
                // Count + 1 includes the item just read; with 3 items still queued, the recorded
                // size is 4.
                maxActualResultQueueSize = Math.Max(maxActualResultQueueSize, reader.Count + 1);
                ProcessResultCase(elementInstance, rdresref);
            }

            // Returns false only after the writer completed and the queue is empty, which ends the
            // loop.
            if (!await reader.WaitToReadAsync().ConfigureAwait(false))
            {
                break;
            }
        }

        FinalizeProcessing(maxActualResultQueueSize);
    }

    private void ProcessResultCase(ISestraElementInstance elementInstance, double[] rdresref)
    {
        // Element 1 of the descriptor holds the case id as a double.
        int caseId = (int)rdresref[1];
        if (!DisplacementCache.AllDisplacementStored(caseId))
        {
            return;
        }

        IDictionary<int, double[]>? displacement = DisplacementCache.GetDisplacement(caseId, ModelListener.GetLengthConversionFactor());
        elementInstance.Instance(rdresref, displacement, 1d);

        // Releases the case's displacements from RAM once instancing is done.
        DisplacementCache.ClearResultCaseFromMemory(caseId);
    }

    private void FinalizeProcessing(int maxActualResultQueueSize)
    {
        Logger.LogInfo($"The maximum size of the result case processing queue was {maxActualResultQueueSize} (the program-specified limit is {MaxResultCaseQueueSize}).", true);

        DisplacementCache?.Flush();
        // Reached only when the loop ends normally; a consumer exception skips the flush and
        // completion.
        Stopped = true;
        InstanceCompletion.Complete();
    }
}
