/*
 * End-to-end tests of the telemetry service through TelemetryServiceHost. They cover the root
 * redirect and opt-in page, saving and reading the preference, the log schema, and the worker that
 * uploads or deletes log files according to consent. They also cover resetting consent given under
 * an older major policy version. Each test gets its own host, so its own process and folder; tests
 * that need a preference file at startup write it in the beforeStart hook. Uploads are observed
 * through ReceivedEvents and polled with WaitFor, because sending happens in the background.
 */
using System.Net;
using System.Text.Json;
using MELVENIX.Sesam.Telemetry.Logger;
using MELVENIX.Sesam.Telemetry.PreferenceClient.DTO;
using MELVENIX.Sesam.TelemetryService.ConsentMigrations;
using MELVENIX.Sesam.TelemetryService.PolicyVersionProviders;
using Xunit;

namespace Tests.Telemetry;

public class TelemetryServiceTests
{
    /// <summary>
    /// Reads /GetPreference and parses it; the property names come back camel-cased.
    /// </summary>
    private static JsonElement GetPreference(TelemetryServiceHost host) =>
        JsonDocument.Parse(host.Client.GetStringAsync("/GetPreference").Result).RootElement;

    [Fact]
    public void RootRedirectsToTheOptInPageWhichNamesTheApplication()
    {
        using var host = new TelemetryServiceHost();

        var root = host.Client.GetAsync("/").Result;
        Assert.Equal(HttpStatusCode.Redirect, root.StatusCode);
        Assert.Equal("/Telemetry/OptInOut", root.Headers.Location.OriginalString);

        // The space in the application name is URL-encoded, and the page must show the name
        // decoded.
        var page = host.Client.GetStringAsync("/Telemetry/OptInOut?ApplicationName=Sesam%20Wind&OptInPath=/back").Result;
        Assert.Contains("Help improve Sesam Wind", page);
    }

    [Fact]
    public void SavedPreferenceIsReturnedAndUnknownOptionsAreRefused()
    {
        using var host = new TelemetryServiceHost();
        // A new host has no stored preference, so the value is Unset.
        Assert.Equal((int)TelemetryPreference.Unset, GetPreference(host).GetProperty("telemetryPreference").GetInt32());

        // The lowercase "optin" is accepted just as "OptIn" is elsewhere, and saving also records
        // the policy version.
        Assert.Equal(HttpStatusCode.OK, host.SavePreference("optin").StatusCode);
        var stored = GetPreference(host);
        Assert.Equal((int)TelemetryPreference.OptIn, stored.GetProperty("telemetryPreference").GetInt32());
        Assert.Equal("1.0.0", stored.GetProperty("telemetryPolicyVersion").GetString());

        // An unknown option gets 400 and leaves the stored OptIn in place.
        Assert.Equal(HttpStatusCode.BadRequest, host.SavePreference("Maybe").StatusCode);
        Assert.Equal((int)TelemetryPreference.OptIn, GetPreference(host).GetProperty("telemetryPreference").GetInt32());
    }

    [Fact]
    public void LogSchemaDescribesEventData()
    {
        using var host = new TelemetryServiceHost();

        var schema = JsonDocument.Parse(host.Client.GetStringAsync("/GetLogSchema").Result).RootElement;
        var required = schema.GetProperty("required").EnumerateArray().Select(e => e.GetString()).ToArray();
        // The required names are compared in this exact order.
        Assert.Equal(new[] { "Timestamp", "EventName", "ApplicationName", "Version" }, required);
        Assert.True(schema.GetProperty("properties").TryGetProperty("Metrics", out _));
    }

    [Fact]
    public void WorkerSendsOnlyEntriesWrittenAfterTheOptIn()
    {
        using var host = new TelemetryServiceHost();
        Assert.Equal(HttpStatusCode.OK, host.SavePreference("OptIn").StatusCode);

        // This entry carries a timestamp from before the opt-in just saved, so the worker must
        // skip it.
        File.WriteAllText(Path.Combine(host.LogDirectory, "script-1-2020010100.json"),
            "{\"Timestamp\":\"2020-01-01T00:00:00.0000000Z\",\"EventName\":\"BeforeOptIn\",\"ApplicationName\":\"script\",\"Version\":\"1\"}\n");
        var logger = new EventLogger("Sesam", "1.0", "session", host.LogDirectory);
        logger.LogEvent("AfterOptIn", new Dictionary<string, string> { ["Command"] = "run" });
        logger.Dispose();

        // BeforeOptIn is checked only after AfterOptIn has arrived, so it has had the same chance
        // to be sent.
        TelemetryServiceHost.WaitFor(() => host.ReceivedEvents.Contains("AfterOptIn"), "the event to be sent");
        Assert.DoesNotContain("BeforeOptIn", host.ReceivedEvents);
    }

