/*
 * Drives the results and data uploaders against the results web API's routes, served here from an
 * HttpListener loop. The loop records every request and, for table and container requests, makes
 * real tables and blob containers in the Azurite emulators and answers with SAS addresses. The
 * uploaders then write straight into the emulators, so each test can query the stored rows or
 * blobs and check the recorded calls, such as the POST that marks a table ready. The constructor
 * starts both emulators and the listener; Dispose closes the listener, which ends the serving
 * loop, then stops the emulators and deletes the temp folder.
 */
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using Azure.Data.Tables;
using Azure.Data.Tables.Sas;
using Azure.Storage;
using Azure.Storage.Blobs;
using Azure.Storage.Sas;
using MELVENIX.Sesam.Insight.Integrator;
using MELVENIX.Sesam.Insight.Integrator.Upload;
using MELVENIX.Sesam.Results.Services;
using MELVENIX.Sesam.Results.Services.Partitioning;
using MELVENIX.Sesam.Wind.DamageResults;
using SesamInsight.Explore.WebApi.Client.Client;
using SesamInsight.Explore.WebApi.Client.Model;
using TableEntity = SesamInsight.Explore.WebApi.Client.Model.TableEntity;
using Xunit;

namespace Tests.Insight;

/// <summary>
/// The results web API is a listener on this machine's loopback address that makes its tables and
/// containers in the Azurite emulators (azurite-table, azurite-blob), started here on free ports.
/// </summary>
public sealed class InsightUploadTests : IDisposable
{
    private const string Account = AzuriteEmulator.Account;
    private const string AccountKey = AzuriteEmulator.AccountKey;
    /// <summary>
    /// Web defaults give camelCase property names and case-insensitive reading.
    /// </summary>
    private static readonly JsonSerializerOptions Json = new(JsonSerializerDefaults.Web);

    private readonly List<AzuriteEmulator> emulators = new();
    private readonly TableServiceClient tables;
    private readonly BlobServiceClient blobs;
    private readonly HttpListener listener = new();
    private readonly Configuration configuration;
    /// <summary>
    /// Maps each table id handed out to the table name made for it, so the writetoken route and the
    /// tests can find the table again.
    /// </summary>
    private readonly ConcurrentDictionary<Guid, string> tableNames = new();
    /// <summary>
    /// Every request as "METHOD path body" in arrival order; a request without a body ends in a
    /// trailing space, which the ready assertions rely on.
    /// </summary>
    private readonly ConcurrentQueue<string> calls = new();
    private readonly string temp = Directory.CreateTempSubdirectory().FullName;
    /// <summary>
    /// When set, table creation answers 500 so the uploader's error path can be exercised.
    /// </summary>
    private bool failTableCreation;

    public InsightUploadTests()
    {
        tables = new TableServiceClient(StartEmulator("table"), new TableSharedKeyCredential(Account, AccountKey));
        blobs = new BlobServiceClient(StartEmulator("blob"), new StorageSharedKeyCredential(Account, AccountKey));
        var port = FreePort();
        listener.Prefixes.Add($"http://{IPAddress.Loopback}:{port}/");
        listener.Start();
        _ = Task.Run(ServeAsync);
        // The base address ends in /api, the prefix every route in ServeAsync matches.
        configuration = new Configuration(new Dictionary<string, string>(), new Dictionary<string, string>(), new Dictionary<string, string>(), $"http://{IPAddress.Loopback}:{port}/api") { AccessToken = "token" };
    }

    public void Dispose()
    {
        // Closing the listener makes the pending GetContextAsync throw, which ServeAsync takes as
        // its signal to return.
        listener.Close();
        foreach (var emulator in emulators)
        {
            emulator.Dispose();
        }
        Directory.Delete(temp, true);
    }

    private static int FreePort()
    {
        // Port 0 lets the OS choose a free port, which is read back and released for the
        // HttpListener to bind.
        var socket = new TcpListener(IPAddress.Loopback, 0);
        socket.Start();
        var port = ((IPEndPoint)socket.LocalEndpoint).Port;
        socket.Stop();
        return port;
    }

    private Uri StartEmulator(string service)
    {
        var emulator = new AzuriteEmulator(service);
        emulators.Add(emulator);
        return emulator.Uri;
    }

