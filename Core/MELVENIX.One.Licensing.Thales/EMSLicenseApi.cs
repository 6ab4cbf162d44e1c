/*
 * Wraps a licensing server's REST API for reading entitlements, searching and adding customer
 * fingerprints, and setting how many times a fingerprint is registered to a product key. The
 * constructor reads the host address from the configuration file once, and every request URL is
 * that base plus a path. Every request method except GetEntitlement sends through SendRequest,
 * which chooses Basic credentials from an entitlement ID or a product key and logs the body of
 * failed responses. Each caller then turns the status code into a result, a null or an exception.
 * Fetched entitlements are kept per instance until ClearEntitlementCache empties the cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading.Tasks;
using System.Xml;
using MELVENIX.One.Licensing.Thales.DTO;
using static MELVENIX.One.Licensing.Thales.LicenseLogger;

namespace MELVENIX.One.Licensing.Thales;

public class EMSLicenseApi
{
    /// <summary>
    /// Stays empty when the configuration file or its TenantHostAddress node cannot be found, so
    /// request URLs then start with just the resource path.
    /// </summary>
    private readonly string _apiBaseAddress = "";
    /// <summary>
    /// One client is shared by all requests of this instance. Authorization is set on each request
    /// message rather than on the client, so calls with different credentials do not affect each
    /// other.
    /// </summary>
    private readonly HttpClient _client = new HttpClient();
    /// <summary>
    /// Keyed by entitlement ID and filled only after a successful fetch with a non-null
    /// entitlement. Unauthorized or not-found lookups are not stored, so they are requested again
    /// on the next call.
    /// </summary>
    private readonly Dictionary<string, Entitlement> _entitlementCache = new();


    /// <summary>
    /// Builds the Basic credential by prefixing the ID with "eId:", encoding the text as UTF-8 and
    /// then as Base64. "eId" takes the user-name position and the ID takes the password position.
    /// </summary>
    private static string GetEntitlementAuthHeader(string entitlementId)
    {
        var credentials = $"eId:{entitlementId}";
        var encodedCredentials = Convert.ToBase64String(Encoding.UTF8.GetBytes(credentials));
        return encodedCredentials;
    }

    /// <summary>
    /// Same scheme as the entitlement header but with the "pkId:" prefix, so the server can tell
    /// which kind of identifier authorizes the call.
    /// </summary>
    private static string GetProductKeyAuthHeader(string productKey)
    {
        var credentials = $"pkId:{productKey}";
        var encodedCredentials = Convert.ToBase64String(Encoding.UTF8.GetBytes(credentials));
        return encodedCredentials;
    }


    public EMSLicenseApi()
    {
        // The XPath is relative to the document, so the node must be a TenantHostAddress child of
        // a root Configuration element. A null configuration short-circuits to a null node.
        XmlNode? businessLogicNode =
            ScpConfigFileUtils.LoadConfigurationFile()?.SelectSingleNode("Configuration/TenantHostAddress");
        if (businessLogicNode?.Attributes != null)
            _apiBaseAddress = businessLogicNode.Attributes["value"]?.Value + "/ems/api/v5";
    }


    /// <summary>
    /// Gets the entitlement for the specified entitlement shown in the SCP license plugin
    /// </summary>
    public async Task<Entitlement?> GetEntitlement(string entitlementId)
    {
        LicenseLog.Debug("Getting entitlement data for {entitlementId}", entitlementId);
        // Rejects malformed IDs before the cache or network is touched, and returns null rather
        // than throwing. Callers therefore treat "invalid" the same way as "not found".
        if (!StringUtils.IsValidEntitlementId(entitlementId))
        {
            LicenseLog.Warning("Entitlement ID is not a valid GUID, skipping EMS entitlement lookup");
            return null;
        }

        // Return the cached entitlement if found
        if (_entitlementCache.TryGetValue(entitlementId, out Entitlement? cachedEntitlement))
        {
            LicenseLog.Debug("Entitlement data found in cache for {entitlementId}", entitlementId);
            return cachedEntitlement;
        }

        LicenseLog.Debug("Entitlement data not found in cache for {entitlementId}. Fetching from API", entitlementId);
        // The entitlement is addressed by the eId= path segment, and the same ID is also used as
        // the credential.
        var requestUrl = _apiBaseAddress + "/entitlements/eId=" + entitlementId;
        var request = new HttpRequestMessage(HttpMethod.Get, requestUrl);
        // Sets authorization directly instead of going through SendRequest. Failed responses here
        // therefore do not get their body logged.
        request.Headers.Authorization =
            new AuthenticationHeaderValue("Basic", GetEntitlementAuthHeader(entitlementId));
        HttpResponseMessage response = await _client.SendAsync(request);
        // Check if entitlement is found or not
        if (response.IsSuccessStatusCode)
        {
            LicenseLog.Debug("Successfully fetched entitlement data for {entitlementId}", entitlementId);
            var entitlementJson = await response.Content.ReadFromJsonAsync<EntitlementData>();
            // A success status with an empty or unexpected body throws instead of returning null,
            // so null from this method always means invalid, unauthorized or not found.
            if (entitlementJson?.Entitlement == null)
            {
                LicenseLog.Error("Failed to get entitlement data for {entitlementId}. Response returned null", entitlementId);
                throw new Exception("Entitlement data null");
            }

            _entitlementCache[entitlementId] = entitlementJson.Entitlement;
            return entitlementJson.Entitlement;
        }

        // Unauthorized and not found are both treated as "no such entitlement" and return null.
        // Any other non-success status falls through to an exception.
        if (response.StatusCode is HttpStatusCode.Unauthorized or HttpStatusCode.NotFound)
        {
            LicenseLog.Debug("Entitlement data not available for {entitlementId} (status {statusCode})", entitlementId,
                response.StatusCode);
            return null;
        }

        var statusCode = response.StatusCode;
        LicenseLog.Error("Failed to get entitlement data for {entitlementId}.  Failed with status code {statusCode}",
            entitlementId, statusCode);
        throw new Exception($"Failed to get entitlement data for {entitlementId}");
    }

    public async Task<IEnumerable<Fingerprint>> SearchFingerprints(Guid customerId, string entitlementId,
        string friendlyName)
    {
        LicenseLog.Debug("Searching for fingerprint {friendlyName} for customer {customerId}", friendlyName,
            customerId);
        // The searchPattern=Exact parameter asks the server for exact friendly-name matches. The
        // customer is addressed by its GUID identifier.
        var requestUrl =
            $"{_apiBaseAddress}/customers/identifier={customerId}/fingerprints?friendlyName={friendlyName}&searchPattern=Exact";
        var request = new HttpRequestMessage(HttpMethod.Get, requestUrl);
        // The entitlement ID is non-empty here, so SendRequest authorizes with entitlement
        // credentials.
        HttpResponseMessage response = await SendRequest(request, entitlementId);

        if (response.IsSuccessStatusCode)
        {
            LicenseLog.Debug("Successfully searched for fingerprint {friendlyName} for customer {customerId}",
                friendlyName, customerId);
            FingerprintData? result = await response.Content.ReadFromJsonAsync<FingerprintData>();
            // A success with no body or no fingerprint container throws, while a container with a
            // null inner list still returns an empty sequence.
            if (result == null || result.Fingerprints == null)
            {
                LicenseLog.Error("Failed to get fingerprint data for customer {customerId}", customerId);
                throw new Exception("");
            }

            LicenseLog.Debug(
                "Successfully found fingerprint data for customer {customerId}. Fingerprint data: {fingerprintData}",
                customerId, result);
            return result?.Fingerprints?.Fingerprint ?? [];
        }

        var statusCode = response.StatusCode;
        LicenseLog.Error(
            "Failed to search for fingerprint {friendlyName} for customer {customerId}.  Failed with status code {statusCode}",
            friendlyName, customerId, statusCode);
        throw new Exception("Failed to get fingerprint data");
    }

    public async Task<Fingerprint?> AddFingerprintAsync(Guid customerId, string entitlementId, string friendlyName,
        string fingerprintXml)
    {
        LicenseLog.Debug("Adding fingerprint {friendlyName} for customer {customerId}", friendlyName, customerId);
        // The returnResource=true parameter makes the server echo the created fingerprint, which
        // the success branch reads back as the return value.
        var requestUrl = $"{_apiBaseAddress}/customers/identifier={customerId}/fingerprints?returnResource=true";
        var request = new HttpRequestMessage(HttpMethod.Post, requestUrl);

        // Create serialized body content
        var bodyObject = new
        {
            fingerprint = new
            {
                friendlyName,
                fingerprint = fingerprintXml
            }
        };
        var options = new JsonSerializerOptions
        {
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
        };
        // Removes the two-character sequence backslash-n that the serializer writes for each
        // newline. For example, an XML value of "<a>" newline "<b/>" is sent as "<a><b/>".
        var bodyObjectJson = JsonSerializer.Serialize(bodyObject, options).Replace("\\n", "");

        request.Content = new StringContent(bodyObjectJson);
        HttpResponseMessage response = await SendRequest(request, entitlementId);
        if (response.IsSuccessStatusCode)
        {
            LicenseLog.Debug("Successfully added fingerprint {friendlyName} for customer {customerId}", friendlyName,
                customerId);
            SingleFingerprintData? result = await response.Content.ReadFromJsonAsync<SingleFingerprintData>();
            // Returns null if the response body or its fingerprint is missing. Only a non-success
            // status throws.
            return result?.Fingerprint;
        }

        var statusCode = response.StatusCode;
        LicenseLog.Error(
            "Failed to add fingerprint {friendlyName} for customer {customerId}.  Failed with status code {statusCode}",
            friendlyName, customerId, statusCode);
        throw new Exception("Failed to add fingerprint data");
    }

    public async Task<(bool, int)> IsFingerprintRegisteredToProduct(Guid productKey, string friendlyName,
        string logPrefix = "")
    {
        LicenseLog.Debug($"{logPrefix}Checking if fingerprint '{friendlyName}' is registered to product key '{productKey}'");
        var requestUrl =
            $"{_apiBaseAddress}/productKeys/{productKey}/productKeyFingerprints?friendlyName={friendlyName}&searchPattern=Exact";
        var request = new HttpRequestMessage(HttpMethod.Get, requestUrl);
        // The empty entitlement ID makes SendRequest fall through to the product-key credential.
        HttpResponseMessage response = await SendRequest(request, "", productKey.ToString());
        if (response.IsSuccessStatusCode)
        {
            LicenseLog.Debug(
                $"{logPrefix}Successfully checked if fingerprint '{friendlyName}' is registered to product key '{productKey}'");
            ProductKeyFingerPrintsSearch? result = await response.Content.ReadFromJsonAsync<ProductKeyFingerPrintsSearch>();
            // Entries are filtered again by exact, case-sensitive friendly name, and their
            // registered quantities are summed. For example, quantities 2 and 3 give (true, 5),
            // and a missing list gives null, which becomes (false, 0).
            int? quantity = result?.ProductKeyFingerPrints
                ?.ProductKeyFingerPrint?.Where(p => p?.Fingerprint?.FriendlyName == friendlyName)
                ?.Sum(p => p.RegisteredQuantity);
            return (quantity is > 0, quantity ?? 0);
        }

        var statusCode = response.StatusCode;
        LicenseLog.Error($"{logPrefix}Failed to check if fingerprint '{friendlyName}' is registered to product key '{productKey}'.  Failed with status code '{statusCode}'");
        throw new Exception("Failed to get fingerprint data");
    }


    /// <summary>
    /// Sets, rather than adds to, the registered quantity of the named fingerprint on the product
    /// key through a PATCH. Passing 1 registers the fingerprint once.
    /// </summary>
    public async Task AssociateFingerprintWithProductKey(Guid productKey, string friendlyName, string logPrefix = "", int registeredQuantity = 1)
    {
        LicenseLog.Debug($"{logPrefix}Associating fingerprint '{friendlyName}' with product key '{productKey}'");
        var requestUrl =
            $"{_apiBaseAddress}/productKeys/{productKey}/productKeyFingerprints";
        var request = new HttpRequestMessage(new HttpMethod("Patch"), requestUrl);

        LicenseLog.Debug(
            $"{logPrefix}Updating registeredQuantity to {registeredQuantity} for productKey {productKey} and fingerprint {friendlyName}");

        // Create serialized body content
        var bodyObject = new
        {
            productKeyFingerPrints = new
            {
                productKeyFingerPrint = new[]
                {
                    new
                    {
                        fingerprint = new
                        {
                            friendlyName = friendlyName
                        },
                        registeredQuantity = registeredQuantity
                    }
                }
            }
        };

        var options = new JsonSerializerOptions
        {
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase
        };
        var bodyObjectJson = JsonSerializer.Serialize(bodyObject, options);
        LicenseLog.Debug($"{logPrefix}Sending serialized data to associate fingerprint: {bodyObjectJson}");

        request.Content = new StringContent(bodyObjectJson);
        // Only the product key is passed, so the entitlement ID defaults to empty and the
        // product-key credential is used.
        HttpResponseMessage response = await SendRequest(request, productKey: productKey.ToString());
        if (response.IsSuccessStatusCode)
        {
            LicenseLog.Debug($"{logPrefix}Successfully associated fingerprint '{friendlyName}' with product key '{productKey}'");
        }
        else
        {
            var statusCode = response.StatusCode;
            LicenseLog.Error($"{logPrefix}Failed to associate fingerprint with product key '{productKey}'.  Failed with status code '{statusCode}'");
            throw new Exception($"Failed to associate fingerprint with product key '{productKey}'");
        }
    }

    /// <summary>
    /// Uses the same PATCH body as the association but with a registered quantity of 0, which the
    /// server uses to release the fingerprint from the product key.
    /// </summary>
    public async Task DisassociateFingerprintWithProductKey(Guid productKey, string friendlyName,
        string logPrefix = "")
    {
        LicenseLog.Debug($"{logPrefix}Disassociating fingerprint '{friendlyName}' with product key '{productKey}'");
        var requestUrl =
            $"{_apiBaseAddress}/productKeys/{productKey}/productKeyFingerprints";
        var request = new HttpRequestMessage(new HttpMethod("Patch"), requestUrl);

        // Create serialized body content
        var bodyObject = new
        {
            productKeyFingerPrints = new
            {
                productKeyFingerPrint = new[]
                {
                    new
                    {
                        fingerprint = new
                        {
                            friendlyName
                        },
                        registeredQuantity = 0
                    }
                }
            }
        };

        var options = new JsonSerializerOptions
        {
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase
        };
        var bodyObjectJson = JsonSerializer.Serialize(bodyObject, options);
        LicenseLog.Debug(logPrefix + "Sending serialized data to disassociate fingerprint: " + bodyObjectJson);

        request.Content = new StringContent(bodyObjectJson);
        HttpResponseMessage response = await SendRequest(request, productKey: productKey.ToString());
        if (response.IsSuccessStatusCode)
        {
            LicenseLog.Debug(
                $"{logPrefix}Successfully disassociated fingerprint '{friendlyName}' with product key '{productKey}'");
        }
        else
        {
            var statusCode = response.StatusCode;
            LicenseLog.Error(
                $"{logPrefix}Failed to disassociate fingerprint with product key '{productKey}'.  Failed with status code '{statusCode}'");
            throw new Exception("Failed to disassociate fingerprint with product key");
        }
    }

    /// <summary>
    /// Forces the next GetEntitlement call for any ID to fetch from the server again.
    /// </summary>
    public void ClearEntitlementCache()
    {
        _entitlementCache.Clear();
    }

    /// <summary>
    /// Entitlement credentials take precedence when both values are given. When both are empty, the
    /// request is sent with no Authorization header.
    /// </summary>
    private async Task<HttpResponseMessage> SendRequest(HttpRequestMessage request, string entitlementId = "",
        string productKey = "")
    {
        LicenseLog.Debug("Sending request to {requestUrl} {method}", request.RequestUri, request.Method.ToString());
        if (!string.IsNullOrEmpty(entitlementId))
        {
            LicenseLog.Debug("Authorizing request with entitlement identifier {entitlementId}", entitlementId);
            request.Headers.Authorization =
                new AuthenticationHeaderValue("Basic", GetEntitlementAuthHeader(entitlementId));
        }
        else if (!string.IsNullOrEmpty(productKey))
        {
            LicenseLog.Debug("Authorizing request with product key {productKey}", productKey);
            request.Headers.Authorization =
                new AuthenticationHeaderValue("Basic", GetProductKeyAuthHeader(productKey));
        }

        HttpResponseMessage response = await _client.SendAsync(request);
        var statusCode = response.StatusCode;
        LicenseLog.Debug("Received response from {requestUrl} with status code {statusCode}", request.RequestUri,
            statusCode);
        // The error body is read only for logging. The response is still returned, so each caller
        // decides whether a failed status means null, an empty result or an exception.
        if (!response.IsSuccessStatusCode)
        {
            LicenseLog.Error("Failed to send request to {requestUrl} with status code {statusCode}", request.RequestUri,
                statusCode);
            var responseContent = await response.Content.ReadAsStringAsync();
            LicenseLog.Warning("Response content: {responseContent}", responseContent);
        }

        return response;
    }
}