    [Fact]
    public void WorkerSendsAfterARestartWithTheOptInStoredByAnEarlierRun()
    {
        using var host = new TelemetryServiceHost(h =>
        {
            Directory.CreateDirectory(Path.GetDirectoryName(h.PreferencesFile));
            // A stored preference with policy version 1.0.0, the version a fresh save records, so
            // it is kept when the service starts.
            File.WriteAllText(h.PreferencesFile, "{\"TelemetryPreference\":1,\"Timestamp\":\"2020-01-01T00:00:00Z\",\"TelemetryPolicyVersion\":\"1.0.0\"}");
        });

        var logger = new EventLogger("Sesam", "1.0", "session", host.LogDirectory);
        logger.LogEvent("AfterRestart");
        logger.Dispose();

        TelemetryServiceHost.WaitFor(() => host.ReceivedEvents.Contains("AfterRestart"), "the event to be sent");
    }

    [Fact]
    public void ServiceStartsOnAnUnreadablePreferenceFileAndReportsIt()
    {
        using var host = new TelemetryServiceHost(h =>
        {
            Directory.CreateDirectory(Path.GetDirectoryName(h.PreferencesFile));
            // The JSON is cut off midway, so the file cannot be parsed; the service still starts
            // and reports the failure as a 500 from /GetPreference.
            File.WriteAllText(h.PreferencesFile, "{\"TelemetryPreference\":1,\"Timesta");
        });

        var answer = host.Client.GetAsync("/GetPreference").Result;
        Assert.Equal(HttpStatusCode.InternalServerError, answer.StatusCode);
        Assert.Contains("Failed to read or create preference", answer.Content.ReadAsStringAsync().Result);
    }

    [Fact]
    public void WorkerDeletesTelemetryFilesWhenOptedOut()
    {
        using var host = new TelemetryServiceHost();
        Assert.Equal(HttpStatusCode.OK, host.SavePreference("OptOut").StatusCode);

        var logger = new EventLogger("Sesam", "1.0", "session", host.LogDirectory);
        logger.LogEvent("NotToBeSent");
        logger.Dispose();

        // Directory.GetFiles lists only top-level files, so the Preferences subfolder holding the
        // saved choice does not keep the count above zero.
        TelemetryServiceHost.WaitFor(() => Directory.GetFiles(host.LogDirectory).Length == 0, "the file to be deleted");
        Assert.DoesNotContain("NotToBeSent", host.ReceivedEvents);
    }

    [Fact]
    public void ConsentGivenUnderAnOlderMajorPolicyIsReset()
    {
        using var host = new TelemetryServiceHost(h =>
        {
            Directory.CreateDirectory(Path.GetDirectoryName(h.PreferencesFile));
            // Consent stored under policy 0.9.0, a major version older than the 1.0.0 the service
            // records, so startup resets it to Unset with no version.
            File.WriteAllText(h.PreferencesFile, "{\"TelemetryPreference\":1,\"Timestamp\":\"2020-01-01T00:00:00Z\",\"TelemetryPolicyVersion\":\"0.9.0\"}");
        });

        var preference = GetPreference(host);
        Assert.Equal((int)TelemetryPreference.Unset, preference.GetProperty("telemetryPreference").GetInt32());
        Assert.Equal(JsonValueKind.Null, preference.GetProperty("telemetryPolicyVersion").ValueKind);
    }

    [Fact]
    public void OnlyAnOlderMajorPolicyVersionResetsConsent()
    {
        // Checks the migration rule directly: 0.9.0 has an older major part and is reset, 1.4.0
        // shares the major part, and a null version is left alone.
        var migration = new MajorPolicyVersionResetMigration(new StaticTelemetryPolicyVersionProvider());

        Assert.True(migration.ShouldApply(new UserTelemetryPreference { TelemetryPolicyVersion = "0.9.0" }));
        Assert.False(migration.ShouldApply(new UserTelemetryPreference { TelemetryPolicyVersion = "1.4.0" }));
        Assert.False(migration.ShouldApply(new UserTelemetryPreference { TelemetryPolicyVersion = null }));
    }
}
