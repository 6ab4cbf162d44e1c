/*
 * Collects table write actions in a queue and submits them as Azure Table transactions when
 * Execute runs. Execute drains the queue, IngestInBatches groups the actions by partition key and
 * cuts each group into unstarted tasks of up to 100 actions, and an ActionBlock starts each
 * partition's tasks, handling up to 20 partitions at once. A batch made only of Add actions that
 * fails with a RequestFailedException is resubmitted as UpdateReplace actions for the same
 * entities.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using Azure;
using Azure.Data.Tables;
using OBBEBEX.One.Compute.StorageLibrary.Azure.Table;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace MELVENIX.Sesam.Results.Services.Utilities;

public class TableStorageWriter
{
    /// <summary>
    /// 100 is the Azure Table limit for one transaction, which must also keep all its actions in a
    /// single partition.
    /// </summary>
    private const int BatchSize = 100;
    /// <summary>
    /// The entity is kept beside its action so that a failed Add batch can be rebuilt as replace
    /// actions.
    /// </summary>
    private readonly ConcurrentQueue<Tuple<ITableEntity, TableTransactionAction>> operations;
    private readonly Uri tableUri;
    private readonly ILogger logger;

    public TableStorageWriter(Uri tableUri, ILogger? logger = null)
    {
        this.tableUri = tableUri;
        this.operations = new ConcurrentQueue<Tuple<ITableEntity, TableTransactionAction>>();
        this.logger = logger ?? NullLogger.Instance;
    }

    public void EnqueueTableOperation(ITableEntity entity, TableTransactionActionType operationType)
    {
        var newUploadOperation = new Tuple<ITableEntity, TableTransactionAction>(entity, new TableTransactionAction(operationType, entity));
        this.operations.Enqueue(newUploadOperation);
    }

    public async Task Execute()
    {
        // The count is taken once, so only that many entries are dequeued; anything enqueued
        // during Execute stays queued for a later call.
        var opCount = operations.Count;
        var toExecute = new List<Tuple<ITableEntity, TableTransactionAction>>();

        for (int i = 0; i < opCount; i++)
        {
            operations.TryDequeue(out var operation);
            if (operation != null)
            {
                toExecute.Add(operation);
            }
        }

        var tasks = IngestInBatches(toExecute);
        var block = new ActionBlock<List<Task>>(
            async opsOnPartition =>
            {
                // The tasks were created unstarted, so they run only here, and all batches of one
                // partition start together.
                opsOnPartition.ForEach(task => task.Start());
                await Task.WhenAll(opsOnPartition);
            },
            new ExecutionDataflowBlockOptions
            {
                MaxDegreeOfParallelism = 20
            });

        foreach (var task in tasks)
        {
            block.Post(task);
        }

        block.Complete();
        await block.Completion;
    }

    private ConcurrentBag<List<Task>> IngestInBatches(List<Tuple<ITableEntity, TableTransactionAction>> toExecute)
    {
        var tasks = new ConcurrentBag<List<Task>>();
        toExecute.GroupBy(tuple => tuple.Item1.PartitionKey).ToList().ForEach(grouping =>
        {
            var operations = grouping.ToList();
            var batchNr = 0;
            var processedOperations = GetOperations(operations, batchNr);
            var partitionTasks = new List<Task>();

            // For example, 250 actions in one partition give batches of 100, 100 and 50; batch 3
            // comes back empty and ends the loop.
            while (processedOperations.Any())
            {
                // The local copy gives each task's closure its own batch rather than the loop
                // variable that is reassigned below.
                var processedBatch = processedOperations;
                var task = new Task(() =>
                {
                    try
                    {
                        var processedBatchTableActions = processedBatch.Select(t => t.Item2).ToList();
                        ExecuteBatchWithRetries(processedBatchTableActions).Wait();
                    }
                    catch (AggregateException e)
                    {
                        // Wait wraps failures in AggregateException, so the inner exceptions are
                        // searched; other failures, or batches holding any non-Add action, are
                        // neither resubmitted nor rethrown.
                        if (e.InnerExceptions.OfType<RequestFailedException>().Any())
                        {
                            if (processedBatch.Select(b => b.Item2).All(to => to.ActionType == TableTransactionActionType.Add))
                            {
                                logger.LogError(e, "insert failed");
                                // UpdateReplace overwrites any existing entity with the same keys
                                // instead of failing on it as Add does.
                                var replaceOperations = processedBatch.Select(o => new TableTransactionAction(TableTransactionActionType.UpdateReplace, o.Item1)).ToList();
                                ExecuteBatchWithRetries(replaceOperations).Wait();
                            }
                        }
                    }
                });

                partitionTasks.Add(task);

                batchNr++;
                processedOperations = GetOperations(operations, batchNr);
            }

            tasks.Add(partitionTasks);
        });
        return tasks;
    }

    private Task<Response<IReadOnlyList<Response>>> ExecuteBatchWithRetries(IEnumerable<TableTransactionAction> tableTransactionActions)
    {
        // A new table helper is built from the table URI on every call, and the transaction task
        // is returned for the caller to wait on.
        var tableHelper = new AzureStorageTableHelper<TableEntity>(tableUri);
        try
        {
            var transactionalBatch = tableHelper.TableClient.SubmitTransactionAsync(tableTransactionActions);
            return transactionalBatch;
        }
        catch (TableTransactionFailedException e)
        {
            // FailedTransactionActionIndex is the position of the failing action within the
            // submitted batch.
            logger.LogError(e, $"Failed to execute batch operation. Entity that caused the error: {e.FailedTransactionActionIndex}");
            throw;
        }
    }

    private static List<Tuple<ITableEntity, TableTransactionAction>> GetOperations(IEnumerable<Tuple<ITableEntity, TableTransactionAction>> operations, int batch)
    {
        // Batch n covers actions n*100 to n*100+99; past the end it returns an empty list.
        return operations.Skip(batch * BatchSize).Take(BatchSize).ToList();
    }
}
