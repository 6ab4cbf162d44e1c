/*
 * Tests the results path for floating structures. Hot-spot damage per load case is accumulated
 * into summary and detailed text reports. A workspace model is exported as the accumulation's JSON
 * input and converted directly. Element screening damage and hot-spot damage are packaged for a
 * results viewer. The two packaging tests first call WriteModel, so the structure file exists in
 * the folder that PrepareUploadPackage is given. Each test works in its own temporary folder,
 * which Dispose removes.
 */
using System.IO.Compression;
using System.Text.Json;
using MELVENIX.Sesam.Insight.Integrator.Upload;
using MELVENIX.Sesam.Results.Floating.Accumulation;
using MELVENIX.Sesam.Results.Floating.Core;
using MELVENIX.Sesam.Sif.Json;
using MELVENIX.Sesam.SifApi.IO;
using MELVENIX.Sesam.Wind.DamageResults.Floating;
using SesamWindModel;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace Tests.Wind;

/// <summary>
/// The wind back end, floating structures: the workspace handed to the accumulation, the
/// accumulated and per-load-case damage of a hot spot as report rows and text reports, and the
/// element screening damage packed for the results viewer.
/// </summary>
public class FloatingDamageResultsTests : IDisposable
{
    /// <summary>
    /// A fresh folder for each test instance, deleted recursively in Dispose.
    /// </summary>
    private readonly string folder = Directory.CreateTempSubdirectory("wind-floating").FullName;

    public void Dispose() => Directory.Delete(folder, true);

    /// <summary>
    /// The UniqueId is derived from the name, and every combination is selected. A simulationLength
    /// of 0 leaves the combination without a length of its own, so the project's length applies, as
    /// the export test shows.
    /// </summary>
    private static SesamWindExtensionSetUpWaveWindCombination Combination(string name, double occurrences, double simulationLength = 0)
        => new() { Name = name, UniqueId = name + "-id", Selected = true, NumberofOccurrences = occurrences, SeastatsSimulationLength = simulationLength, FatigueStopTime = 100 };

    // The tokens of the report lines of hot spot HS1 (the cells are padded with blanks).
    private static List<string[]> Rows(string report)
        => File.ReadAllLines(report).Select(l => l.Split(' ', StringSplitOptions.RemoveEmptyEntries)).Where(t => t.Contains("HS1")).ToList();

