using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Tests.Licensing;

/// <summary>
/// The machine-wide places the licensing client reads, pointed at this test run: the SCP configuration
/// folder (environment variable SCP_CONFIG_FILEPATH_DNVAS, which also holds the products' licence
/// configuration files), and a listener on 127.0.0.1 standing in for the entitlement-management REST
/// service that the SCP file's TenantHostAddress names.
/// </summary>
public sealed class LicensingEnvironment : IDisposable
{
    private readonly HttpListener ems = new();

    public string Folder { get; } = Directory.CreateTempSubdirectory("licensing-").FullName;

    public string TenantHostAddress { get; }

    /// <summary>Answers of the EMS stand-in by "METHOD path" (query left out); unknown requests get 404.</summary>
    public ConcurrentDictionary<string, (HttpStatusCode Status, string Body)> EmsResponses { get; } = new();

    /// <summary>"METHOD path?query body" of every request the EMS stand-in received.</summary>
    public ConcurrentQueue<string> EmsRequests { get; } = new();

    public LicensingEnvironment()
    {
        Environment.SetEnvironmentVariable("SCP_CONFIG_FILEPATH_DNVAS", Path.Combine(Folder, "sntlcloudp_configuration_dnvas.xml"));

        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        TenantHostAddress = $"http://127.0.0.1:{port}";
        ems.Prefixes.Add(TenantHostAddress + "/");
        ems.Start();
        _ = Task.Run(ServeEms);

        File.WriteAllText(Path.Combine(Folder, "sntlcloudp_configuration_dnvas.xml"),
            $"<Configuration><TenantHostAddress value=\"{TenantHostAddress}\"/></Configuration>");
    }

    /// <summary>Writes LicenceManagerConfiguration&lt;product&gt;.xml with the given elements under the root.</summary>
    public void WriteProductConfiguration(string product, string elements) =>
        File.WriteAllText(Path.Combine(Folder, $"LicenceManagerConfiguration{product}.xml"),
            $"<?xml version=\"1.0\" encoding=\"utf-8\"?><LicenceManagerConfiguration>{elements}</LicenceManagerConfiguration>");

    private async Task ServeEms()
    {
        while (ems.IsListening)
        {
            HttpListenerContext context;
            try { context = await ems.GetContextAsync(); }
            catch (Exception) { return; }

            var body = await new StreamReader(context.Request.InputStream).ReadToEndAsync();
            EmsRequests.Enqueue($"{context.Request.HttpMethod} {context.Request.RawUrl} {body}");

            var key = $"{context.Request.HttpMethod} {context.Request.Url!.AbsolutePath}";
            var (status, text) = EmsResponses.TryGetValue(key, out var response) ? response : (HttpStatusCode.NotFound, "");
            context.Response.StatusCode = (int)status;
            context.Response.ContentType = "application/json";
            var bytes = Encoding.UTF8.GetBytes(text);
            await context.Response.OutputStream.WriteAsync(bytes);
            context.Response.Close();
        }
    }

    public void Dispose()
    {
        ems.Stop();
        Environment.SetEnvironmentVariable("SCP_CONFIG_FILEPATH_DNVAS", null);
        Directory.Delete(Folder, true);
    }
}

[CollectionDefinition("Licensing")]
public class LicensingCollection : ICollectionFixture<LicensingEnvironment>
{
}
