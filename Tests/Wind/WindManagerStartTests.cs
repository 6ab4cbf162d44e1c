using Tests.Host;

namespace Tests.Wind;

/// <summary>
/// The wind back end: the start takes the switches of Args and a workspace, and runs nothing
/// before the wind licence check passes.
/// </summary>
public class WindManagerStartTests : IDisposable
{
    private readonly string folder = Directory.CreateTempSubdirectory("wind-start").FullName;

    public void Dispose() => Directory.Delete(folder, true);

    private (int ExitCode, string Output) Run(params string[] args)
        => AppRunner.Run("WindManager", "SesamWindManager.dll", folder, new Dictionary<string, string> { ["TMPDIR"] = folder }, args);

    [Fact]
    public void HelpListsTheSwitchesAndAnUnknownSwitchIsRefused()
    {
        var (helpCode, help) = Run("/HELP");
        Assert.Equal(0, helpCode);
        Assert.Contains("/WaveLoads", help);
        Assert.Contains("/StructuralAnalysis", help);

        var (unknownCode, unknown) = Run("/W", "/Turbo");
        Assert.Equal(1, unknownCode);
        Assert.Contains("/Turbo", unknown);
    }

    [Fact]
    public void AWorkspaceRunStopsAtTheRefusedWindLicence()
    {
        var workspace = Path.Combine(folder, "ws.xml");
        File.WriteAllText(workspace, "<SesamWindExtensionSetUp><ProjectSettings><StructureFile>Jacket_T1.FEM</StructureFile></ProjectSettings>"
            + "<WaveWindCombination><Name>DLC1</Name><UniqueId>u1</UniqueId><Selected>true</Selected></WaveWindCombination></SesamWindExtensionSetUp>");

        var (code, output) = Run("/W", "/S", "/P", workspace);

        Assert.Equal(3, code);
        Assert.Contains("licence", output, StringComparison.OrdinalIgnoreCase);
        Assert.Contains("Read model from", File.ReadAllText(Path.Combine(folder, "SesamWindManager.log")));
    }

    [Fact]
    public void AFileThatIsNoWorkspaceIsRefusedBeforeTheLicenceCheck()
    {
        var notAWorkspace = Path.Combine(folder, "other.xml");
        File.WriteAllText(notAWorkspace, "<Other/>");

        Assert.Equal(2, Run("/W", notAWorkspace).ExitCode);
        // A workspace that is missing, given by its absolute path (which starts with '/' here), is no switch either.
        Assert.Equal(2, Run("/W", Path.Combine(folder, "missing.xml")).ExitCode);
    }
}
