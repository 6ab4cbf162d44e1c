/*
 * Drives the wind compute client against a local compute platform that offers only the fixed
 * worker. A client with no access token is refused. A signed-in client submits a load case, sees
 * it pending, cancels it, and is then refused a floating submission. The access token lives in a
 * static field, so the test sets it only for its signed-in part and clears it afterwards.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using GALDALOR.Sesam.Wind.ExecutionModel;
using MELVENIX.One.Compute.Core.Scheduling;
using MELVENIX.One.Compute.Platform.Client.Extensions;
using MELVENIX.Sesam.Wind.Cloud.Shared.CloudEnvironmentSettings;
using MELVENIX.Sesam.Wind.StructureCompute;
using OneComputePlatformService;
using SesamWindModel;
using Xunit;

namespace Tests.Wind;

public class CloudComputeClientTests
{
    // The cloud environment the program reads from its settings, here the platform stand-in on this machine.
    private sealed record Environment(string ServiceBaseUrl) : ICloudComputeEnvironmentSettings
    {
        public string EnvironmentName => "local";
        public string AuthenticationClientId => "client";
        public string ApiId => "api";
        public string AuthenticationReplyUrl => "http://localhost";
    }

    /// <summary>
    /// Port 0 lets the OS choose an unused loopback port; the listener is stopped at once so the
    /// platform can bind that port, and the returned base URL ends in /api/.
    /// </summary>
    private static string FreeBaseAddress()
    {
        var socket = new TcpListener(IPAddress.Loopback, 0);
        socket.Start();
        var port = ((IPEndPoint)socket.LocalEndpoint).Port;
        socket.Stop();
        return $"http://localhost:{port}/api/";
    }

    /// <summary>
    /// Base64url without padding: '+' and '/' become '-' and '_', and trailing '=' is dropped; it
    /// encodes the token's header and payload segments.
    /// </summary>
    private static string Base64Url(string text) => Convert.ToBase64String(Encoding.UTF8.GetBytes(text)).TrimEnd('=').Replace('+', '-').Replace('/', '_');

    [Fact]
    public async Task SignedInClientSubmitsTheLoadCaseToTheFixedWorkerAndCancelsIt()
    {
        var address = FreeBaseAddress();
        using var platform = new OneComputePlatformStandIn(address, "SWiMFixedWorker");
        var uniqueId = Guid.NewGuid().ToString();
        var loadCase = new SesamWindLoadcase
        {
            Model = new SesamWindExtensionSetUp { ProjectSettings = new SesamWindExtensionSetUpProjectSettings { StructureFile = "Jacket_T1.FEM" } },
            Combination = new SesamWindExtensionSetUpWaveWindCombination { Name = "DLC1", UniqueId = uniqueId },
            WorkingDirectory = "project/DLC1",
            StructureFilePath = "project/Jacket_T1.FEM",
            RunWajac = true,
        };
        var placeholder = new WindAnalysisJob { Loadcase = loadCase, ProjectFolderPath = "project" };
        // Every submission sends the same load case and job and varies only the client and whether
        // the floating worker is requested.
        Task<string> Submit(WindComputeClient client, bool floating) => client.SubmitJobAsync(floating, "ws_1", null, "test run", null, [], [loadCase], [placeholder], []);

        using (var notSignedIn = new WindComputeClient(new Environment(address)))
            await Assert.ThrowsAsync<ApplicationException>(() => Submit(notSignedIn, false));

        // A three-part token whose payload carries a name claim; the client reports that name as
        // the signed-in user.
        OneComputePlatformClientAuthenticatorNativeAutoRefresh.AccessToken = $"{Base64Url("{}")}.{Base64Url("{\"name\":\"tester\"}")}.sig";
        try
        {
            using var client = new WindComputeClient(new Environment(address)) { PollingIntervalSeconds = 1 };
            string signedIn = null;
            // The handler is attached before the first call so that the state change raised once
            // the token is used is caught.
            client.AuthenticationStateChanged += (_, e) => signedIn = e.UserName;
            await client.UploadInputFilesToUserBlobAsync([], null, null);

            var jobId = await Submit(client, false);

            Assert.Equal("tester", signedIn);
            // Submitting fills WorkingDirectoryBlob on the load case as user / workspace /
            // combination name, a dash, then its unique id, for example user/ws_1/DLC1-<guid>.
            Assert.Equal(Path.Combine("user", "ws_1", "DLC1-" + uniqueId), loadCase.WorkingDirectoryBlob);
            Assert.Equal(JobStatus.Pending, (await client.OneComputeClient.GetJobStatusAsync(jobId)).Status);
            await client.CancelJobAsync(jobId);
            Assert.Equal(JobStatus.Cancelled, (await client.OneComputeClient.GetJobStatusAsync(jobId)).Status);
            // the floating worker is not a service of this platform: refused at once, not retried
            await Assert.ThrowsAsync<UnauthorizedAccessException>(() => Submit(client, true));
        }
        finally
        {
            // The token is static, so it is cleared in finally to keep the signed-in state out of
            // other tests.
            OneComputePlatformClientAuthenticatorNativeAutoRefresh.AccessToken = null;
        }
    }
}
