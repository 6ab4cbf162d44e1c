// Stand-in for the OneCompute platform web API, a cloud service that schedules jobs on other
// machines; it is not rebuilt. Written from the calls of 135's OneComputePlatformClient: it keeps
// the submitted jobs of the services it is given, answers their status, cancels and deletes them,
// and refuses (403 with an error body) jobs of other services. It runs no work, so submitted jobs
// stay Pending until cancelled; the user's one storage container ("user") is named by an address on
// this stand-in and holds nothing.
using System.Collections.Concurrent;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace OneComputePlatformService;

public sealed class OneComputePlatformStandIn : IDisposable
{
    private readonly HttpListener listener = new();
    private readonly string prefix;
    private readonly HashSet<string> services;
    private readonly ConcurrentDictionary<string, JObject> jobs = new();

    /// <summary>
    /// Listens on the prefix (e.g. http://localhost:5000/api/) for version v1 of the API.
    /// </summary>
    public OneComputePlatformStandIn(string prefix, params string[] serviceNames)
    {
        services = new HashSet<string>(serviceNames);
        this.prefix = prefix;
        listener.Prefixes.Add(prefix);
        listener.Start();
        _ = Task.Run(ServeAsync);
    }

    private async Task ServeAsync()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = await listener.GetContextAsync();
            }
            catch (Exception) when (!listener.IsListening)
            {
                return;
            }

            try
            {
                var body = await new StreamReader(context.Request.InputStream).ReadToEndAsync();
                var (status, answer) = Handle(context.Request.HttpMethod, context.Request.Url!.AbsolutePath, body);
                context.Response.StatusCode = (int)status;
                if (answer != null)
                {
                    var bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(answer));
                    context.Response.ContentType = "application/json";
                    await context.Response.OutputStream.WriteAsync(bytes);
                }
            }
            catch (Exception e)
            {
                context.Response.StatusCode = (int)HttpStatusCode.InternalServerError;
                await context.Response.OutputStream.WriteAsync(Encoding.UTF8.GetBytes(e.Message));
            }
            context.Response.Close();
        }
    }

    private (HttpStatusCode, object?) Handle(string method, string path, string body)
    {
        var v1 = path.IndexOf("/v1/", StringComparison.Ordinal);
        var parts = path[(v1 + 4)..].Trim('/').Split('/');
        switch (method, parts)
        {
            case ("POST", ["jobs"]):
                var job = JObject.Parse(body);
                var service = (string?)job["ServiceName"];
                if (service == null || !services.Contains(service))
                    return (HttpStatusCode.Forbidden, new { Message = $"Service '{service}' is not available to this user.", StatusCode = 403 });
                var id = (string?)job["JobId"] ?? Guid.NewGuid().ToString();
                jobs[id] = new JObject { ["JobId"] = id, ["Status"] = "Pending", ["Progress"] = 0.0 };
                return (HttpStatusCode.OK, id);
            case ("GET", ["jobs"]):
                return (HttpStatusCode.OK, jobs.Values.ToArray());
            case ("GET", ["jobs", var jobId]):
                return jobs.TryGetValue(jobId, out var info) ? (HttpStatusCode.OK, info) : (HttpStatusCode.NotFound, null);
            case ("GET", ["jobs", var jobId, "workitems"]):
                return jobs.ContainsKey(jobId) ? (HttpStatusCode.OK, Array.Empty<object>()) : (HttpStatusCode.NotFound, null);
            case ("POST", ["jobs", var jobId, "cancel"]):
                if (!jobs.TryGetValue(jobId, out var cancelled))
                    return (HttpStatusCode.NotFound, null);
                cancelled["Status"] = "Cancelled";
                return (HttpStatusCode.OK, null);
            case ("POST", ["jobs", var jobId, "delete"]):
                return jobs.TryRemove(jobId, out _) ? (HttpStatusCode.OK, null) : (HttpStatusCode.NotFound, null);
            case ("GET", ["containers"]):
                return (HttpStatusCode.OK, new[] { "user" });
            case ("GET", ["containers", "user", ..]):
                return (HttpStatusCode.OK, prefix + "blobs/user");
            default:
                return (HttpStatusCode.NotFound, null);
        }
    }

    public void Dispose()
    {
        listener.Stop();
        listener.Close();
    }
}
