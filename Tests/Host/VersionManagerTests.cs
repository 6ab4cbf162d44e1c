/*
 * Tests the application version store. Registered versions are saved to an XML file and read back
 * by a new service. A save must leave a file it could not read untouched. Two built apps run with
 * package environment variables: one registers the packages into the store, and the other launches
 * the engine it finds there. Each test works in its own fresh temp folder from NewFolder.
 */
using MELVENIX.ApplicationVersionManager.Core;

namespace Tests.Host;

public class VersionManagerTests
{
    private static string NewFolder()
    {
        // A GUID in the name keeps the folders of parallel or repeated runs apart.
        var folder = Path.Combine(Path.GetTempPath(), "avm-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        return folder;
    }

    [Fact]
    public void RegisteredApplicationsSaveReloadAndFindDefaultAndNewest()
    {
        var file = Path.Combine(NewFolder(), "ApplicationVersions.xml");
        var service = new AppVersionService(new XmlDataContext(file));
        // Versions are registered out of order, and the newest expected is "11.10-00". That holds
        // only if versions compare part by part as numbers; as text, "9.5-01" would sort last and
        // "11.2" after "11.10".
        foreach (var version in new[] { "11.2-00", "9.5-01", "11.10-00" })
        {
            service.AppVersionWriter.RegisterApplication(new Application
            {
                Name = "Sestra", VersionNumber = version, InstallDir = "/opt/sestra/" + version,
                ExeFilePath = "/opt/sestra/" + version + "/sestra.exe", Platform = "64", ProductType = "V",
                IsDefault = version == "9.5-01", UserSpecifiedDefault = version == "9.5-01",
            });
        }
        service.Save();

        // A new service over the same file, so the assertions see only what Save wrote to disk.
        var reloaded = new AppVersionService(new XmlDataContext(file)).AppVersionSearcher;
        Assert.Equal(3, reloaded.GetApplicationVersions("Sestra").Count);
        Assert.Equal("9.5-01", reloaded.GetDefaultApplication("Sestra").VersionNumber);
        Assert.Equal("11.10-00", reloaded.GetLatestApplication("Sestra", "V").VersionNumber);
    }

    [Fact]
    public void SaveLeavesASettingsFileThatCouldNotBeReadAsItWas()
    {
        var file = Path.Combine(NewFolder(), "ApplicationVersions.xml");
        // Cut off inside an element, so the content cannot be parsed as XML.
        const string halfWritten = "<GALDALOR><Global><Version>3.0</Version></Global><Applications><Application Name=\"Sestra\"><Version VersionNumber=\"11.2-00\"";
        File.WriteAllText(file, halfWritten);
        var service = new AppVersionService(new XmlDataContext(file));
        service.AppVersionWriter.RegisterApplication(new Application { Name = "Wadam", VersionNumber = "9.4-00" });

        // Save is expected to throw rather than replace the unreadable file with only the newly
        // registered application, and the text on disk must stay exactly as written.
        Assert.Throws<InvalidOperationException>(service.Save);
        Assert.Equal(halfWritten, File.ReadAllText(file));
    }

    [Fact]
    public void AzureBatchStartRegistersPackagesAndSestraStartCallsTheEngineWithPrepost()
    {
        var folder = NewFolder();
        var prepost = Directory.CreateDirectory(Path.Combine(folder, "prepost")).FullName;
        // AVM_XML_FILE points both apps at one store file; the package variables carry a name,
        // optionally a #version, and a folder as their value.
        var environment = new Dictionary<string, string>
        {
            ["AVM_XML_FILE"] = Path.Combine(folder, "avm.xml"),
            ["AZ_BATCH_APP_PACKAGE_PREPOST#8.1-01"] = prepost,
            ["AZ_BATCH_APP_PACKAGE_PREPOST"] = prepost,
            ["AZ_BATCH_APP_PACKAGE_SPLICE#5.0"] = Path.Combine(folder, "splice"),
        };

        Assert.Equal(0, AppRunner.Run("AvmAzureBatch", "AvmAzureBatch.dll", folder, environment).ExitCode);
        var searcher = new AppVersionService(new XmlDataContext(environment["AVM_XML_FILE"])).AppVersionSearcher;
        Assert.True(searcher.GetDefaultApplication("PREPOST").IsDefault);
        Assert.Equal("5.0", searcher.GetApplication("Pilgen", "5.0").VersionNumber); // a suite's component

        // The second app must find the registered package and print the path of its executable
        // inside that folder.
        var (exitCode, output) = AppRunner.Run("Sestra", "sestra.dll", folder, environment);
        Assert.Equal(0, exitCode);
        Assert.Contains(Path.Combine(prepost, "PREPOST.exe"), output);
    }
}
