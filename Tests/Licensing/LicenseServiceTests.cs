/*
 * Runs LicenseService against the licence source that the shared Licensing environment sets up,
 * using configuration files written per test and loaded by
 * ConfigureLicenseModeFromConfigurationFile. The tests check the order of steps: configuration is
 * read first, and a missing file, an unset mode or a disabled product stops a request before the
 * source is asked. With a release date, an availability check runs before the login. A refused
 * login carries the source's status code in a LoginFailedException. Network mode adds a port test
 * against a local TCP listener, and a last test reads the component log the service writes.
 */
using System.Net;
using System.Net.Sockets;
using MELVENIX.One.Licensing.Thales;
using MELVENIX.One.Licensing.Thales.Enums;

namespace Tests.Licensing;

/// <summary>
/// The licensing client against the Sentinel stand-in, a licence source that holds no licence:
/// every check and login must be refused with the error the client reports.
/// </summary>
[Collection("Licensing")]
public class LicenseServiceTests(LicensingEnvironment environment)
{
    /// <summary>
    /// A format string whose {0} fills the Disabled element, so one template gives either an
    /// enabled or a disabled Core product with the features SCORE and SCORE_FLS.
    /// </summary>
    private const string ProductFeatures =
        "<Product index=\"0\" CanDisable=\"true\"><Name>Core</Name><DisplayName>Core</DisplayName><FeatureNames>SCORE;SCORE_FLS</FeatureNames><Disabled>{0}</Disabled></Product>";

    /// <summary>
    /// The file is written before the service is created, because
    /// ConfigureLicenseModeFromConfigurationFile finds it by product name.
    /// </summary>
    private LicenseService Configure(string product, string elements)
    {
        environment.WriteProductConfiguration(product, elements);
        var service = new LicenseService();
        service.ConfigureLicenseModeFromConfigurationFile(product);
        return service;
    }

    [Fact]
    public void LogInIsRefusedWithTheErrorOfTheLicenceSource()
    {
        var service = Configure("Refused", "<LicenceMode>Standalone</LicenceMode>" + string.Format(ProductFeatures, "false"));

        // The refusal keeps two codes side by side: the client's FeatureNotAvailable in
        // ErrorStatusCode and the source's own number 210018 in ThalesErrorCode.
        var (result, info) = service.CheckForLicenseAvailability("SCORE", "2026-01-01");
        Assert.Equal(LicenseCheckResult.NotAvailable, result);
        Assert.Equal(LicensingErrorCode.FeatureNotAvailable, info.ErrorStatusCode);
        Assert.Equal(210018, info.ThalesErrorCode);

        // With a release date the availability check comes first and refuses the feature.
        var notAvailable = Assert.Throws<LicenseFeatureNotAvailableException>(() => service.LogIn("SCORE", new DateTime(2026, 1, 1)));
        Assert.Equal(LicensingErrorCode.FeatureNotAvailable, notAvailable.ErrorCode);

        // Without one the login itself is refused, with the licence source's status code.
        var loginFailed = Assert.Throws<LoginFailedException>(() => service.LogIn("SCORE"));
        Assert.Equal(210018, loginFailed.ThalesErrorCode);
        // The login failure message names the feature that was requested.
        Assert.Contains("SCORE", loginFailed.Message);
    }

    [Fact]
    public void ConfigurationErrorsStopTheLogIn()
    {
        // With no file for the product, configuring fails with FileError.
        var noFile = Assert.Throws<LicensingException>(() => new LicenseService().ConfigureLicenseModeFromConfigurationFile("NoSuchProduct"));
        Assert.Equal(LicensingErrorCode.FileError, noFile.ErrorCode);

        var unset = Configure("Unset", "<LicenceMode>Unset</LicenceMode>");
        // A mode of Unset loads without error, but the login is stopped with LicenseModeNotSet.
        Assert.Equal(LicensingErrorCode.LicenseModeNotSet, Assert.Throws<LicensingException>(() => unset.LogIn("SCORE")).ErrorCode);

        // A feature whose only product is disabled is not even asked for.
        var disabled = Configure("Disabled", "<LicenceMode>Standalone</LicenceMode>" + string.Format(ProductFeatures, "true"));
        // SCORE_FLS belongs only to the disabled Core product, so the result carries the
        // configuration message and no source code.
        var (result, info) = disabled.CheckForLicenseAvailability("SCORE_FLS");
        Assert.Equal(LicenseCheckResult.NotAvailable, result);
        Assert.Equal("FeatureName has been disabled by configuration", info.ErrorStatusMessage);
        Assert.Throws<LicenseFeatureNotAvailableException>(() => disabled.LogIn("SCORE_FLS", "2026-01-01"));
    }

