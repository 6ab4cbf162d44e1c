using Tests.Host;

namespace Tests.Verbs;

/// <summary>
/// The `fatigue` verb of the `score` host, run as a process: composed from the MELVENIX.Sesam.* assemblies,
/// it checks its options and input, and ends at the licence check, which the refusing licence stand-in fails.
/// </summary>
public class FatigueVerbTests
{
    [Fact]
    public void FatigueChecksItsOptionsAndEndsWithMinus200AtTheRefusedLicenceCheck()
    {
        var folder = Directory.CreateTempSubdirectory("score-fatigue-").FullName;
        File.WriteAllText(Path.Combine(folder, "LicenceManagerConfigurationSesam.xml"),
            "<?xml version=\"1.0\" encoding=\"utf-8\"?><LicenceManagerConfiguration><LicenceMode>Standalone</LicenceMode></LicenceManagerConfiguration>");
        var environment = new Dictionary<string, string>
        {
            ["SCP_CONFIG_FILEPATH_DNVAS"] = Path.Combine(folder, "sntlcloudp_configuration_dnvas.xml"),
            ["AVM_XML_FILE"] = Path.Combine(folder, "ApplicationVersions.xml")
        };
        var spec = Path.Combine(folder, "spec.json");
        var sestra = Path.Combine(folder, "sestra");

        var (missingInput, message) = AppRunner.Run("score", "score.dll", folder, environment, "fatigue", "-i", spec, "-s", "-sp", sestra);
        Assert.Equal(1, missingInput);
        Assert.Contains("does not exist", message);

        File.WriteAllText(spec, "{ \"ModelFile\": [ }");
        var (badInput, _) = AppRunner.Run("score", "score.dll", folder, environment, "fatigue", "-i", spec, "-s", "-sp", sestra);
        Assert.Equal(-100, (sbyte)badInput); // an input file that is no specification stops before the licence check

        File.WriteAllText(spec, "{ \"ModelFile\": \"T1.FEM\", \"ScreeningCommandFile\": \"screen.jnl\", \"HotSpotCommandFile\": \"hotspot.jnl\" }");
        var (noCheck, _) = AppRunner.Run("score", "score.dll", folder, environment, "fatigue", "-i", spec, "-sp", sestra);
        Assert.Equal(-100, (sbyte)noCheck);

        foreach (var check in new[] { "-s", "-hs" })
        {
            File.Delete(Path.Combine(folder, "SCORE.MLG"));
            var (refused, output) = AppRunner.Run("score", "score.dll", folder, environment, "fatigue", "-i", spec, check, "-sp", sestra);
            Assert.True((-200 & 0xFF) == refused, output); // a process exit code keeps the low byte of -200
            Assert.Contains("License check failed", File.ReadAllText(Path.Combine(folder, "SCORE.MLG")));
        }
    }

    [Fact]
    public void TheScreeningModelSchemaBesideScoreTakesAModelAndRejectsOneWithoutElements()
    {
        var schema = NJsonSchema.JsonSchema.FromFileAsync(Path.Combine(Path.GetDirectoryName(AppRunner.AppPath("score", "score.dll"))!, "SifScreeningModelJsonSchema.json")).Result;
        const string header = "\"Header\": { \"TimeStamp\": \"2026-12-13\", \"Program\": \"test\", \"Workspace\": \"w\" }";

        Assert.Empty(schema.Validate("{ " + header + ", \"ScreeningElements\": [ { \"CheckPointId\": 1, \"Element\": 7, \"Nodes\": [1, 2], \"WeldNormalLine\": { \"Vector\": { \"X\": 1, \"Y\": 0, \"Z\": 0 } } } ] }"));
        Assert.Contains(schema.Validate("{ " + header + " }"), error => error.Property == "ScreeningElements");
    }
}
