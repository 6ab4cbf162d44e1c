using System.Text.Json;
using MELVENIX.Sesam.SifApi.IO;
using MELVENIX.Sesam.Vtfx;
using MELVENIX.Sesam.Vtfx.Core;
using MELVENIX.Sesam.Vtfx.Interfaces;
using Xunit;

namespace Tests.Accumulation;

/// <summary>A small model with results exported to VTFx by 109, read back from the stand-in's file.</summary>
public sealed class VtfxExportTests : IDisposable
{
    private readonly string _folder = Directory.CreateTempSubdirectory("vtfx").FullName;

    public void Dispose() => Directory.Delete(_folder, true);

    // Three nodes, a pipe beam (external 10) with a transformation, a triangular shell (external 20),
    // a set holding the beam, and one result case where node 3 moves 0.1 in Z.
    private string WriteModel(int steps = 1)
    {
        (string Name, double[] Data)[] cards =
        [
            ("GNODE", [5, 1, 1, 6, 123456]), ("GNODE", [5, 2, 2, 6, 123456]), ("GNODE", [5, 3, 3, 6, 123456]),
            ("GCOORD", [5, 1, 0, 0, 0]), ("GCOORD", [5, 2, 2, 0, 0]), ("GCOORD", [5, 3, 2, 1, 0]),
            ("GELMNT1", [7, 10, 1, 15, 0, 1, 2]), ("GELMNT1", [8, 20, 2, 25, 0, 1, 2, 3]),
            ("GELREF1", [13, 1, 1, 0, 0, 0, 0, 0, 0, 1, 0, 0, 1]),
            ("GPIPE", [9, 1, 0.56, 0.6, 0.02, 1, 1, 0, 0]),
            ("GUNIVEC", [5, 1, 0, 0, 1]),
            ("GSETMEMB", [6, 1, 1, 2, 0, 1]),
            .. Enumerable.Range(1, steps).SelectMany(step => new (string, double[])[]
            {
                ("RDRESREF", [7, step, 1, 1, 1, 0, 0]),
                ("RVNODDIS", [11, step, 1, 0, 0, 0, 0, 0, 0, 0, 0]), ("RVNODDIS", [11, step, 2, 0, 0, 0, 0, 0, 0, 0, 0]),
                ("RVNODDIS", [11, step, 3, 0, 0, 0, 0, 0.1 * step, 0, 0, 0]),
            }),
        ];
        // With steps = 2, node 3 moves 0.1 in the first result case and 0.2 in the second.
        var path = Path.Combine(_folder, "model.SIN");
        using var writer = SesamDataFactory.CreateWriter(path);
        // Each table is sized by the largest Data[1] of its cards, except where fixed. GELMNT1 is
        // fixed at 2 because its largest Data[1] would be 20.
        foreach (var group in cards.GroupBy(c => c.Name))
            writer.CreateTab(group.Key, group.Key switch { "RVNODDIS" => [steps, 3], "GSETMEMB" => [1, 1, 2], "GELMNT1" => [2], _ => [group.Max(c => (long)c.Data[1])] }, group.Count());
        // TDSETNAM has no numeric card; it is filled by WriteText below.
        writer.CreateTab("TDSETNAM", [1], 1);
        foreach (var (name, data) in cards)
            writer.Write(name, data, false);
        writer.WriteText("TDSETNAM", 1, ["Beams"]);
        return path;
    }

