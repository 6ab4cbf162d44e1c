/*
 * Runs OneComputePlatformClient against a local OneComputePlatformStandIn HTTP service:
 * submitting, reading status, cancelling, listing and deleting jobs, and how error statuses turn
 * into client exceptions.
 */
using System.Net;
using System.Net.Sockets;
using MELVENIX.One.Compute.Core.FlowModel;
using MELVENIX.One.Compute.Core.Scheduling;
using MELVENIX.One.Compute.Platform.Client;
using MELVENIX.One.Compute.Platform.Client.Exceptions;
using OneComputePlatformService;
using Xunit;

namespace Tests.TaskExecution;

public class OneComputeClientTests
{
    /// <summary>
    /// Binds port 0 so the system picks an unused loopback port, reads the number, and frees the
    /// port for the service.
    /// </summary>
    private static string FreeBaseAddress()
    {
        var socket = new TcpListener(IPAddress.Loopback, 0);
        socket.Start();
        var port = ((IPEndPoint)socket.LocalEndpoint).Port;
        socket.Stop();
        return $"http://localhost:{port}/api/";
    }

    [Fact]
    public async Task ClientSubmitsCancelsAndReadsJobsOfTheService()
    {
        var address = FreeBaseAddress();
        using var service = new OneComputePlatformStandIn(address, "Wind");
        var client = new OneComputePlatformClient(address);
        var job = new Job { ServiceName = "Wind" };

        var id = await client.SubmitJobAsync(job, CancellationToken.None);

        Assert.Equal(job.JobId, id);
        Assert.Equal(JobStatus.Pending, client.GetJobStatus(id).Status);
        client.CancelJob(id);
        Assert.Equal(JobStatus.Cancelled, (await client.GetJobStatusAsync(id)).Status);
        Assert.Equal(new[] { id }, client.GetJobs().Select(j => j.JobId));
        client.DeleteJob(id);
        // After deletion the status query is expected to return null rather than throw.
        Assert.Null(client.GetJobStatus(id));
    }

    [Fact]
    public async Task ErrorStatusesBecomeTheClientsExceptions()
    {
        var address = FreeBaseAddress();
        using var service = new OneComputePlatformStandIn(address, "Wind");
        var client = new OneComputePlatformClient(address);

        // A job for a service the host does not serve gets a 403, which the client raises as
        // UnauthorizedAccessException wrapping a ForbiddenException that carries the code and the
        // service name.
        var refused = await Assert.ThrowsAsync<UnauthorizedAccessException>(() => client.SubmitJobAsync(new Job { ServiceName = "Other" }, CancellationToken.None));
        var forbidden = Assert.IsType<ForbiddenException>(refused.InnerException);
        Assert.Equal(403, forbidden.HttpErrorCode);
        Assert.Contains("Other", forbidden.Message);
        Assert.Throws<InvalidOperationException>(() => client.CancelJob("no-such-job"));
        // An empty base address is rejected when the client is constructed.
        Assert.Throws<ArgumentNullException>(() => new OneComputePlatformClient(""));
    }
}
