using Tests.Host;

namespace Tests.Verbs;

/// <summary>
/// The `uls` verb of the `score` host, run as a process: composed from the MELVENIX.Sesam.* assemblies,
/// it reads its input and ends at the licence check, which the refusing licence stand-in fails.
/// </summary>
public class UlsVerbTests
{
    [Fact]
    public void UlsChecksItsInputAndEndsWithMinus200AtTheRefusedLicenceCheck()
    {
        var folder = Directory.CreateTempSubdirectory("score-uls-").FullName;
        File.WriteAllText(Path.Combine(folder, "LicenceManagerConfigurationSesam.xml"),
            "<?xml version=\"1.0\" encoding=\"utf-8\"?><LicenceManagerConfiguration><LicenceMode>Standalone</LicenceMode></LicenceManagerConfiguration>");
        var environment = new Dictionary<string, string>
        {
            ["SCP_CONFIG_FILEPATH_DNVAS"] = Path.Combine(folder, "sntlcloudp_configuration_dnvas.xml"),
            ["AVM_XML_FILE"] = Path.Combine(folder, "ApplicationVersions.xml")
        };
        var spec = Path.Combine(folder, "spec.json");
        var sestra = Path.Combine(folder, "sestra");

        var (noInput, _) = AppRunner.Run("score", "score.dll", folder, environment, "uls", "-sp", sestra);
        Assert.Equal(-100, (sbyte)noInput);

        File.WriteAllText(spec, "{ \"ModelFile\": \"T1.FEM\", \"UlsCommandFile\": \"uls.jnl\" }");
        var (refused, _) = AppRunner.Run("score", "score.dll", folder, environment, "uls", "-i", spec, "-sp", sestra, "-pr");
        Assert.True((-200 & 0xFF) == refused); // a process exit code keeps the low byte of -200
        Assert.Contains("License check failed", File.ReadAllText(Path.Combine(folder, "SCORE.MLG")));
        // -pr: the run reports its progress from its start to its end, refused or not.
        var progress = File.ReadAllLines(Path.Combine(folder, "progress.log.jsonl"));
        Assert.Contains("Initializing", progress.First());
        Assert.Contains("Done", progress.Last());
    }
}
