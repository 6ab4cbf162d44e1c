// Stand-in for the generated client of the results web API (SesamInsight.Explore.WebApi.Client), which no
// registry serves; written from 007's calls. Each call is an HTTP request, JSON in and out, to Configuration.BasePath.
using System.Net.Http.Json;
using System.Text.Json;

namespace SesamInsight.Explore.WebApi.Client.Client
{
    /// <summary>Where the web API is and what every request carries.</summary>
    public class Configuration(IDictionary<string, string> defaultHeaders, IDictionary<string, string> apiKey, IDictionary<string, string> apiKeyPrefix, string basePath)
    {
        public IDictionary<string, string> DefaultHeaders { get; } = defaultHeaders;
        public IDictionary<string, string> ApiKey { get; } = apiKey;
        public IDictionary<string, string> ApiKeyPrefix { get; } = apiKeyPrefix;
        public string BasePath { get; } = basePath;
        public string? AccessToken { get; set; }
    }

    /// <summary>Sends the requests of one API class.</summary>
    public abstract class ApiBase(Configuration configuration)
    {
        private static readonly HttpClient Http = new();
        private static readonly JsonSerializerOptions Json = new(JsonSerializerDefaults.Web);

        protected async Task<T> SendAsync<T>(HttpMethod method, string path, object? body = null)
        {
            using var response = await SendRequestAsync(method, path, body);
            return (await response.Content.ReadFromJsonAsync<T>(Json))!;
        }

        protected async Task SendAsync(HttpMethod method, string path, object? body = null)
        {
            using var response = await SendRequestAsync(method, path, body);
        }

        private async Task<HttpResponseMessage> SendRequestAsync(HttpMethod method, string path, object? body)
        {
            var request = new HttpRequestMessage(method, configuration.BasePath.TrimEnd('/') + "/" + path);
            foreach (var header in configuration.DefaultHeaders)
            {
                request.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }
            if (body != null)
            {
                request.Content = JsonContent.Create(body, body.GetType(), options: Json);
            }
            var response = await Http.SendAsync(request);
            response.EnsureSuccessStatusCode();
            return response;
        }
    }
}