    // The web API's part in an upload: it names and makes the tables and containers and hands out write addresses.
    private async Task ServeAsync()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            // Any failure to get a request, as after Close, ends the loop.
            try { context = await listener.GetContextAsync(); } catch (Exception) { return; }
            var path = context.Request.Url!.AbsolutePath;
            // The body is read before routing so it is recorded for every call, including those
            // without a route.
            var body = await new StreamReader(context.Request.InputStream).ReadToEndAsync();
            calls.Enqueue($"{context.Request.HttpMethod} {path} {body}");
            object? answer = null;
            // For "/api/tables/{id}/writetoken" the segments are api, tables, id and writetoken,
            // so the id is segments[2].
            var segments = path.Split('/', StringSplitOptions.RemoveEmptyEntries);
            if (path == "/api/tables" && failTableCreation)
            {
                context.Response.StatusCode = 500;
            }
            else if (path == "/api/tables")
            {
                var request = JsonSerializer.Deserialize<TableEntity>(body, Json)!;
                var id = Guid.NewGuid();
                // The name is the requested table type followed by the id in 32 hex digits, which
                // lets the tests find tables by prefix such as "FLSResultSets".
                tableNames[id] = request.TableType + id.ToString("N");
                tables.CreateTable(tableNames[id]);
                // The reply is the request with the new id filled in; later writetoken and ready
                // routes are keyed by that id.
                answer = request with { TableId = id };
            }
            else if (path.EndsWith("/writetoken"))
            {
                answer = new TableTokenEntity(TableSasUri(tableNames[Guid.Parse(segments[2])]).ToString());
            }
            else if (path == "/api/containers/private")
            {
                var id = Guid.NewGuid();
                var container = blobs.GetBlobContainerClient(id.ToString("N"));
                container.Create();
                // The container is named by the id in 32 hex digits and handed out with a one-hour
                // SAS that grants all permissions.
                answer = new PrivateFileTokenEntity(id, container.GenerateSasUri(BlobContainerSasPermissions.All, DateTimeOffset.UtcNow.AddHours(1)).ToString());
            }
            // Routes without an answer, such as ready, refresh and generate, get an empty reply
            // with the default 200 status.
            if (answer != null)
            {
                context.Response.ContentType = "application/json";
                await context.Response.OutputStream.WriteAsync(JsonSerializer.SerializeToUtf8Bytes(answer, answer.GetType(), Json));
            }
            context.Response.Close();
        }
    }

    private Uri TableSasUri(string name)
    {
        // An account SAS: the emulator takes no table SAS for transactions.
        var sas = new UriBuilder(tables.GenerateSasUri(TableAccountSasPermissions.All, TableAccountSasResourceTypes.All, DateTimeOffset.UtcNow.AddHours(1)));
        // The table name is appended to the account URI's path while the SAS query stays, giving
        // one table's address that still carries account-wide rights.
        sas.Path = sas.Path.TrimEnd('/') + "/" + name;
        return sas.Uri;
    }

    /// <summary>
    /// Two rows on beam B1 with damage 0.25 and 0.5, and one on B2 with 0.125.
    /// </summary>
    private static List<FatDam> FatigueResults() =>
    [
        new() { Beam = "B1", Side = "S1", Joint = "J1", RelPos = 0, Hotsp = 1, DamSum = 0.25 },
        new() { Beam = "B1", Side = "S1", Joint = "2", RelPos = 1, Hotsp = 2, DamSum = 0.5 },
        new() { Beam = "B2", Side = "S2", Joint = "J2", RelPos = 0, Hotsp = 1, DamSum = 0.125 },
    ];

    [Fact]
    public async Task FatigueResultsArriveInTheServicesTablesAndAreMarkedReady()
    {
        var uploader = new ResultsUploader().AttachFlsResults(FatigueResults());
        uploader.AuthenticateWith(configuration);

        await uploader.UploadDamageResults(Guid.NewGuid());

        var resultSetTable = tableNames.Single(t => t.Value.StartsWith("FLSResultSets"));
        var memberTable = tableNames.Single(t => t.Value.StartsWith("FLSMembers"));
        var resultSets = tables.GetTableClient(resultSetTable.Value).Query<Azure.Data.Tables.TableEntity>().ToList();
        // Accumulated damage on every hot spot (set ...0) and on the named joints only (set ...3).
        Assert.Equal(3, resultSets.Count(e => e.PartitionKey == Guid.Empty.ToString()));
        Assert.Equal(2, resultSets.Count(e => e.PartitionKey == "00000000-0000-0000-0000-000000000003"));
        // Reading beam B1 back from the members table sums 0.25 + 0.5 = 0.75 for result set
        // Guid.Empty, compared to nine decimal places.
        Assert.Equal(0.75, (await new ResultSetIngestor(new MemberPartitionFunction(id => id), TableSasUri(memberTable.Value)).ReadResults("B1")).Where(r => r.ResultSetId == Guid.Empty).Sum(r => r.Value), 9);
        // Both tables must be marked ready; the trailing space stands for the empty body.
        Assert.Contains($"POST /api/tables/{resultSetTable.Key}/ready ", calls);
        Assert.Contains($"POST /api/tables/{memberTable.Key}/ready ", calls);
    }

    [Fact]
    public async Task UltimateLimitStateResultsGoToTheirOwnTablesWithTheWorstRunOfEachBrace()
    {
        var runs = new List<UlsResultsSingleResult>
        {
            new() { Brace = "B1", RunId = "run-a", RunName = "A", UtilizationFactor = 0.4 },
            new() { Brace = "B1", RunId = "run-b", RunName = "B", UtilizationFactor = 0.9 },
        };
        // One joint whose brace B1 has two runs, with utilization 0.4 and 0.9.
        var uploader = new ResultsUploader().AttachUlsResults([new UlsResultsTableRow { Joint = "J1", AllResults = runs }]);
        uploader.AuthenticateWith(configuration);

        await uploader.UploadDamageResults(Guid.NewGuid());

        Assert.DoesNotContain(tableNames.Values, name => name.StartsWith("FLS"));
        var stored = tables.GetTableClient(tableNames.Values.Single(t => t.StartsWith("ULSResultSets"))).Query<Azure.Data.Tables.TableEntity>().Single();
        // Only the worst run, 0.9, is expected, as the single row in the partition shown.
        Assert.Equal(("00000000-0000-0000-0000-000000000002", 0.9), (stored.PartitionKey, stored.GetDouble("Value")));
        Assert.Single(tables.GetTableClient(tableNames.Values.Single(t => t.StartsWith("ULSMembers"))).Query<Azure.Data.Tables.TableEntity>(e => e.PartitionKey == "J1"));
    }

    [Fact]
    public async Task FilesGoToThePrivateContainerBeforeTheModelIsGenerated()
    {
        var file = Path.Combine(temp, "model.fem");
        await File.WriteAllTextAsync(file, "IDENT 1.0 1.0 3.0 0.0");
        var uploader = new DataUploader();
        uploader.AuthenticateWith(configuration);

        var token = await uploader.CreatePrivateContainerAsync("workspace");
        await uploader.UploadFilesToPrivateContainer([new FileToUpload(file, default(ContainerWorkspaceType))]);

        var blob = blobs.GetBlobContainerClient(token.PrivateContainerId.ToString("N")).GetBlobClient("model.fem");
        Assert.Equal("IDENT 1.0 1.0 3.0 0.0", (await blob.DownloadContentAsync()).Value.Content.ToString());
        // Skip(1) drops the call that created the container. The refresh, with the file names as
        // JSON, and then the body-less generate call must follow in that order.
        Assert.Equal(new[] { $"POST /api/containers/{token.PrivateContainerId}/files/0/refresh [\"model.fem\"]", $"POST /api/models/{token.PrivateContainerId}/generate " }, calls.Skip(1));
    }

    [Fact]
    public async Task DataUploaderRefusesWithoutSignInOrContainer()
    {
        var uploader = new DataUploader();
        // Before AuthenticateWith the uploader has no configuration and must refuse; after it,
        // uploading without a created container must still refuse.
        await Assert.ThrowsAsync<ArgumentException>(() => uploader.CreatePrivateContainerAsync("workspace"));
        uploader.AuthenticateWith(configuration);
        await Assert.ThrowsAsync<ArgumentException>(() => uploader.UploadFilesToPrivateContainer([]));
        // Neither refusal may reach the listener.
        Assert.Empty(calls);
    }

    [Fact]
    public async Task AServiceErrorStopsTheUploadBeforeAnyTableIsMarkedReady()
    {
        failTableCreation = true;
        var uploader = new ResultsUploader().AttachFlsResults(FatigueResults());
        uploader.AuthenticateWith(configuration);

        // The 500 from table creation surfaces as HttpRequestException.
        await Assert.ThrowsAsync<HttpRequestException>(() => uploader.UploadDamageResults(Guid.NewGuid()));
        // No table may be marked ready once table creation failed.
        Assert.DoesNotContain(calls, c => c.EndsWith("/ready "));
    }
}