    [Fact]
    public void HotSpotDamageOfTheLoadCasesBecomesAccumulatedAndDetailedReports()
    {
        // The constant arguments "sima" and 100 and the ".out" name come back as columns in the
        // detailed report rows.
        var loadCases = new[] { Combination("LC1", 2), Combination("LC2", 3) }
            .Select(c => SlimWaveWindCombination.ConvertFrom(c, c.Name + ".SIN", 100, "sima", c.Name + ".out")).ToList();
        // Hot spot id 1 and name HS1 appear in every report row, and Rows filters on HS1.
        var hotSpot = new HotSpot { Id = 1, HotSpotName = "HS1" };
        // Damage of each load case, perpendicular and parallel to the weld, on the upper and lower side.
        var results = new List<IFatigueResult<SlimWaveWindCombination>>
        {
            new SwimFatigueResult { LoadCaseData = loadCases[0], CheckPoint = hotSpot, FatigueData = new FatigueData { MaxDamageNormalUpper = 0.02, MaxDamageNormalLower = 0.04, MaxDamageParallelUpper = 0.01, MaxDamageParallelLower = 0.03 } },
            new SwimFatigueResult { LoadCaseData = loadCases[1], CheckPoint = hotSpot, FatigueData = new FatigueData { MaxDamageNormalUpper = 0.09, MaxDamageNormalLower = 0.03, MaxDamageParallelUpper = 0.02, MaxDamageParallelLower = 0.01 } },
        };

        // .Result blocks until the async accumulation finishes. Each accumulated result is then
        // converted into the writer's model.
        var accumulated = new FloatingResultsProvider().AccumulateResultsAsync(results, FloatingFlsReportType.HotSpotMultiDirectional).Result
            .Select(FloatingResultsConverter.FromIAccumulatedResults).ToList();
        var report = Path.Combine(folder, "accumulated.txt");
        FloatingResultsWriter.FloatingFlsToFile(accumulated, report, FloatingFlsReportType.HotSpotMultiDirectional);

        // Per side and direction the summed damage, largest first, with the load case that adds most.
        Assert.Contains(File.ReadAllLines(report), l => l.Contains("Load Case with most damage") && l.Contains("Damage Sector"));
        // Damage is summed without weighting by occurrences. Upper perpendicular: 0.02 + 0.09 =
        // 0.11, and LC2 adds most. Lower perpendicular: 0.04 + 0.03 = 0.07 (LC1). Lower parallel:
        // 0.03 + 0.01 = 0.04 (LC1). Upper parallel: 0.01 + 0.02 = 0.03 (LC2). Upper shows as
        // "+z-side" and lower as "-z-side".
        Assert.Equal(
            [["LC2", "1", "HS1", "+z-side", "Perpendicular", "0.11"], ["LC1", "1", "HS1", "-z-side", "Perpendicular", "0.07"],
             ["LC1", "1", "HS1", "-z-side", "Parallel", "0.04"], ["LC2", "1", "HS1", "+z-side", "Parallel", "0.03"]],
            Rows(report));

        // The detailed report: every load case's damage on the chosen side and direction.
        var detailed = DetailedFloatingResultsProvider.PrepareDetailedResults(results.Select(FloatingResultsConverter.FromIFatigueResult),
            FloatingFlsReportType.HotSpotMultiDirectional, 1, SesamFatigueCheckPointSide.LowerSide, DamageType.Parallel).ToList();
        // The detailed report takes lower side, parallel, for hot spot 1. Each load case keeps its
        // own damage, which is not summed.
        var detailedReport = Path.Combine(folder, "detailed.txt");
        // detailedReport: true selects the per-load-case layout, which carries extra load case
        // columns.
        FloatingResultsWriter.FloatingFlsToFile(detailed, detailedReport, FloatingFlsReportType.HotSpotMultiDirectional, detailedReport: true);

        // Each row repeats the load case's "sima" value, its output file, 100 and its occurrences
        // (2 and 3), followed by its own lower parallel damage: 0.03 and 0.01.
        Assert.Equal(
            [["LC1", "sima", "LC1.out", "0", "0", "100", "2", "1", "HS1", "-z-side", "Parallel", "0.03"],
             ["LC2", "sima", "LC2.out", "0", "0", "100", "3", "1", "HS1", "-z-side", "Parallel", "0.01"]],
            Rows(detailedReport));
    }

    [Fact]
    public void TheWorkspaceBecomesTheInputOfTheAccumulationVerb()
    {
        // The project length is 600, the mode string is "RelativeOccurrence" with accumulation
        // time 25, and the screening model is named relative to the folder.
        var model = new SesamWindExtensionSetUp
        {
            ProjectSettings = new() { SimulationLength = 600, ProbabilityMode = "RelativeOccurrence", AccumulationTime = 25, SumProbabilitiesForSelectedOnly = true, SesamCoreScreeningModelFile = "screening.json" },
            WaveWindCombination = [Combination("LC1", 2), Combination("LC2", 3, 3600)],
        };

        // Returns the path of the JSON it writes under the folder. The lambda maps each
        // combination to its results file path.
        var path = AccumulationInputExporter.ExportSwimModelToAccumulationInput(folder, model, FloatingFlsReportType.ElementScreening, c => c.Name + ".SIN");

        // Reads the file back as the generic input type, with LoadCaseDefinition entries.
        var input = JsonSerializer.Deserialize<ResultsAccumulationInput<LoadCaseDefinition>>(File.ReadAllText(path));
        // The mode string has been parsed into the ProbabilityMode enum.
        Assert.Equal((FloatingFlsReportType.ElementScreening, ProbabilityMode.RelativeOccurrence, 25.0, true),
            (input.FloatingFlsReportType, input.ProbabilityMode, input.AccumulationTime, input.SumProbabilitiesForSelectedOnly));
        // The screening model name is joined with the folder to form the capacity file path.
        Assert.Equal(Path.Combine(folder, "screening.json"), input.CapacityFilePath);
        // A combination without its own simulation length takes the project's.
        Assert.Equal([("LC1", 600.0, 2.0, "LC1.SIN"), ("LC2", 3600.0, 3.0, "LC2.SIN")],
            input.LoadCases.Select(c => (c.Name, c.SimulationLength, c.NumberOfOccurrences, c.ResultsFilePath)));

        // A workspace without a known mode accumulates absolute occurrences, which take no accumulation time.
        model.ProjectSettings.ProbabilityMode = "";
        // An empty mode gives AbsoluteOccurrence. AccumulationTime and
        // SumProbabilitiesForSelectedOnly come out null, even though the settings still hold 25
        // and true.
        var absolute = AccumulationInputConverter.ConvertFromSWiMModel(model, FloatingFlsReportType.HotSpotPlate, c => c.Name, "");
        Assert.Equal((ProbabilityMode.AbsoluteOccurrence, (double?)null, (bool?)null), (absolute.ProbabilityMode, absolute.AccumulationTime, absolute.SumProbabilitiesForSelectedOnly));
    }

