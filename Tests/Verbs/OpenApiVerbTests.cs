using System.Net;
using System.Net.Sockets;
using Grpc.Net.Client;
using Grpc.Net.Client.Web;
using MELVENIX.Sesam.Core.API.Fatigue.Grpc;
using Tests.Host;

namespace Tests.Verbs;

/// <summary>
/// The hidden `openapi` verb of `score`: composed like the other verbs, it starts the API web server
/// on the URL it is given, with the application extensions that are in the build (the fatigue gRPC service).
/// </summary>
public class OpenApiVerbTests
{
    [Fact]
    public void OpenApiServesOnTheGivenUrl()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var url = $"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}";
        listener.Stop();
        var start = new ProcessStartInfo("dotnet")
        {
            WorkingDirectory = Directory.CreateTempSubdirectory("score-openapi-").FullName,
            RedirectStandardOutput = true,
            RedirectStandardError = true
        };
        foreach (var argument in new[] { AppRunner.AppPath("score", "score.dll"), "openapi", "--url", url }) start.ArgumentList.Add(argument);

        using var process = Process.Start(start)!;
        try
        {
            var lines = new List<string>();
            var deadline = DateTime.UtcNow.AddSeconds(60);
            while (DateTime.UtcNow < deadline && process.StandardOutput.ReadLine() is { } line)
            {
                lines.Add(line);
                if (line.Contains("Now listening on:")) break;
            }

            Assert.Contains("Starting Sesam Core API...", lines);
            Assert.Contains(lines, l => l.Contains($"Now listening on: {url}"));
            // A gRPC client starts a fatigue run through the composed fatigue command; the run stops at the
            // refused licence check before its analysis network exists, so there is no progress to report,
            // and once it has ended the service takes the next run.
            using var channel = GrpcChannel.ForAddress(url, new GrpcChannelOptions { HttpHandler = new GrpcWebHandler(new HttpClientHandler()) { HttpVersion = HttpVersion.Version11 } });
            var client = new FatigueService.FatigueServiceClient(channel);
            var input = new FatigueAnalysisInput { Options = new ExecutionOptions { WorkingDirectory = start.WorkingDirectory }, RunScreeningCheck = true };
            var started = client.Run(input);
            Assert.Equal("Fatigue analysis started.", started.Message);
            Assert.True(Guid.TryParse(started.WorkId, out _));
            Assert.Equal(-1, client.GetWorkStatus(new WorkStatusRequest { WorkId = started.WorkId }).StatusCode);
            var next = client.Run(input);
            for (var i = 0; i < 50 && next.Message.StartsWith("A run is in progress."); i++)
            {
                Thread.Sleep(100);
                next = client.Run(input);
            }

            Assert.Equal("Fatigue analysis started.", next.Message);
        }
        finally
        {
            process.Kill(true);
        }
    }
}
