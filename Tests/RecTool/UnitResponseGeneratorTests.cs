using System.ComponentModel.DataAnnotations;
using System.Text.Json;
using MELVENIX.One.Workflow.CommandExecution;
using MELVENIX.Sesam.RecTool.Sif;
using MELVENIX.Sesam.RecTool.UnitResponseDatabase;
using MELVENIX.Sesam.RecTool.UnitResponseGenerator;
using MELVENIX.Sesam.RecTool.UnitResponseGenerator.Execution;
using MELVENIX.Sesam.RecTool.UnitResponseGenerator.Logging;
using MELVENIX.Sesam.RecTool.UnitResponseGenerator.Options;
using MELVENIX.Sesam.Sif.Decoder;
using Microsoft.Extensions.Logging.Abstractions;
using OBBEBEX.One.TaskExecution;
using Tests.Host;
using Tests.Workflows;

namespace Tests.RecTool;

/// <summary>`score precompute unit-response`: refused by the licence check from score's start; behind
/// it, the generator's command chains run through the stand-in analysis programs.</summary>
[Collection("TaskProcessor")]
public sealed class UnitResponseGeneratorTests : IDisposable
{
    private readonly string folder = Directory.CreateTempSubdirectory("rectool-urg").FullName;

    public void Dispose() => Directory.Delete(folder, true);

    private string Folder(string name) => Directory.CreateDirectory(Path.Combine(folder, name)).FullName;

    private static void WriteCards(string path, params (string Name, double[] Values)[] cards)
    {
        using var writer = new SifWriter(File.Create(path));
        foreach (var (name, values) in cards) writer.WriteCard(name, values);
    }

    /// <summary>A two-node beam (T1.FEM, external node numbers 11 and 12), its Wadam input and the solver's input template.</summary>
    private string WriteInput()
    {
        var input = Folder("in");
        WriteCards(Path.Combine(input, "T1.FEM"), ("IDENT", [1, 1, 1]), ("GNODE", [11, 1, 6, 123456]), ("GNODE", [12, 2, 6, 123456]),
            ("GCOORD", [1, 0, 0, 0]), ("GCOORD", [2, 10, 0, 0]), ("GELMNT1", [1, 1, 15, 0, 1, 2]));
        WriteCards(Path.Combine(input, "WADAM1.FEM"), ("IDENT", [1, 1, 1]), ("BODY", [0, 0, 0, 0, 0, 0]), ("ENVIRON", [150, 9.81]), ("PRESSCOE", [2]));
        File.WriteAllText(Path.Combine(input, "sestra_template.inp"), "model #PREFIX#T#SUPERELEMENT#.FEM formatted #FORMATTED#");
        return input;
    }

    [Fact]
    public void ScoreUnitResponseIsRefusedByTheLicenceCheckWithMinus200()
    {
        var input = WriteInput();

        var output = Folder("out");

        var (exitCode, _) = AppRunner.Run("score", "score.dll", folder, new Dictionary<string, string>(), "precompute", "unit-response",
            "-i", input, "-m", Path.Combine(input, "T1.FEM"), "-e", Folder("exe"), "-o", output, "-n", "12", "-r", "UnitNodalResponse");

        Assert.Equal(-200 & 0xFF, exitCode);
        Assert.Contains("Licence check failed for feature 'SCORE_PRECOMPUTE'", File.ReadAllText(Path.Combine(output, "SCORE.MLG"))); // the log goes to the output folder
    }

    [Fact]
    public void ABladedPositionFileAloneNamesTheNodesOfUnitNodalResponses()
    {
        var input = WriteInput();
        var options = new UnitResponseGeneratorOptions { FemPath = Path.Combine(input, "T1.FEM"), InputPath = input, OutputPath = Folder("out"), ExecutePath = Folder("exe"),
            BladedPosPath = Path.Combine(input, "tower.pos"), RunOptions = [RunOptions.UnitNodalResponse] };

        var failures = new List<ValidationResult>(); // validated as unit-response-json validates its input
        Assert.True(Validator.TryValidateObject(options, new ValidationContext(options), failures, true), failures.FirstOrDefault()?.ErrorMessage);
    }

