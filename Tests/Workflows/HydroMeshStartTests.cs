/*
 * Runs the HydroMesh app through AppRunner in a new folder, with one empty input and one missing
 * input. The test expects exit code 1 and the missing-file message both on the console and in
 * HYDROMESH.MLG, whose first line is the start line and whose last line begins with "Ended".
 */
using Tests.Host;

namespace Tests.Workflows;

public class HydroMeshStartTests
{
    [Fact]
    public void TheStartLogsTheRunAndReturnsTheMeshWorkersResult()
    {
        var folder = AnalysisProgramCommandTests.NewFolder();
        File.WriteAllText(Path.Combine(folder, "hull.gnx"), "");

        var (exitCode, output) = AppRunner.Run("HydroMesh", "HydroMesh.dll", folder, new Dictionary<string, string>(), "hull.gnx", "missing.gnx");

        Assert.Equal(1, exitCode);
        var log = File.ReadAllLines(Path.Combine(folder, "HYDROMESH.MLG"));
        Assert.StartsWith("HydroMesh started", log[0]);
        Assert.Contains("input file missing.gnx not found", output);
        Assert.Contains(log, line => line.Contains("input file missing.gnx not found"));
        Assert.StartsWith("Ended", log[^1]);
    }
}
