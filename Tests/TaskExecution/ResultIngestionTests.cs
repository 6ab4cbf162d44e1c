/*
 * Writes results through ResultSetIngestorComposition into two emulator tables, one partitioned by
 * member and one by result set, and reads them back through each partition. It also checks that
 * ingesting the same ids again replaces the stored values, and that results derived from a result
 * leave its metadata as it was.
 */
using System.Net;
using Azure.Data.Tables;
using Azure.Data.Tables.Sas;
using MELVENIX.Sesam.Results.Services;
using MELVENIX.Sesam.Results.Services.Interfaces;
using MELVENIX.Sesam.Results.Services.Partitioning;
using Xunit;

namespace Tests.TaskExecution;

/// <summary>
/// Runs against the Azurite table emulator (<see cref="AzuriteEmulator"/>).
/// </summary>
public sealed class ResultIngestionTests : IDisposable
{
    private readonly AzuriteEmulator emulator = new("table");
    private readonly TableServiceClient service;

    public ResultIngestionTests()
    {
        // Each test instance starts its own emulator and signs in with the emulator's fixed
        // account name and key.
        service = new TableServiceClient(emulator.Uri, new TableSharedKeyCredential(AzuriteEmulator.Account, AzuriteEmulator.AccountKey));
    }

    public void Dispose() => emulator.Dispose();

    private Uri CreateTable(string name)
    {
        service.CreateTableIfNotExists(name);
        // An account SAS: the emulator takes no table SAS for transactions.
        var sas = new UriBuilder(service.GenerateSasUri(TableAccountSasPermissions.All, TableAccountSasResourceTypes.All, DateTimeOffset.UtcNow.AddHours(1)));
        // The account SAS is issued for the service root, so the table name is appended to its
        // path to give a URI for that one table.
        sas.Path = sas.Path.TrimEnd('/') + "/" + name;
        return sas.Uri;
    }

    [Fact]
    public async Task ResultsArriveInBothTablesAndReadBackAndReingestingReplacesThem()
    {
        var resultSet = Guid.NewGuid();
        // The ids alternate between M0-J… and M1-J…, so the member partition function, which keeps
        // the text before the first '-', puts 75 of the 150 results under each of M0 and M1.
        var results = Enumerable.Range(0, 150).Select(i => new Result(resultSet, $"M{i % 2}-J{i}", i * 0.5) { MetaData = { ["Unit"] = "Pa" } }).ToArray();
        var ingestor = new ResultSetIngestorComposition(CreateTable("members"), CreateTable("resultsets"), new MemberPartitionFunction(id => id.Split('-')[0]), new ResultSetPartitionFunction());

        await ingestor.IngestResults(results);
        await ingestor.Flush();

        var stored = (await ingestor.ResultSetResultReader.ReadResults(resultSet.ToString())).ToArray();
        Assert.Equal(results.Select(r => (r.EntityId, r.Value)).OrderBy(r => r.EntityId), stored.Select(r => (r.EntityId, r.Value)).OrderBy(r => r.EntityId));
        Assert.All(stored, r => Assert.Equal("Pa", r.MetaData["Unit"]));
        Assert.Equal(75, (await ingestor.MemberResultReader.ReadResults("M1")).Count());

        await ingestor.IngestResults(results.Select(r => r.Scaled(2)));
        var replaced = await ingestor.MemberResultReader.ReadResults("M0");
        // The M0 sum is exactly twice the original, which holds only if the scaled copies
        // overwrite the stored rows instead of being added to them.
        Assert.Equal(results.Where(r => r.EntityId.StartsWith("M0")).Sum(r => r.Value) * 2, replaced.Sum(r => r.Value), 9);
    }

    [Fact]
    public void ResultsMadeFromAnotherResultOrItsScaledCopyLeaveThatResultsMetadataUnchanged()
    {
        var result = new Result(Guid.NewGuid(), "M0-J1", 2) { MetaData = { ["Unit"] = "Pa" } };

        var accumulated = new AccumulatedResult(result.Scaled(2), "LC1", "Storm");
        var onJoint = new ResultOnJoint(result, "J1");

        Assert.Equal(new[] { "Unit" }, result.MetaData.Keys);
        // The value 4.0 is the original 2 scaled by 2, and the unit metadata is carried over into
        // the accumulated result.
        Assert.Equal(("LC1", "Storm", 4.0, "Pa"), (accumulated.OrigLcId, accumulated.OrigLcName, accumulated.Value, accumulated.MetaData["Unit"]));
        Assert.Equal("J1", onJoint.Joint);
    }
}
