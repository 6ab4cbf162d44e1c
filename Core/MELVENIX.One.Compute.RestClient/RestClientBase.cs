/*
 * Provides an abstract base for API clients that sends authenticated GET and POST requests through
 * one shared HttpClient and turns JSON responses into objects. Each request first asks the
 * optional token callback for a bearer token and writes it to the client's default headers, then
 * sends to a relative path. POST bodies are serialized with embedded type names, and the raw
 * response is returned unchecked. GET responses go through GetContentAsync, which maps status
 * codes to exceptions or to an empty result before the JSON is deserialized.
 */
using MELVENIX.One.Compute.Core.Serialization;
using Newtonsoft.Json;
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
#nullable enable
using System.Net.Http.Headers;

namespace MELVENIX.One.Compute.RestClient
{
    /// <summary>General base client that can make requests to the API and handles authorization.</summary>
    public abstract class RestClientBase
    {
        /// <summary>
        /// A null timeout keeps HttpClient's own default; BaseAddress is not set here, so relative
        /// paths only resolve once it is assigned elsewhere.
        /// </summary>
        protected RestClientBase(TimeSpan? httpClientTimeout = null)
        {
            HttpClient = new HttpClient();
            if (httpClientTimeout.HasValue) HttpClient.Timeout = httpClientTimeout.Value;
        }

        protected HttpClient HttpClient { get; }

        /// <summary>Sets the callback that gets authentication token.</summary>
        protected Func<Task<string>>? GetAccessTokenCallbackAsync { get; set; }

        /// <summary>Posts body to given path and returns the <see cref="HttpResponseMessage"/>.</summary>
        protected async Task<HttpResponseMessage> PostAsync(string path, object? body = null, CancellationToken cancellationToken = default)
        {
            // A null body sends the POST with no content at all.
            HttpContent? content = null;
            if (body != null)
            {
                // Embeds .NET type names for each object, passes them through the prefix binder,
                // and omits properties holding their default values.
                var serializerSettings = new JsonSerializerSettings()
                {
                    TypeNameHandling = TypeNameHandling.Objects,
                    SerializationBinder = new MelvenixPrefixJsonSerializationBinder(),
                    DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate
                };

                var jsonString = JsonConvert.SerializeObject(body, serializerSettings);
                var bytes = Encoding.UTF8.GetBytes(jsonString);
                content = new ByteArrayContent(bytes);
                content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
            }

            // Runs before every request so the token is fetched fresh each time.
            await SetAuthenticationHeaderAsync();

            var uri = GetRelativeUri(path);
            // The response is returned without any status check, so callers must inspect success
            // themselves.
            return await HttpClient.PostAsync(uri, content, cancellationToken);
        }

        /// <summary>Gets object using deserlization rules by type. The non-generic returns <see cref="object"/>.</summary>
        protected async Task<object?> GetAsync(string path, CancellationToken cancellationToken = default)
        {
            (var content, var statusCode) = await GetContentAsync(path, cancellationToken);

            // Covers 404, non-200 success codes and empty bodies, which all arrive here as null
            // content.
            if (string.IsNullOrEmpty(content)) return null;

            try
            {
                // With no target type Newtonsoft returns JSON token objects such as JObject or
                // JArray.
                return JsonConvert.DeserializeObject(content);
            }
            catch (Exception)
            {
                // The parse failure is rethrown with the path, base address, status and raw body,
                // but without the inner exception.
                throw new InvalidOperationException(GenerateHttpRequestErrorMessage(path, content, statusCode));
            }
        }

        /// <summary>Gets strong type of given object.</summary>
        protected async Task<T?> GetAsync<T>(string path, CancellationToken cancellationToken = default)
        {
            (var content, var statusCode) = await GetContentAsync(path, cancellationToken);

            // For value types this is their default, e.g. 0 for int, not null.
            if (string.IsNullOrEmpty(content)) return default(T);

            try
            {
                return JsonConvert.DeserializeObject<T>(content);
            }
            catch (Exception)
            {
                throw new InvalidOperationException(GenerateHttpRequestErrorMessage(path, content, statusCode));
            }
        }

        private static Uri GetRelativeUri(string relativePath) => new Uri(relativePath, UriKind.Relative);

        private async Task<(string? content, HttpStatusCode statusCode)> GetContentAsync(string path, CancellationToken cancellationToken = default)
        {
            await SetAuthenticationHeaderAsync();

            var uri = GetRelativeUri(path);

            var response = await HttpClient.GetAsync(uri, cancellationToken);
            if (!response.IsSuccessStatusCode)
            {
                // Both 401 and 403 become an access exception; 404 yields the default tuple,
                // meaning null content and status 0.
                switch (response.StatusCode)
                {
                    case HttpStatusCode.Unauthorized:
                    case HttpStatusCode.Forbidden:
                        throw new UnauthorizedAccessException("User does not have access to OneCompute.");
                    case HttpStatusCode.NotFound:
                        return default;
                    default:
                        var errorDetails = await response.Content.ReadAsStringAsync();
                        throw new InvalidOperationException(GenerateHttpRequestErrorMessage(path, errorDetails, response.StatusCode));
                }
            }

            // A success code other than 200, such as 204, falls through to the empty result.
            if (response.StatusCode == HttpStatusCode.OK)
            {
                var responseText = await response.Content.ReadAsStringAsync();
                if (string.IsNullOrEmpty(responseText)) return default;
                return (responseText, response.StatusCode);
            }

            return default;
        }

        private string GenerateHttpRequestErrorMessage(string path, string responseText, HttpStatusCode statusCode) => $"Could not get '{path}'.\r\nBase address = {HttpClient.BaseAddress}\r\nStatus code = {statusCode}\r\nMessage = {responseText}";

        private async Task SetAuthenticationHeaderAsync()
        {
            // With no callback the Authorization header is left as it was, including any token set
            // earlier.
            if (GetAccessTokenCallbackAsync != null)
            {
                var token = await GetAccessTokenCallbackAsync();
                // The header lives on the shared client, so it applies to every later request from
                // this instance.
                HttpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
            }
        }
    }
}
#nullable disable
