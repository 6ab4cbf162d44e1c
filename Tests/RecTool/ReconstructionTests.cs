using System.Globalization;
using MELVENIX.Sesam.RecTool.RecTool1;
using MELVENIX.Sesam.SifApi.IO;
using Tests.Host;

namespace Tests.RecTool;

/// <summary>`score reconstruct displacement` (issue 8, job 3): refused by the licence check from score's start; behind it,
/// a node's displacements superposed from the nodal unit responses and a SIMA force file.</summary>
public sealed class ReconstructionTests : IDisposable
{
    private readonly string folder = Directory.CreateTempSubdirectory("rectool-rec").FullName;

    public void Dispose() => Directory.Delete(folder, true);

    private const int Steps = 16;
    private const double Dt = 0.5;

    // Displacement of node n (1, 2) under a unit load in case c (1..6: the six load components on node 2).
    private static double[] Unit(int c, int n) => Enumerable.Range(1, 6).Select(d => c * 0.1 + n * 0.01 + d * 0.001).ToArray();

    // The forces on node 2 at step i: six components.
    private static double[] Force(int i) => [10 + 2 * Math.Sin(i), 3, -1, 0.5 * i, 0, 4 * Math.Cos(i)];

    /// <summary>A two-node beam model with six nodal unit load cases on node 2 (also the model file), its metadata,
    /// and a SIMA force file on node 2's position.</summary>
    private (string Database, string Forces) WriteInput()
    {
        var sin = Path.Combine(folder, "L1.SIN");
        using (var writer = SesamDataFactory.CreateWriter(sin))
        {
            writer.CreateTab("GNODE", [2], 2);
            writer.CreateTab("GCOORD", [2], 2);
            writer.CreateTab("GELMNT1", [1], 1);
            writer.CreateTab("RDRESREF", [6], 6);
            writer.CreateTab("RVNODDIS", [6, 2], 12);
            writer.CreateTab("RSUMLOAD", [6], 6);
            writer.Write("GNODE", [5, 1, 1, 6, 123456]);
            writer.Write("GNODE", [5, 2, 2, 6, 123456]);
            writer.Write("GCOORD", [5, 1, 0, 0, 0]);
            writer.Write("GCOORD", [5, 2, 10, 0, 0]);
            writer.Write("GELMNT1", [7, 1, 1, 15, 0, 1, 2]);
            for (int c = 1; c <= 6; c++)
            {
                writer.Write("RDRESREF", [7, c, c, c, 1, 0, 0]);
                writer.Write("RSUMLOAD", [9, c, 0, .. Enumerable.Range(0, 6).Select(d => d == c - 1 ? 1.0 : 0.0)]);
                for (int n = 1; n <= 2; n++)
                {
                    writer.Write("RVNODDIS", [11, c, n, 0, 0, .. Unit(c, n)]);
                }
            }
        }
        File.WriteAllText(Path.Combine(folder, "ResponseDatabase.json"), """{ "InternalNodeNumbers": [2], "InternalElementNumbers": [] }""");
        var lines = new List<string> { "1 1", "10 0 0", "0 0 0" };
        lines.AddRange(Enumerable.Range(0, Steps).Select(i => string.Join(" ", new[] { i * Dt }.Concat(Force(i)).Select(v => v.ToString("R", CultureInfo.InvariantCulture)))));
        var forces = Path.Combine(folder, "forces.txt");
        File.WriteAllLines(forces, lines);
        return (sin, forces);
    }

    [Fact]
    public void ScoreReconstructDisplacementIsRefusedByTheLicenceCheckWithMinus200()
    {
        var (database, forces) = WriteInput();
        var input = Path.Combine(folder, "input.json");
        File.WriteAllText(input, $$"""{ "ModelFile": "{{database}}", "NodalUnitResponsesPath": "{{database}}", "SimaForcePath": "{{forces}}", "ReconstructionInput": {} }""");

        var (exitCode, _) = AppRunner.Run("score", "score.dll", folder, new Dictionary<string, string>(), "reconstruct", "displacement", "-i", input);

        Assert.Equal(-200 & 0xFF, exitCode); // the process exit status keeps the code's low byte
        var log = File.ReadAllText(Path.Combine(folder, "SCORE.MLG"));
        Assert.Contains("Licence check failed for feature 'SCORE_RECONSTRUCT'", log);
    }

    [Fact]
    public void NodeDisplacementIsTheUnitResponsesTimesTheNodalForcesAndGoesToItsCsvFile()
    {
        var (database, forces) = WriteInput();
        var input = new RecToolInput
        {
            RestrictNodalForcesToNodesOnBeams = false,
            PrintCsvFileForTimeSeries = true,
            CsvFilePrefix = folder + Path.DirectorySeparatorChar,
        };
        var files = new RecToolInputFiles { NodalUnitResponsesPath = database, SimaForcePath = forces };
        using var recTool = new RecTool1(input, new RecToolWorkflowInput { ModelFileName = database, MultithreadedLoading = false });

        recTool.InitializeFromInputFiles(files);
        var series = RecToolUtilities.GetNodalDisplacementList(recTool.GetOutputTimes().Count());
        Assert.True(recTool.TryGetTimeSeries(1, series));

        Assert.Equal(Enumerable.Range(0, Steps).Select(i => i * Dt), recTool.GetOutputTimes(), (a, b) => Math.Abs(a - b) < 1e-9);
        for (int i = 0; i < Steps; i++)
        {
            for (int j = 0; j < 6; j++)
            {
                double expected = Enumerable.Range(1, 6).Sum(c => Force(i)[c - 1] * Unit(c, 1)[j]);
                Assert.Equal(expected, series[i][j], 1e-6); // the database holds single precision
            }
        }
        var csv = File.ReadAllLines(Path.Combine(folder, "Displacement_Node1.csv"));
        Assert.Equal(Steps + 1, csv.Length);
        Assert.Throws<Exception>(() => recTool.InitializeFromInputFiles(files));
    }
}
