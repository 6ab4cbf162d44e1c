/*
 * Starts the telemetry service as a child dotnet process on a free loopback port, with its
 * configuration root in a fresh temporary folder, and runs an HttpListener that answers the
 * analytics requests the service makes. The constructor starts the listener first, so the endpoint
 * setting points at a live port. It then runs the optional beforeStart hook, so tests can seed
 * files before the service reads them. Finally it polls /GetLogSchema until the service answers.
 * Serve records the names of ingested events in ReceivedEvents, which tests poll through WaitFor,
 * and Dispose stops the process and the listener and removes the folder.
 */
using System.Collections.Concurrent;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Text.Json;

namespace Tests.Telemetry;

/// <summary>
/// Runs the telemetry service program on 127.0.0.1 with its own telemetry folder (XDG_CONFIG_HOME), and a small
/// listener on 127.0.0.1 standing in for the analytics gateway and the ingestion endpoint it hands out.
/// </summary>
public sealed class TelemetryServiceHost : IDisposable
{
    /// <summary>
    /// A new folder for each host, passed as XDG_CONFIG_HOME, so tests never share preference or
    /// log files.
    /// </summary>
    private readonly string root = Directory.CreateTempSubdirectory("telemetry-").FullName;
    private readonly HttpListener analytics = new();
    private readonly Process service;

    public HttpClient Client { get; }

    public string LogDirectory => Path.Combine(root, "MELVENIX", "TelemetryData");

    public string PreferencesFile => Path.Combine(LogDirectory, "Preferences", "telemetry_preference.json");

    /// <summary>Names of the events that reached the ingestion endpoint.</summary>
    public ConcurrentQueue<string> ReceivedEvents { get; } = new();

    public TelemetryServiceHost(Action<TelemetryServiceHost> beforeStart = null)
    {
        var analyticsPort = FreePort();
        analytics.Prefixes.Add($"http://127.0.0.1:{analyticsPort}/");
        analytics.Start();
        // Serve runs in the background until the listener is closed; its task is discarded.
        _ = Task.Run(() => Serve(analyticsPort));
        // Runs before the process starts, so files written here are the ones the service finds at
        // startup.
        beforeStart?.Invoke(this);

        var port = FreePort();
        // DOTNET_HOST_PATH, when set, names the host running the tests; otherwise "dotnet" is
        // looked up on the path.
        var start = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet")
        {
            ArgumentList = { Path.Combine(AppContext.BaseDirectory, "TelemetryService.dll"), "--urls", $"http://127.0.0.1:{port}" },
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        };
        start.Environment["XDG_CONFIG_HOME"] = root;
        // In .NET environment configuration the double underscore maps to the key
        // TelemetrySettings:TelemetryEndpointBaseUrl, which points the service at the local
        // listener.
        start.Environment["TelemetrySettings__TelemetryEndpointBaseUrl"] = $"http://127.0.0.1:{analyticsPort}/api";
        service = Process.Start(start);
        // Both output streams are redirected and read with empty handlers, which drains the
        // child's pipes so a full pipe cannot block it.
        service.OutputDataReceived += (_, _) => { };
        service.ErrorDataReceived += (_, _) => { };
        service.BeginOutputReadLine();
        service.BeginErrorReadLine();

        // Redirects are not followed, so tests can inspect the redirect that the root path
        // returns.
        Client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }) { BaseAddress = new Uri($"http://127.0.0.1:{port}") };
        try
        {
            // GetAsync(...).Result wraps a refused connection in an AggregateException, which
            // counts as "not started yet".
            WaitFor(() =>
            {
                try { return Client.GetAsync("/GetLogSchema").Result.IsSuccessStatusCode; }
                catch (AggregateException) { return false; }
            }, "the service to start");
        }
        catch (TimeoutException)
        {
            // On timeout the half-started host is torn down here, because the caller never
            // receives an object to dispose.
            Dispose();
            throw;
        }
    }

    public static void WaitFor(Func<bool> condition, string what)
    {
        // Polls every 200 ms and throws only when the condition is still false after 40 seconds
        // have passed.
        var deadline = DateTime.UtcNow.AddSeconds(40);
        while (!condition())
        {
            if (DateTime.UtcNow > deadline) throw new TimeoutException("Waited in vain for " + what);
            Thread.Sleep(200);
        }
    }

    public HttpResponseMessage SavePreference(string option) =>
        Client.PostAsync("/SavePreference", new StringContent(JsonSerializer.Serialize(new { telemetryOption = option }), Encoding.UTF8, "application/json")).Result;

    private static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    private async Task Serve(int port)
    {
        while (analytics.IsListening)
        {
            HttpListenerContext context;
            // GetContextAsync throws once Dispose closes the listener, and that ends the loop.
            try { context = await analytics.GetContextAsync(); }
            catch (Exception) { return; }

            var path = context.Request.Url.AbsolutePath;
            var answer = "";
            // The connection-string request is answered with an ingestion endpoint on this same
            // listener, so the events the service sends come back into Serve.
            if (path.EndsWith("/getAppConnectionString"))
            {
                answer = $"InstrumentationKey=11111111-2222-3333-4444-555555555555;IngestionEndpoint=http://127.0.0.1:{port}/";
            }
            else if (!path.EndsWith("/heartbeat"))
            {
                // Heartbeats get an empty 200 answer; any other path is read as an ingestion batch
                // with one JSON item per line, gzip-decompressed when the header says so.
                Stream body = context.Request.InputStream;
                if (context.Request.Headers["Content-Encoding"] == "gzip") body = new GZipStream(body, CompressionMode.Decompress);
                var lines = new StreamReader(body).ReadToEnd().Split('\n', StringSplitOptions.RemoveEmptyEntries);
                foreach (var line in lines)
                {
                    using var item = JsonDocument.Parse(line);
                    // Only items that have data.baseData.name count as events; other items are
                    // parsed and skipped.
                    if (item.RootElement.TryGetProperty("data", out var data) && data.GetProperty("baseData").TryGetProperty("name", out var name))
                        ReceivedEvents.Enqueue(name.GetString());
                }
                // Every line is reported as both received and accepted, with no errors.
                answer = $"{{\"itemsReceived\":{lines.Length},\"itemsAccepted\":{lines.Length},\"errors\":[]}}";
            }

            var bytes = Encoding.UTF8.GetBytes(answer);
            context.Response.StatusCode = 200;
            context.Response.OutputStream.Write(bytes);
            context.Response.Close();
        }
    }

    public void Dispose()
    {
        Client.Dispose();
        // Kill(true) ends the whole process tree, and WaitForExit makes sure the process is gone
        // before the folder is deleted.
        if (!service.HasExited) service.Kill(true);
        service.WaitForExit();
        analytics.Close();
        // An IOException while deleting the folder is ignored.
        try { Directory.Delete(root, true); } catch (IOException) { }
    }
}
