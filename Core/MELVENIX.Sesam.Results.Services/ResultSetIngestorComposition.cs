/*
 * Sends each batch of results to two ingestors, one partitioned for result-set lookups and one for
 * member lookups, and exposes each of them as a reader. The convenience constructors choose a
 * buffered ingestor for the result-set table when a buffer size is given, and two unbuffered ones
 * otherwise; the internal subclass fixes the unbuffered choice.
 */
using System.Linq;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Azure.Data.Tables;
using OBBEBEX.One.Compute.StorageLibrary.Azure.Table;
using MELVENIX.Sesam.Results.Services.Interfaces;
using MELVENIX.Sesam.Results.Services.Utilities;
using Microsoft.Extensions.Logging;

namespace MELVENIX.Sesam.Results.Services;

public class ResultSetIngestorComposition : IResultSetIngestorComposition
{
    private readonly IResultSetIngestor memberResultSetIngestor;
    private readonly IResultSetIngestor resultSetIngestor;

    /// <summary>
    /// The buffered ingestor counts ingest calls, so bufferSize is a number of calls, and its
    /// parallelism is fixed at 20.
    /// </summary>
    public ResultSetIngestorComposition(Uri memberTableUri, Uri resultSetMemberUri, IPartitionFunction memberPartitionFunction, IPartitionFunction resultPartitionFunction, int bufferSize, ILogger? logger = null) :
        this(
            new BufferedResultSetIngestor(resultPartitionFunction, resultSetMemberUri, bufferSize, 20, logger),
            new ResultSetIngestor(memberPartitionFunction, memberTableUri, logger))
    {}

    public ResultSetIngestorComposition(Uri memberTableUri, Uri resultSetMemberUri, IPartitionFunction memberPartitionFunction, IPartitionFunction resultPartitionFunction, ILogger? logger = null) :
        this(
            new ResultSetIngestor(resultPartitionFunction, resultSetMemberUri, logger),
            new ResultSetIngestor(memberPartitionFunction, memberTableUri, logger))
    {}

    public ResultSetIngestorComposition(IResultSetIngestor resultSetIngestor, IResultSetIngestor memberResultSetIngestor)
    {
        this.resultSetIngestor = resultSetIngestor;
        this.memberResultSetIngestor = memberResultSetIngestor;
    }

    public IResultReader MemberResultReader => memberResultSetIngestor;

    public IResultReader ResultSetResultReader => resultSetIngestor;

    public async Task IngestResults(IEnumerable<Result> results)
    {
        // The results are materialized once, so both ingestors enumerate the same results and the
        // source is not enumerated twice.
        var resultsToIngest = results as Result[] ?? results.ToArray();
        // Both writes start before either is awaited, so they run concurrently.
        var resultSetIngestTask = resultSetIngestor.IngestResults(resultsToIngest);
        var memberIngestTask = memberResultSetIngestor.IngestResults(resultsToIngest);

        await Task.WhenAll(resultSetIngestTask, memberIngestTask);
    }

    public Task Flush()
    {
        // ResultSetIngestor's Flush does nothing, so with the convenience constructors only a
        // buffered result-set side writes anything here.
        return Task.WhenAll(resultSetIngestor.Flush(), memberResultSetIngestor.Flush());
    }
}


/// <summary>
/// Uses the same pairing as the unbuffered public constructor: two ResultSetIngestor instances with
/// no buffering.
/// </summary>
internal class ResultSetUnbuffredIngestorComposition : ResultSetIngestorComposition
{
    public ResultSetUnbuffredIngestorComposition(Uri memberTableUri, Uri resultSetMemberUri, IPartitionFunction memberPartitionFunction, IPartitionFunction resultPartitionFunction, ILogger? logger = null) :
        base(
            new ResultSetIngestor(resultPartitionFunction, resultSetMemberUri, logger),
            new ResultSetIngestor(memberPartitionFunction, memberTableUri, logger))
    {}
}