    // The structure file of the workspace: three nodes and a triangular shell, element 20.
    private void WriteModel()
    {
        (string Name, double[] Data)[] cards =
        [
            ("GNODE", [5, 1, 1, 6, 123456]), ("GNODE", [5, 2, 2, 6, 123456]), ("GNODE", [5, 3, 3, 6, 123456]),
            ("GCOORD", [5, 1, 0, 0, 0]), ("GCOORD", [5, 2, 2, 0, 0]), ("GCOORD", [5, 3, 2, 1, 0]),
            ("GELMNT1", [8, 20, 1, 25, 0, 1, 2, 3]),
        ];
        // The using block disposes the writer before any test reads model.SIN.
        using (var writer = SesamDataFactory.CreateWriter(Path.Combine(folder, "model.SIN")))
        {
            // A table is created for each card name before any card is written, sized by the
            // largest value in the second field and by the card count. GNODE and GCOORD get 3 and
            // 3; GELMNT1 gets 20 and 1.
            foreach (var group in cards.GroupBy(c => c.Name))
                writer.CreateTab(group.Key, [group.Max(c => (long)c.Data[1])], group.Count());
            // The cards are written in the order listed.
            foreach (var (name, data) in cards)
                writer.Write(name, data, false);
        }
    }

    [Fact]
    public async Task ElementScreeningDamageIsPackedAsAViewerFileOfTheModel()
    {
        WriteModel();
        // Two rows on +z-side (0.2 and 0.5) and one on -z-side (0.3), all on element 20.
        var rows = new List<FatigueDamageResultModel>
        {
            new() { ElementId = 20, PlateSide = "+z-side", Damage = 0.2 },
            new() { ElementId = 20, PlateSide = "+z-side", Damage = 0.5 },
            new() { ElementId = 20, PlateSide = "-z-side", Damage = 0.3 },
        };

        // StructureFile is resolved against ProjectFolderPath.
        var result = await new UploadPackageCreator().PrepareUploadPackage(new PackageCreationInput
        {
            ProjectFolderPath = folder,
            Model = new SesamWindExtensionSetUp { ProjectSettings = new() { StructureFile = "model.SIN" } },
            StructureType = StructureType.Floating,
            FloatingFlsReportType = FloatingFlsReportType.ElementScreening,
            FloatingFlsResults = rows,
            FloatingFlsDescription = "20 years",
        });

        Assert.True(result.IsSuccess, string.Join("; ", result.Messages));
        // The .vtfx file is parsed as JSON, and the blocks of its first database are searched.
        var blocks = JsonDocument.Parse(File.ReadAllText(Path.Combine(folder, "element-screening-results.vtfx"))).RootElement
            .GetProperty("Databases")[0].GetProperty("Blocks").EnumerateArray().ToList();
        // Finds the result block with the given label and takes the id in its first values block's
        // Item1. It then returns the first value of the values block with that id, which is
        // element 20's value, the model's only element.
        float Damage(string label)
        {
            var values = blocks.Single(b => b.GetProperty("Kind").GetString() == "BlockType_RESULT" && b.GetProperty("Label").GetString() == label)
                .GetProperty("ValuesBlocks")[0].GetProperty("Item1").GetInt32();
            return blocks.Single(b => b.GetProperty("Kind").GetString() == "BlockType_RESULT_VALUES" && b.GetProperty("Id").GetInt32() == values)
                .GetProperty("Values")[0].GetSingle();
        }
        // The largest damage of each side, and the larger of the two.
        Assert.Equal((0.5f, 0.3f, 0.5f), (Damage("+Z-side Damage"), Damage("-Z-side Damage"), Damage("Max Damage")));
    }

