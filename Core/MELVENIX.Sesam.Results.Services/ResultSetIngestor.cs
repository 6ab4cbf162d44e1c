/*
 * Writes results straight to an Azure table and reads them back by partition, converting with
 * ResultEntityConversionHelper. Each ingest converts results to entities and submits them as Add
 * actions through a new TableStorageWriter; nothing is buffered, so Flush completes at once.
 */
using System.Linq;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Azure.Data.Tables;
using OBBEBEX.One.Compute.StorageLibrary.Azure.Table;
using MELVENIX.Sesam.Results.Services.Interfaces;
using MELVENIX.Sesam.Results.Services.Utilities;
using OBBEBEX.One.Compute.StorageLibrary.Table;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace MELVENIX.Sesam.Results.Services;

public class ResultSetIngestor : IResultSetIngestor, IResultReader
{
    private readonly IPartitionFunction partitionFunction;
    private readonly Uri resultUri;
    private readonly ILogger logger;

    public ResultSetIngestor(IPartitionFunction partitionFunction, Uri resultUri, ILogger? logger = null)
    {
        this.partitionFunction = partitionFunction;
        this.resultUri = resultUri;
        TableHelper = new AzureStorageTableHelper<TableEntity>(resultUri);
        this.logger = logger ?? NullLogger.Instance;
    }

    private AzureStorageTableHelper<TableEntity> TableHelper { get; }

    public async Task IngestResults(IEnumerable<Result> results)
    {
        // Each result's partition key comes from the partition function, so one call may span many
        // partitions.
        var entities = results.Select(result => ResultEntityConversionHelper.ConvertToTableEntity(result, partitionFunction.GetPartition(result)));
        await Insert(entities);
    }

    public async Task IngestResults(IEnumerable<Result> results, string partition)
    {
        // Every result goes under the given partition, and the partition function is ignored.
        var entities = results.Select(result => ResultEntityConversionHelper.ConvertToTableEntity(result, partition));
        await Insert(entities);
    }

    public Task Flush()
    {
        return Task.CompletedTask;
    }

    public async Task<IEnumerable<Result>> ReadResults(string partitionId)
    {
        var partition = TableHelper.GetPartition(partitionId);
        var tableEntities = await TableHelper.ExecuteQueryAsync(partition);
        // The conversion is lazy: entities become results, and an invalid Value throws, only when
        // the caller enumerates.
        return tableEntities.Select(ResultEntityConversionHelper.ConvertToResult);
    }

    private async Task Insert(IEnumerable<TableEntity> tableEntities)
    {
        // A fresh writer per call keeps one call's queued actions apart from another's.
        var writer = new TableStorageWriter(resultUri, logger);
        foreach (var tableEntity in tableEntities)
        {
            writer.EnqueueTableOperation(tableEntity, TableTransactionActionType.Add);
        }
        await writer.Execute();
    }
}