    [Fact]
    public void NetworkServerIsProbedAndThenRefusesTheFeature()
    {
        TranslationService.TranslationProvider = null; // 041 on its own, without the licence manager's translations
        // Port 0 lets the system choose a free port, which is read back from LocalEndpoint and
        // written into the file. The desktop tool's port test then finds a listener during the
        // first part.
        var server = new TcpListener(IPAddress.Loopback, 0);
        server.Start();
        var port = ((IPEndPoint)server.LocalEndpoint).Port;
        try
        {
            // DisablePingCheck set to true leaves only the port test for reaching localhost.
            var network = $"<LicenceMode>Network</LicenceMode><LicenseNetworkServer>localhost</LicenseNetworkServer><LicenseNetworkServerPort>{port}</LicenseNetworkServerPort><DisablePingCheck>true</DisablePingCheck>";
            environment.WriteProductConfiguration("Network", network);
            // IsDesktopTool is set before configuring, because the unreachable case at the end
            // shows that configuring with this flag tests the port.
            var service = new LicenseService { IsDesktopTool = true };
            service.ConfigureLicenseModeFromConfigurationFile("Network");

            var (result, info) = service.CheckForLicenseAvailabilityForNetworkMode("SCORE");
            Assert.Equal(LicenseCheckResult.NotAvailable, result);
            Assert.Equal(210018, info.ThalesErrorCode);
            // The network-mode check and the login both report the source's code 210018.
            Assert.Equal(210018, Assert.Throws<LoginFailedException>(() => service.LogIn("SCORE")).ThalesErrorCode);
        }
        finally
        {
            // Stopping the listener frees the port, and the last part depends on that to get the
            // unreachable error.
            server.Stop();
        }

        // Nothing listens on the port any more: the desktop tool's port test refuses the server.
        var unreachable = Assert.Throws<LicensingException>(() => new LicenseService { IsDesktopTool = true }.ConfigureLicenseModeFromConfigurationFile("Network"));
        Assert.Equal(LicensingErrorCode.NetworkServerUnreachable, unreachable.ErrorCode);
        // The message names the host and port that were taken from the file.
        Assert.Equal($"Network server 'localhost' is not reachable on port {port}", unreachable.Message);
    }

    [Fact]
    public void NetworkLicenceInstallIsRefused()
    {
        // A Network file with no server element still configures here, because IsDesktopTool is
        // left unset.
        var service = Configure("Install", "<LicenceMode>Network</LicenceMode>");

        // The licence text is cut short, and installing it is refused as an invalid locking code.
        // Uninstalling a feature that this source does not hold reports FeatureNotAvailable.
        Assert.Throws<LicenseInstallFailureInvalidLockingCodeException>(() => service.InstallNetworkLicense("FEATURE SCORE 1.0 ..."));
        Assert.Equal(LicensingErrorCode.FeatureNotAvailable, Assert.Throws<LicensingException>(() => service.UninstallNetworkLicense("SCORE")).ErrorCode);
    }

    [Fact]
    public void ComponentLogIsWrittenToTheConfiguredFolder()
    {
        // The log folder sits under the environment's temporary folder, so Dispose removes it
        // along with everything else.
        var logFolder = Directory.CreateDirectory(Path.Combine(environment.Folder, "logs")).FullName;
        var service = Configure("Logged", $"<LicenceMode>Standalone</LicenceMode><LoggingEnabled>true</LoggingEnabled><LicenseLogPath>{logFolder}/licence.log</LicenseLogPath><LicenseLogLevel>Information</LicenseLogLevel>");

        // The refused login is what writes the log lines; the failure itself is expected.
        Assert.Throws<LoginFailedException>(() => service.LogIn("SCORE"));

        var log = service.GetComponentLogFilePath();
        // The file name licence.log from the configuration is not used as given. The service keeps
        // the configured folder but names the file with a fixed prefix and today's local date.
        Assert.Equal(Path.Combine(logFolder, $"LicenceComponentLogs-{DateTime.Now:yyyyMMdd}.log"), log);
        // FileShare.ReadWrite lets the test read the file while the service may still hold it open
        // for writing.
        using var reader = new StreamReader(new FileStream(log, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
        var text = reader.ReadToEnd();
        Assert.Contains("[INF] Creating login session and logging in to feature SCORE via \"Standalone\" mode", text);
        // The Information level keeps debug lines out of the file.
        Assert.DoesNotContain("[DBG]", text);
    }
}
