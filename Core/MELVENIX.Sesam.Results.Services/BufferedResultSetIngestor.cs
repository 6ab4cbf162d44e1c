/*
 * Buffers incoming results by partition key and writes them through an inner ingestor once enough
 * ingest calls have piled up or Flush is called. The buffer and its call counter are changed only
 * while holding a static Mutex, so every instance in the process shares that lock. Flush snapshots
 * and empties the buffer under the lock, then writes each partition through the inner ingestor
 * with bounded parallelism.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using MELVENIX.Sesam.Results.Services.Interfaces;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace MELVENIX.Sesam.Results.Services;

public class BufferedResultSetIngestor : IResultSetIngestor, IResultReader
{
    private readonly IPartitionFunction partitionFunction;
    private readonly ConcurrentDictionary<string, ConcurrentBag<Result>> structuralBuffer = new();
    private readonly int bufferLimit;
    private readonly IResultSetIngestor resultSetIngestor;
    /// <summary>
    /// Counts IngestResults calls since the last flush, not individual results.
    /// </summary>
    private int bufferSize;
    private readonly int maxDegreeOfParallelism;
    private readonly ILogger logger;
    /// <summary>
    /// Because it is static, one lock serializes buffer updates and flush snapshots across all
    /// instances.
    /// </summary>
    private static readonly Mutex PrepDataMutex = new();

    public BufferedResultSetIngestor(IPartitionFunction partitionFunction, Uri tableUri, int bufferLimit,
        int maxDegreeOfParallelism = 20, ILogger? logger = null)
    {
        // The inner ingestor built here gets no logger.
        resultSetIngestor = new ResultSetIngestor(partitionFunction, tableUri, null);
        this.partitionFunction = partitionFunction;
        this.bufferLimit = bufferLimit;
        this.maxDegreeOfParallelism = maxDegreeOfParallelism;
        this.logger = logger ?? NullLogger.Instance;
    }

    public BufferedResultSetIngestor(IPartitionFunction partitionFunction, IResultSetIngestor ingestor, int bufferLimit, int maxDegreeOfParallelism = 20, ILogger? logger = null)
    {
        resultSetIngestor = ingestor;
        this.partitionFunction = partitionFunction;
        this.bufferLimit = bufferLimit;
        this.maxDegreeOfParallelism = maxDegreeOfParallelism;
        this.logger = logger ?? NullLogger.Instance;
    }

    /// <summary>
    /// For example, with bufferLimit 3, the third buffered IngestResults call makes this true and
    /// triggers a flush.
    /// </summary>
    public bool IsBufferAtLimit => bufferSize >= bufferLimit;

    /// <summary>
    /// Reads go straight to the inner ingestor, so results still in the buffer are not returned
    /// until flushed.
    /// </summary>
    public Task<IEnumerable<Result>> ReadResults(string partitionId)
    {
        return resultSetIngestor.ReadResults(partitionId);
    }

    /// <summary>
    /// Bypasses the buffer and writes directly under the given partition; Flush uses it for each
    /// buffered partition.
    /// </summary>
    public async Task IngestResults(IEnumerable<Result> results, string partition)
    {
        await resultSetIngestor.IngestResults(results, partition);
    }

    public async Task IngestResults(IEnumerable<Result> results)
    {
        PrepDataMutex.WaitOne();
        try
        {
            foreach (var result in results)
            {
                var partitionKey = partitionFunction.GetPartition(result);
                if (!structuralBuffer.TryGetValue(partitionKey, out _))
                {
                    structuralBuffer[partitionKey] = new ConcurrentBag<Result>();
                }
                structuralBuffer[partitionKey].Add(result);
            }

            IncreaseBufferCount();
        }
        finally
        {
            PrepDataMutex.ReleaseMutex();
        }

        var tasks = new List<Task>();

        if (IsBufferAtLimit)
        {
            tasks.Add(Flush());
        }

        await Task.WhenAll(tasks);
    }

    public async Task Flush()
    {
        PrepDataMutex.WaitOne();
        // The arrays copy the bags' current contents, so results added after the lock is released
        // go into the emptied buffer and wait for the next flush.
        var copyFromBuffer = structuralBuffer.ToDictionary(t => t.Key, y => y.Value.ToArray());
        structuralBuffer.Clear();
        ResetBuffer();
        // No await happens between WaitOne and ReleaseMutex, which matters because a Mutex must be
        // released on the thread that acquired it.
        PrepDataMutex.ReleaseMutex();

        var flushBlock = new ActionBlock<string>(async partitionKey =>
            {
                await IngestResults(copyFromBuffer[partitionKey], partitionKey);
            }
            ,
            new ExecutionDataflowBlockOptions { MaxDegreeOfParallelism = maxDegreeOfParallelism });

        foreach (var partitionKey in copyFromBuffer.Keys)
        {
            flushBlock.Post(partitionKey);
        }

        flushBlock.Complete();
        await flushBlock.Completion;
    }

    private void IncreaseBufferCount()
    {
        Interlocked.Increment(ref bufferSize);
    }

    private void ResetBuffer()
    {
        Interlocked.Exchange(ref bufferSize, 0);
    }
}