    [Fact]
    public async Task BehindTheLicenceCheckTheUnitLoadsAndWadamInputAreWrittenAndTheProgramsRun()
    {
        var input = WriteInput();
        var (execution, output) = (Folder("exe"), Folder("out"));
        AnalysisProgramCommandTests.Register(AnalysisProgramCommandTests.StandIns, "Wadam", "Sestra");
        var analysis = new AnalysisWorkspace(NullLogger.Instance, Path.Combine(input, "T1.FEM"), input, execution, output, new MELVENIX.Sesam.RecTool.UnitResponseGenerator.Host("score", "1.0", new DateTime(2026, 1, 2)));
        Assert.Equal((150, 9.81), analysis.ReadWaterDepthAndGravity());
        var shared = new SharedContext(new ResponseDatabase());
        var builder = new CommandBuilder();
        var diffraction = new PressureLoadsCommandBuilder(builder).GetPressureLoadExecutableCommands(analysis, shared, RunOptions.StaticAndUnitWaveResponse).Single();
        var nodal = new NodalLoadsCommandBuilder(builder).GetNodalLoadsExecutableCommand(analysis, [12], null!, null!, [], shared);

        var failures = new List<string>();
        using (var runner = new CommandRunner(1, new UnitResponseGeneratorLogger(NullLogger.Instance)))
        {
            runner.ExecutionEvent += e => { if (e.EventType == TaskExecutionEventType.TaskFaulted && e.JobHasFailed) failures.Add(e.ErrorInfo.Exception.Message); }; // as the generator watches it
            await runner.ExecuteAsync("diffraction", diffraction, null, CancellationToken.None);
            var wadamInput = WadamInputFileWriter.ReadCards(Path.Combine(execution, "WADAM1.FEM"));
            Assert.Equal("DATE", wadamInput[0].Ident.Trim());
            Assert.Equal([0, 0], WadamInputFileWriter.Values(wadamInput, "DIFFLOAD")![..2]);
            Assert.Equal(2, WadamInputFileWriter.Values(wadamInput, "PRESSCOE")![0]);
            Assert.True(File.Exists(Path.Combine(execution, "WADAM1.lis"))); // the stand-in's listing beside its input

            await runner.ExecuteAsync("nodal", nodal, null, CancellationToken.None);
        }

        // The unit loads: six load cases on node 12 (internal 2), one unit component each.
        using (var loads = new SifReader(File.OpenRead(Path.Combine(execution, "L1.FEM"))))
        {
            var bnload = loads.ReadAllCards().Where(c => c.Ident.Trim() == "BNLOAD").ToArray();
            Assert.Equal(6, bnload.Length);
            Assert.All(bnload, c => Assert.Equal(2, c.Data[4]));
            Assert.Equal(Enumerable.Range(0, 6), bnload.Select(c => Array.IndexOf(c.Data[6..12], 1.0)));
        }
        Assert.Equal([2], shared.ResponseDatabase.InternalNodeNumbers);
        // Filled as 045 fills templates: a value keeps its placeholder's width.
        Assert.Equal(["model", "T", "1.FEM", "formatted", "0"], File.ReadAllText(Path.Combine(execution, "sestra.inp")).Split(' ', StringSplitOptions.RemoveEmptyEntries));
        Assert.True(File.Exists(Path.Combine(execution, "sestra_output", "sestra.lis")));
        Assert.Empty(failures); // the solver stand-in leaves its results, moved to the output folder as UnitNodalR1.SIN

        // As the generator ends its run: ResponseDatabase.json, and the .bin databases converted from the results.
        await File.WriteAllTextAsync(Path.Combine(output, UnitResponseGenerator.ResponseDatabaseFileName), JsonSerializer.Serialize(shared.ResponseDatabase));
        await new PrecomputeDatabaseConverter(builder).Convert(Path.Combine(output, "*.SIN"), output, "MMF");
        using var databases = new UnitResponseDatabases(false);
        databases.SetUnitNodalResponse(Path.Combine(output, "UnitNodalR1.bin"));
        Assert.Equal([2], databases.GetMetadata().InternalNodeNumbers);
        var unitResponses = databases.GetUnitNodalResponse();
        Assert.Equal((2, 6), (databases.NumberOfNodes, unitResponses.GetNumberOfResultCases()));
        var block = new double[unitResponses.NodalDataBlockSize]; // node 12: six cases of six displacements, none prescribed
        unitResponses.FillUnitDisplacementsForNodeIndex(1, block);
        Assert.Equal(new double[36], block);
    }

    [Fact]
    public async Task TheLineLoadStepWritesSixUnitLineLoadsForEachBeamOfTheCrossSection()
    {
        var input = WriteInput();
        WriteCards(Path.Combine(input, "T1.FEM"), ("IDENT", [1, 1, 1]), ("GNODE", [11, 1, 6, 123456]), ("GNODE", [12, 2, 6, 123456]),
            ("GCOORD", [1, 0, 0, 0]), ("GCOORD", [2, 10, 0, 0]), ("GELMNT1", [1, 1, 15, 0, 1, 2]), ("GELREF1", [1, 1, 0, 0, 0, 0, 0, 0, 7, 0, 0, 0]));
        var execution = Folder("exe");
        AnalysisProgramCommandTests.Register(AnalysisProgramCommandTests.StandIns, "Sestra");
        var analysis = new AnalysisWorkspace(NullLogger.Instance, Path.Combine(input, "T1.FEM"), input, execution, Folder("out"), new MELVENIX.Sesam.RecTool.UnitResponseGenerator.Host("score", "1.0", new DateTime(2026, 1, 2)));
        var shared = new SharedContext(new ResponseDatabase());
        var line = new LineLoadsCommandBuilder(new CommandBuilder()).GetLineLoadsExecutableCommand(analysis, [7], shared);

        using (var runner = new CommandRunner(1, new UnitResponseGeneratorLogger(NullLogger.Instance)))
            await runner.ExecuteAsync("line", line, null, CancellationToken.None);

        using var loads = new SifReader(File.OpenRead(Path.Combine(execution, "L1.FEM")));
        var beload = loads.ReadAllCards().Where(c => c.Ident.Trim() == "BELOAD1").ToArray();
        Assert.Equal(6, beload.Length); // one unit load case a degree of freedom of beam 1
        Assert.All(beload, c => Assert.Equal(1, c.Data[4]));
        Assert.Equal([1], shared.ResponseDatabase.InternalElementNumbers);
    }
}