    [Fact]
    public async Task FloatingHotSpotDamageIsZippedWithTheModelItsMeshAndTheLargestDamageOfEachHotSpot()
    {
        WriteModel();
        // The hot-spot model file holds one hot spot, HS1, on check point 1 at X = 2. The project
        // settings point to it.
        File.WriteAllText(Path.Combine(folder, "hotspots.json"), JsonSerializer.Serialize(new SifHotSpotModelJson
        {
            Header = new SifHeaderJson { Program = "tests" },
            Hotspots = [new SifHotSpotJson { Name = "HS1", HotSpot = new HotSpotJson { CheckPointId = 1, Coordinates = new CoordinatesJson { X = 2 } } }],
        }));
        // Damage of HS1 is 0.04 on -z-side (parallel) and 0.11 on +z-side (perpendicular).
        var rows = new List<FatigueDamageResultModel>
        {
            new() { CheckpointId = 1, HotspotName = "HS1", PlateSide = "-z-side", DominatingDamageType = DamageType.Parallel, Damage = 0.04 },
            new() { CheckpointId = 1, HotspotName = "HS1", PlateSide = "+z-side", DominatingDamageType = DamageType.Perpendicular, Damage = 0.11 },
        };

        var result = await new UploadPackageCreator().PrepareUploadPackage(new PackageCreationInput
        {
            ProjectFolderPath = folder,
            Model = new SesamWindExtensionSetUp { ProjectSettings = new() { StructureFile = "model.SIN", SesamCoreHotSpotModelFile = "hotspots.json" } },
            StructureType = StructureType.Floating,
            FloatingFlsReportType = FloatingFlsReportType.HotSpotMultiDirectional,
            FloatingFlsResults = rows,
            FloatingFlsDescription = "20 years",
        });

        Assert.True(result.IsSuccess, string.Join("; ", result.Messages));
        // The package is a zip file written into the project folder.
        using var zip = ZipFile.OpenRead(Path.Combine(folder, "SesamInsight.zip"));
        var reportEntry = "properties-input/Hot-Spot-Plate-Multidirectional-Fatigue.json";
        // Entry names are normalised to '/' and sorted ordinally, so the comparison holds whatever
        // separator the zip uses.
        Assert.Equal(["model.SIN", "model_mesh.vtfx", reportEntry], zip.Entries.Select(e => e.FullName.Replace('\\', '/')).Order(StringComparer.Ordinal));
        // The null-forgiving operator matches the Equal check above, which already proved the
        // entry exists.
        using var report = JsonDocument.Parse(zip.GetEntry(reportEntry)!.Open());
        // One result per hot spot, valued by its largest damage, with the damage sector of each side in its table.
        var hotSpot = Assert.Single(report.RootElement.GetProperty("results").EnumerateArray());
        // 0.11 is the larger of 0.04 and 0.11.
        Assert.Equal(0.11, hotSpot.GetProperty("value").GetDouble());
        // The table's columns are side, sector and damage, and its rows keep the input order.
        Assert.Equal(["Plate Side", "Damage Sector", "Damage"], hotSpot.GetProperty("table").GetProperty("cols").EnumerateArray().Select(c => c.GetString()));
        Assert.Equal(["-z-side Parallel 0.04", "+z-side Perpendicular 0.11"],
            hotSpot.GetProperty("table").GetProperty("rows").EnumerateArray().Select(r => string.Join(" ", r.EnumerateArray().Select(v => v.ToString()))));
    }
}
