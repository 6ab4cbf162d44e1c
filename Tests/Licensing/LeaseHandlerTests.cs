/*
 * Tests lease handling against the entitlement-management REST endpoint answered by
 * LicensingEnvironment. Each test fills EmsResponses with a reply per method-and-path key, runs
 * the code under test, and inspects EmsRequests for what was sent. ConfigureLeaseProduct writes a
 * Lease-mode configuration holding one entitlement and loads it into a new LicenseService.
 * ServeEntitlement clears both dictionaries and answers the entitlement lookup with one customer
 * and one product key. Because the licence source refuses synchronisation, a download ends in a
 * LicensingException after the fingerprint steps.
 */
using System.Net;
using MELVENIX.One.Licensing.Thales;
using MELVENIX.One.Licensing.Thales.Enums;

namespace Tests.Licensing;

/// <summary>
/// Lease download and return through the entitlement-management REST service (the listener of
/// LicensingEnvironment) and the licence source (the refusing Sentinel stand-in).
/// </summary>
[Collection("Licensing")]
public class LeaseHandlerTests(LicensingEnvironment environment)
{
    /// <summary>
    /// These fixed identifiers appear in both request paths and reply bodies, so the paths the code
    /// builds can be matched exactly.
    /// </summary>
    private const string EntitlementId = "0b6f8a52-7d1c-4d8e-9f57-2a1c3e4b5d60";
    private const string CustomerId = "5e0c9d1a-2b3c-4d5e-8f90-a1b2c3d4e5f6";
    private const string ProductKey = "9a8b7c6d-5e4f-4a3b-8c2d-1e0f9a8b7c6d";
    private string Api => "/ems/api/v5";

    /// <summary>
    /// The Lease file is rewritten on every call, so changes an earlier test made to it do not
    /// carry over.
    /// </summary>
    private LicenseService ConfigureLeaseProduct()
    {
        environment.WriteProductConfiguration("Lease",
            $"<LicenceMode>Lease</LicenceMode><Entitlements><Entitlement>{EntitlementId}</Entitlement></Entitlements>");
        var service = new LicenseService();
        service.ConfigureLicenseModeFromConfigurationFile("Lease");
        return service;
    }

    private void ServeEntitlement()
    {
        // Clearing both dictionaries means a test sees only its own replies and requests.
        environment.EmsResponses.Clear();
        environment.EmsRequests.Clear();
        environment.EmsResponses[$"GET {Api}/entitlements/eId={EntitlementId}"] = (HttpStatusCode.OK,
            $"{{\"entitlement\":{{\"customer\":{{\"name\":\"Yard\",\"identifier\":\"{CustomerId}\"}},\"productKeys\":{{\"productKey\":[{{\"pkId\":\"{ProductKey}\"}}]}}}}}}");
    }

    [Fact]
    public async Task DownloadRegistersTheFingerprintAndTheSynchronisationIsRefused()
    {
        ServeEntitlement();
        // Empty fingerprint lists lead the handler to register this machine for the customer, then
        // assign the product key to that fingerprint, before the synchronisation is refused.
        environment.EmsResponses[$"GET {Api}/customers/identifier={CustomerId}/fingerprints"] = (HttpStatusCode.OK, "{\"fingerprints\":{\"fingerprint\":[]}}");
        environment.EmsResponses[$"POST {Api}/customers/identifier={CustomerId}/fingerprints"] = (HttpStatusCode.OK, "{\"fingerprint\":{\"friendlyName\":\"this-machine\"}}");
        environment.EmsResponses[$"GET {Api}/productKeys/{ProductKey}/productKeyFingerprints"] = (HttpStatusCode.OK, "{\"productKeyFingerPrints\":{\"productKeyFingerPrint\":[]}}");
        environment.EmsResponses[$"PATCH {Api}/productKeys/{ProductKey}/productKeyFingerprints"] = (HttpStatusCode.OK, "");

        var handler = new LeaseHandler(ConfigureLeaseProduct());
        var refused = await Assert.ThrowsAsync<LicensingException>(() => handler.DownloadAllProducts(EntitlementId));

        Assert.Equal(LicensingErrorCode.NetworkServerUnreachable, refused.ErrorCode);
        Assert.StartsWith("Failed to synchronize licences", refused.Message);
        // The customer identifier from the entitlement reply ends up stored where
        // ScpConfigFileUtils reads it.
        Assert.Equal(Guid.Parse(CustomerId), ScpConfigFileUtils.GetCustomerId());
        // The POST body carries a fingerprintInfo element. The PATCH uses the friendly name
        // returned by the POST, with a quantity of one.
        Assert.Contains(environment.EmsRequests, r => r.StartsWith($"POST {Api}/customers/identifier={CustomerId}/fingerprints") && r.Contains("<fingerprintInfo>"));
        Assert.Contains(environment.EmsRequests, r => r.StartsWith($"PATCH {Api}/productKeys/{ProductKey}/productKeyFingerprints") &&
                                                      r.Contains("\"friendlyName\":\"this-machine\"") && r.Contains("\"registeredQuantity\":1"));
    }

    [Fact]
    public async Task ReturnChecksTheEntitlementBeforeTouchingAnything()
    {
        ServeEntitlement();
        var service = ConfigureLeaseProduct();
        var handler = new LeaseHandler(service);

        // A product key identifier that is not among the entitlement's keys is rejected before any
        // PATCH is sent.
        var foreign = await Assert.ThrowsAsync<InvalidOperationException>(() => handler.Cancel(EntitlementId, [Guid.NewGuid()]));
        Assert.Contains("do not belong to entitlement", foreign.Message);
        Assert.DoesNotContain(environment.EmsRequests, r => r.StartsWith("PATCH"));

        // An entitlement the service no longer knows is dropped from the configuration file.
        environment.EmsResponses.Clear();
        // A fresh LicenseConfiguration read afterwards shows that the file itself changed, not
        // only the service's copy.
        await new LeaseHandler(service).Cancel(EntitlementId);
        Assert.Empty(new LicenseConfiguration("Lease").Entitlements);
    }

    [Fact]
    public async Task EmsAvailabilityIsAskedAtTheConfiguredTenantHost()
    {
        environment.EmsResponses["GET /ems/availability"] = (HttpStatusCode.OK, "");
        Assert.Equal(environment.TenantHostAddress + "/ems/availability", AvailabilityTest.AvailabilityEndpoint);
        Assert.True(await AvailabilityTest.IsEMSAvailable());

        // A 503 reply makes the availability check return false.
        environment.EmsResponses["GET /ems/availability"] = (HttpStatusCode.ServiceUnavailable, "");
        Assert.False(await AvailabilityTest.IsEMSAvailable());
    }

    [Fact]
    public async Task CustomerOfAnEntitlementIsResolvedAtTheService()
    {
        ServeEntitlement();

        Assert.Equal(("Yard", CustomerId), await new LicenseService().ResolveCustomerDataAsync(EntitlementId));
        // A value that is not a GUID comes back as the name with an empty identifier.
        Assert.Equal(("not-a-guid", ""), await new LicenseService().ResolveCustomerDataAsync("not-a-guid"));
    }
}