    [Fact]
    public void ModelWithResultsAndElementDamageIsWrittenWithSectionsSetsAndCases()
    {
        var vtfx = Path.Combine(_folder, "model.vtfx");
        // The model is disposed before the reader, which writes the file, and the JSON is parsed
        // only after this block.
        using (var reader = SesamDataFactory.CreateReader(_folder, WriteModel()))
        {
            Assert.Equal(0, reader.CreateModel());
            using var model = new VtfxModel(new ModelSetup { SifModel = reader, ModelName = "Small" }, new FileSettings { Name = vtfx, ApplicationName = "tests" });
            var damage = new VtfxScalarState();
            // Element results are keyed by the external element numbers 10 and 20.
            damage.AppendElementResult(10, 0.5);
            damage.AppendElementResult(20, 0.25);
            var caseRef = model.DefineCaseWithResults("Screening", "FLS", "Element damage");
            Assert.True(model.AppendResultSets(caseRef.CaseId, [new VtfxResultSet { Name = "Max Damage", StatesWithResults = [damage] }]));
        }

        var file = JsonDocument.Parse(File.ReadAllText(vtfx)).RootElement;
        var blocks = file.GetProperty("Databases")[0].GetProperty("Blocks").EnumerateArray().ToList();
        // Single also asserts that exactly one block of the kind matches.
        JsonElement Block(string kind, Func<JsonElement, bool> where = null) => blocks.Single(b => b.GetProperty("Kind").GetString() == kind && (where == null || where(b)));
        int[] Ints(JsonElement array) => array.EnumerateArray().Select(v => v.GetInt32()).ToArray();

        Assert.Equal([1, 2, 3], Ints(Block("BlockType_NODES").GetProperty("NodeIds")));
        var elements = Block("BlockType_ELEMENTS");
        Assert.Equal([("ET_LINE", new[] { 10 }, new[] { 1, 2 }), ("ET_TRI", [20], [1, 2, 3])],
            elements.GetProperty("Elements").EnumerateArray().Select(g => (g.GetProperty("Type").GetString(), Ints(g.GetProperty("ElementIds")), Ints(g.GetProperty("NodeIds")))));
        var beams = elements.GetProperty("Beams")[0];
        // The one pipe gives one cross section, so the beam refers to index 0.
        Assert.Equal([0], Ints(beams.GetProperty("CrossSectionIndices")));
        Assert.Equal(1f, beams.GetProperty("Directions")[0].GetProperty("Z").GetSingle());
        var pipe = Block("BlockType_CROSS_SECTIONS").GetProperty("CrossSections")[0];
        Assert.Equal("ParameterCrossSectionPipe", pipe.GetProperty("Type").GetString());
        // The parameters are stored as float, so they are compared as float.
        Assert.Equal((0.6f, 0.02f), (pipe.GetProperty("Parameters").GetProperty("OuterDiameter").GetSingle(), pipe.GetProperty("Parameters").GetProperty("Thickness").GetSingle()));
        var set = Block("BlockType_SET");
        Assert.Equal("Beams", set.GetProperty("Name").GetString());
        // The set lists the beam by its external number 10.
        Assert.Equal([10], Ints(set.GetProperty("Groups")[0].GetProperty("Items")));

        // The displacement of the result case, and the element damage appended to the defined case.
        var displacement = Block("BlockType_RESULT", b => b.GetProperty("Type").GetString() == "DisplacementOnNodes");
        // The values block is found through the id that the displacement result lists in its first
        // values block.
        var displacementValues = Block("BlockType_RESULT_VALUES", b => b.GetProperty("Id").GetInt32() == displacement.GetProperty("ValuesBlocks")[0].GetProperty("Item1").GetInt32() && b.GetProperty("Dimension").GetString() == "Vector3D");
        // Vector3D values run X, Y, Z per node, so node 3's Z is at 3 * 2 + 2 = 8.
        Assert.Equal(0.1f, displacementValues.GetProperty("Values")[8].GetSingle());
        var damageResult = Block("BlockType_RESULT", b => b.GetProperty("Label").GetString() == "Max Damage");
        Assert.Equal("PerElement", damageResult.GetProperty("Mapping").GetString());

        var cases = file.GetProperty("Cases").EnumerateArray().ToDictionary(c => c.GetProperty("Name").GetString());
        // The model's own result case comes first, then the case defined by the test.
        Assert.Equal(["Result case 1", "Screening"], cases.Keys);
        var selection = cases["Screening"].GetProperty("Properties").EnumerateArray().Single(p => p.GetProperty("Type").GetString() == "result_selection");
        // The defined case shows the damage result as its fringes.
        Assert.Equal(damageResult.GetProperty("ResultId").GetInt32(), selection.GetProperty("Values").GetProperty("fringes_result_id").GetInt32());
    }

    [Fact]
    public void SetupsThatBreakTheRulesAreRefusedBeforeAnythingIsWritten()
    {
        var vtfx = Path.Combine(_folder, "model.vtfx");
        // Without a reader the constructor throws before the file is created.
        Assert.Throws<ArgumentException>(() => new VtfxModel(new ModelSetup { ModelName = "No reader" }, new FileSettings { Name = vtfx }));
        Assert.False(File.Exists(vtfx));

        using var reader = SesamDataFactory.CreateReader(_folder, WriteModel());
        Assert.Equal(0, reader.CreateModel());
        var setup = new ModelSetup { SifModel = reader, ModelName = "Small", IncludeResults = false };
        using var model = new VtfxModel(setup, new FileSettings { Name = vtfx });
        // These setups are rejected by argument checks alone; an opacity of 1.5 and a colour
        // component of 2 are each refused.
        Assert.Throws<ArgumentException>(() => model.DefineMeshCase("Mesh", "", modelSetup: setup, modelRef: model.BaseModelRef));
        Assert.Throws<ArgumentException>(() => model.DefineMeshCase("Mesh", "", new PartsVisibilitySetup { Opacity = 1.5f }));
        Assert.Throws<ArgumentException>(() => model.DefineMeshCase("Mesh", "", new PartsVisibilitySetup { Color = new Color { R = 2 } }));
    }

    [Fact]
    public void ResultCasesOfOneRunAndResultNumberBecomeTheStatesOfOneCase()
    {
        var vtfx = Path.Combine(_folder, "steps.vtfx");
        using (var reader = SesamDataFactory.CreateReader(_folder, WriteModel(steps: 2)))
        {
            Assert.Equal(0, reader.CreateModel());
            // The constructor and Dispose alone write the model and its result cases.
            new VtfxModel(new ModelSetup { SifModel = reader, ModelName = "Steps" }, new FileSettings { Name = vtfx }).Dispose();
        }

        var file = JsonDocument.Parse(File.ReadAllText(vtfx)).RootElement;
        var blocks = file.GetProperty("Databases")[0].GetProperty("Blocks").EnumerateArray().ToList();
        var states = blocks.Single(b => b.GetProperty("Kind").GetString() == "BlockType_STATE_INFO").GetProperty("States");
        // Two result cases of the same run and result number become states 1 and 2 of one case.
        Assert.Equal([1, 2], states.EnumerateArray().Select(s => s.GetProperty("StateId").GetInt32()));
        var displacement = blocks.Single(b => b.GetProperty("Kind").GetString() == "BlockType_RESULT" && b.GetProperty("Type").GetString() == "DisplacementOnNodes");
        // Item2 of each values block is the state it belongs to.
        Assert.Equal([1, 2], displacement.GetProperty("ValuesBlocks").EnumerateArray().Select(v => v.GetProperty("Item2").GetInt32()));
        var only = Assert.Single(file.GetProperty("Cases").EnumerateArray());
        var selection = only.GetProperty("Properties").EnumerateArray().Single(p => p.GetProperty("Type").GetString() == "state_selection");
        // The case shows state 1 first.
        Assert.Equal(1, selection.GetProperty("Values").GetProperty("state_ids")[0].GetInt32());
    }
}
