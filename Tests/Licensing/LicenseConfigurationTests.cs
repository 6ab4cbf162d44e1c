/*
 * Round-trips a product's licence configuration file: the shared environment writes the XML,
 * LicenseConfiguration loads it, the Store and Disable calls change it, SaveConfiguration writes
 * it back, and a second instance reads the result. A second test checks the start information
 * built for the licence manager executable, down to the exact argument string. The Licensing
 * collection gives these tests the same environment as the other licensing tests, and xUnit runs
 * tests of one collection one after another, so they never share its folder and environment
 * variable at the same time.
 */
using System.Xml;
using MELVENIX.One.Licensing.Thales;
using MELVENIX.One.Licensing.Thales.Enums;

namespace Tests.Licensing;

[Collection("Licensing")]
public class LicenseConfigurationTests(LicensingEnvironment environment)
{
    [Fact]
    public void SettingsStoredInTheConfigurationFileAreReadBack()
    {
        // The products are written with index 1 before index 0, and the mode list holds an unknown
        // "Bogus" entry. The read-back therefore tests ordering and filtering rather than just
        // reflecting the file order.
        environment.WriteProductConfiguration("RoundTrip",
            "<Version>1.0.0.0</Version><LicenceMode>Standalone</LicenceMode><LicenceModes>Standalone;Bogus;Cloud</LicenceModes>" +
            "<HideAdvancedView>true</HideAdvancedView><CustomSetting>kept</CustomSetting>" +
            "<Product index=\"1\" CanDisable=\"true\"><Name>Extra</Name><FeatureNames>EXTRA</FeatureNames></Product>" +
            "<Product index=\"0\" CanDisable=\"true\"><Name>Core</Name><FeatureNames>SCORE;SCORE_FLS</FeatureNames></Product>");

        var configuration = new LicenseConfiguration("RoundTrip");
        // Unknown modes are dropped; products come in index order.
        Assert.Equal([LicenseMode.Standalone, LicenseMode.Cloud], configuration.LicenceModes);
        Assert.Equal(["Core", "Extra"], configuration.Products.Select(p => p.Name));
        // The FeatureNames text is split on semicolons into one entry per feature.
        Assert.Equal(["SCORE", "SCORE_FLS"], configuration.Products[0].FeatureNames);

        configuration.StoreNetworkServer("licence-server");
        configuration.StoreNetworkServerPort(6000);
        configuration.StoreLogFilePath("~/logs/licence.log");
        configuration.StoreLogLevel("warning");
        configuration.StoreEntitlementId("3f2504e0-4f89-11d3-9a0c-0305e82c3301");
        // The same entitlement is stored twice in different letter case, and the reload expects
        // one lower-case entry. Repeated IDs therefore collapse without regard to case.
        configuration.StoreEntitlementId("3F2504E0-4F89-11D3-9A0C-0305E82C3301");
        configuration.DisableProduct("Extra");
        // LastLicenceSynch is a plain settable property that SaveConfiguration persists with the
        // rest.
        configuration.LastLicenceSynch = new DateTime(2026, 3, 4);
        configuration.SaveConfiguration();

        var reloaded = new LicenseConfiguration("RoundTrip");
        // A configured server brings Network in, ahead of the other modes.
        Assert.Equal([LicenseMode.Network, LicenseMode.Cloud, LicenseMode.Standalone], reloaded.LicenceModes);
        Assert.Equal(["licence-server"], reloaded.NetworkServers);
        Assert.Equal(6000, reloaded.NetworkServerPort);
        // The level is read only along with a log path.
        Assert.Equal("~/logs/licence.log", reloaded.LogFilePath);
        Assert.Equal(LogLevel.Warning, reloaded.LogLevel);
        Assert.Equal(["3f2504e0-4f89-11d3-9a0c-0305e82c3301"], reloaded.Entitlements);
        Assert.True(reloaded.Products.Single(p => p.Name == "Extra").Disabled);
        Assert.False(reloaded.Products.Single(p => p.Name == "Core").Disabled);
        Assert.Equal(new DateTime(2026, 3, 4), reloaded.LastLicenceSynch);
        Assert.True(reloaded.HideAdvancedView);

        // Elements the class does not know survive a save.
        var file = new XmlDocument();
        // The file name joins the fixed prefix with the product name that was given to the
        // constructor.
        file.Load(Path.Combine(environment.Folder, "LicenceManagerConfigurationRoundTrip.xml"));
        Assert.Equal("kept", file.SelectSingleNode("LicenceManagerConfiguration/CustomSetting")?.InnerText);
    }

    [Fact]
    public void LicenceManagerIsStartedWithTheProductAndItsOptions()
    {
        // The static generator reads no file. Admin mode, the error message, the SLA and the key
        // each add a flag, and showLanguageBar false adds --skiplangbar.
        var start = LicenseConfiguration.GenerateProcessStartInfoForLicenseManagerCore("Sesam", "/opt/sesam/score.exe", "/opt/sesam",
            adminMode: true, language: "es", errorMessage: "No licence", versionSLA: "SLA=2026-01-01", showLanguageBar: false, addKey: "KEY");

        Assert.Equal(Path.Combine("/opt/sesam", "LicenseManager", "MELVENIX.One.Licensing.Thales.LicenceManager.Desktop.exe"), start.FileName);
        // The flags come in a fixed order. The application path and the error message are quoted;
        // the language, SLA and key values are not.
        Assert.Equal("--product Sesam --applicationPath \"/opt/sesam/score.exe\" --language es --adminMode --errorMessage \"No licence\" --versionSLA SLA=2026-01-01 --skiplangbar --addKey KEY", start.Arguments);
    }
}
