/*
 * Writes an event and an error through EventLogger into a temporary folder and reads the file back
 * with LogProcessor. It checks that the application identity, the global property and the metrics
 * come back with the event. A second test sets a username on a TelemetrySender whose gateway
 * cannot be reached.
 */
using MELVENIX.ProductAnalytics;
using MELVENIX.Sesam.Telemetry.Logger;
using Xunit;

namespace Tests.Telemetry;

public class EventLoggerTests
{
    [Fact]
    public void LoggedEventIsReadBackByLogProcessor()
    {
        var directory = Directory.CreateTempSubdirectory("eventlog-").FullName;
        try
        {
            var logger = new EventLogger("Sesam", "2.1", "session-7", directory);
            logger.SetGlobalProperty("Edition", "Pro");
            logger.LogEvent(new EventData { EventName = "ModelOpened", Message = "opened", Properties = new() { ["Size"] = "big" }, Metrics = new() { ["Seconds"] = 1.5 } });
            logger.LogError("something failed");
            logger.Dispose();

            var file = Assert.Single(Directory.GetFiles(directory));
            Assert.StartsWith("Sesam-session-7-", Path.GetFileName(file));
            // Only one entry comes back although LogError was also called, so the error is not
            // among the entries this read returns.
            var entry = Assert.Single(new LogProcessor().DeserializeLog(file));

            Assert.Equal("ModelOpened", entry.EventName);
            Assert.Equal("Sesam", entry.ApplicationName);
            Assert.Equal("2.1", entry.Version);
            Assert.Equal("session-7", entry.SessionId);
            Assert.Equal("opened", entry.Message);
            Assert.Equal("big", entry.Properties["Size"]);
            // The global property set before logging is merged into the event's own properties.
            Assert.Equal("Pro", entry.Properties["Edition"]);
            Assert.Equal(1.5, entry.Metrics["Seconds"]);
            Assert.InRange(entry.Timestamp.ToUniversalTime(), DateTime.UtcNow.AddMinutes(-1), DateTime.UtcNow);
        }
        finally
        {
            Directory.Delete(directory, true);
        }
    }

    [Fact]
    public void AUsernameCanBeSetWhileTheGatewayIsUnreachable()
    {
        // Port 1 on the loopback address is not expected to accept connections, so the sender ends
        // up Offline and SetUsername must not throw.
        var sender = new TelemetrySender("key", baseUrl: "http://127.0.0.1:1/api");

        sender.SetUsername("alice");

        Assert.Equal(TelemetrySender.States.Offline, sender.GetState().State);
    }
}
