using System.Net;
using System.Net.Sockets;
using Tests.Host;

namespace Tests.Verbs;

/// <summary>
/// The hidden `openapi` verb of `score`: composed like the other verbs, it starts the API web server
/// on the URL it is given, with the application extensions that are in the build.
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
            using var client = new TcpClient();
            client.Connect(IPAddress.Loopback, new Uri(url).Port);
        }
        finally
        {
            process.Kill(true);
        }
    }
}
