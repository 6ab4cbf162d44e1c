using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using Azure.Data.Tables;
using Azure.Data.Tables.Sas;
using MELVENIX.Sesam.Results.Services;
using MELVENIX.Sesam.Results.Services.Interfaces;
using MELVENIX.Sesam.Results.Services.Partitioning;
using Xunit;

namespace Tests.TaskExecution;

/// <summary>
/// Runs against the Azurite table emulator (npm package azurite, command azurite-table), started
/// here on a free port of this machine's loopback address (an address, so that the table client
/// reads the account from the path).
/// </summary>
public sealed class ResultIngestionTests : IDisposable
{
    // The emulator's documented development account.
    private const string Account = "devstoreaccount1";
    private const string AccountKey = "Eby8vdM02xNOcqFlqUwJPLlmEtlCDXJ1OUzFT50uSRZ6IFsuFq2UVErCz4I6tq/K1SZFPTOtr/KBHBeksoGMGw==";

    private readonly Process emulator;
    private readonly TableServiceClient service;

    public ResultIngestionTests()
    {
        var socket = new TcpListener(IPAddress.Loopback, 0);
        socket.Start();
        var port = ((IPEndPoint)socket.LocalEndpoint).Port;
        socket.Stop();
        try
        {
            emulator = Process.Start(new ProcessStartInfo("azurite-table", $"--tableHost {IPAddress.Loopback} --tablePort {port} --inMemoryPersistence --skipApiVersionCheck")
            {
                RedirectStandardOutput = true,
                UseShellExecute = false,
                WorkingDirectory = Path.GetTempPath(),
            }) ?? throw new InvalidOperationException("azurite-table did not start");
        }
        catch (System.ComponentModel.Win32Exception e)
        {
            throw new InvalidOperationException("The table emulator azurite-table is not installed (npm install -g azurite@3.37.0).", e);
        }
        while (!(emulator.StandardOutput.ReadLine() ?? throw new InvalidOperationException("azurite-table stopped")).Contains("successfully started"))
        {
        }
        service = new TableServiceClient(new Uri($"http://{IPAddress.Loopback}:{port}/{Account}"), new TableSharedKeyCredential(Account, AccountKey));
    }

    public void Dispose()
    {
        emulator.Kill(true);
        emulator.Dispose();
    }

    private Uri CreateTable(string name)
    {
        service.CreateTableIfNotExists(name);
        // An account SAS: the emulator takes no table SAS for transactions.
        var sas = new UriBuilder(service.GenerateSasUri(TableAccountSasPermissions.All, TableAccountSasResourceTypes.All, DateTimeOffset.UtcNow.AddHours(1)));
        sas.Path = sas.Path.TrimEnd('/') + "/" + name;
        return sas.Uri;
    }

    [Fact]
    public async Task ResultsArriveInBothTablesAndReadBackAndReingestingReplacesThem()
    {
        var resultSet = Guid.NewGuid();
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
        Assert.Equal(results.Where(r => r.EntityId.StartsWith("M0")).Sum(r => r.Value) * 2, replaced.Sum(r => r.Value), 9);
    }
}
