using System.Globalization;
using MELVENIX.Sesam.RecTool.RecTool1;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.IO;
using Tests.Host;

namespace Tests.RecTool;

/// <summary>`score reconstruct displacement`: refused by the licence check from score's start; behind it,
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

    /// <summary>A two-node beam model (T1.SIN), six nodal unit load cases on node 2 on the same model (L1.SIN) with
    /// their metadata, and a SIMA force file on node 2's position.</summary>
    private (string Model, string Database, string Forces) WriteInput()
    {
        var model = WriteSif("T1.SIN", _ => { });
        var sin = WriteSif("L1.SIN", writer =>
        {
            writer.CreateTab("RDRESREF", [6], 6);
            writer.CreateTab("RVNODDIS", [6, 2], 12);
            writer.CreateTab("RSUMLOAD", [6], 6);
            for (int c = 1; c <= 6; c++)
            {
                writer.Write("RDRESREF", [7, c, c, c, 1, 0, 0]);
                writer.Write("RSUMLOAD", [9, c, 0, .. Enumerable.Range(0, 6).Select(d => d == c - 1 ? 1.0 : 0.0)]);
                for (int n = 1; n <= 2; n++)
                {
                    writer.Write("RVNODDIS", [11, c, n, 0, 0, .. Unit(c, n)]);
                }
            }
        });
        File.WriteAllText(Path.Combine(folder, "ResponseDatabase.json"), """{ "InternalNodeNumbers": [2], "InternalElementNumbers": [] }""");
        var lines = new List<string> { "1 1", "10 0 0", "0 0 0" };
        lines.AddRange(Enumerable.Range(0, Steps).Select(i => string.Join(" ", new[] { i * Dt }.Concat(Force(i)).Select(v => v.ToString("R", CultureInfo.InvariantCulture)))));
        var forces = Path.Combine(folder, "forces.txt");
        File.WriteAllLines(forces, lines);
        return (model, sin, forces);
    }

    private string WriteSif(string name, Action<ISifDataWriter> results)
    {
        var path = Path.Combine(folder, name);
        using var writer = SesamDataFactory.CreateWriter(path);
        writer.CreateTab("GNODE", [2], 2);
        writer.CreateTab("GCOORD", [2], 2);
        writer.CreateTab("GELMNT1", [1], 1);
        writer.Write("GNODE", [5, 1, 1, 6, 123456]);
        writer.Write("GNODE", [5, 2, 2, 6, 123456]);
        writer.Write("GCOORD", [5, 1, 0, 0, 0]);
        writer.Write("GCOORD", [5, 2, 10, 0, 0]);
        writer.Write("GELMNT1", [7, 1, 1, 15, 0, 1, 2]);
        results(writer);
        return path;
    }

    [Fact]
    public void ScoreReconstructDisplacementIsRefusedByTheLicenceCheckWithMinus200()
    {
        var (model, database, forces) = WriteInput();
        var input = Path.Combine(folder, "input.json");
        File.WriteAllText(input, $$"""{ "ModelFile": "{{model}}", "NodalUnitResponsesPath": "{{database}}", "SimaForcePath": "{{forces}}", "ReconstructionInput": {} }""");

        var (exitCode, _) = AppRunner.Run("score", "score.dll", folder, new Dictionary<string, string>(), "reconstruct", "displacement", "-i", input);

        Assert.Equal(-200 & 0xFF, exitCode); // the process exit status keeps the code's low byte
        var log = File.ReadAllText(Path.Combine(folder, "SCORE.MLG"));
        Assert.Contains("Licence check failed for feature 'SCORE_RECONSTRUCT'", log);
    }

    [Fact]
    public void NodeDisplacementIsTheUnitResponsesTimesTheNodalForcesAndGoesToItsCsvFile()
    {
        var (model, database, forces) = WriteInput();
        var input = new RecToolInput
        {
            RestrictNodalForcesToNodesOnBeams = false,
            PrintCsvFileForTimeSeries = true,
            CsvFilePrefix = folder + Path.DirectorySeparatorChar,
            CreateSesamResultsInterfaceFile = true,
            SesamResultsInterfaceFileName = Path.Combine(folder, "R1.SIN"),
        };
        var files = new RecToolInputFiles { NodalUnitResponsesPath = database, SimaForcePath = forces };
        using var recTool = new RecTool1(input, new RecToolWorkflowInput { ModelFileName = model, MultithreadedLoading = false });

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
        recTool.Complete();
        using var results = new MELVENIX.Sesam.RecTool.UnitResponseDatabase.DataSourceSIN(Path.Combine(folder, "R1.SIN"));
        var written = new double[6];
        Assert.True(results.TryGetNodalDisplacement(Steps, 1, written)); // the last step's result case
        Assert.Equal(series[Steps - 1], written, (a, b) => Math.Abs(a - b) < 1e-5);
        Assert.Throws<Exception>(() => recTool.InitializeFromInputFiles(files));
    }

    [Fact]
    public void AMissingUnitResponseDatabaseAndAStaticCorrectionBesideTheMeanForceCorrectionAreRefused()
    {
        var (model, database, forces) = WriteInput();
        var workflow = new RecToolWorkflowInput { ModelFileName = model, MultithreadedLoading = false };

        using (var recTool = new RecTool1(new RecToolInput(), workflow))
        {
            var missing = new RecToolInputFiles { NodalUnitResponsesPath = database + ".gone", SimaForcePath = forces };
            Assert.Contains(database + ".gone", Assert.Throws<Exception>(() => recTool.InitializeFromInputFiles(missing)).Message);
        }
        using (var recTool = new RecTool1(new RecToolInput { ApplyMeanNodalForcesStaticCorrection = true }, workflow))
        {
            var withStaticForces = new RecToolInputFiles { NodalUnitResponsesPath = database, SimaForcePath = forces, SimaStaticForcePath = forces };
            Assert.Throws<ArgumentException>(() => recTool.InitializeFromInputFiles(withStaticForces));
        }
    }
}
