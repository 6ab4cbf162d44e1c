using System.Text.Json;
using MELVENIX.Sesam.Results.Floating.Accumulation;
using MELVENIX.Sesam.Results.Floating.Core;
using MELVENIX.Sesam.Results.Floating.Helpers;
using MELVENIX.Sesam.Results.Floating.Reading;
using MELVENIX.Sesam.Sif.Json;
using MELVENIX.Sesam.Sif.Storage.Fatigue;
using Tests.Host;
using Xunit;

namespace Tests.Accumulation;

/// <summary>Floating FLS accumulation: the `accumulation` verb of score behind its licence check, and the work behind it.</summary>
public sealed class AccumulationTests : IDisposable
{
    private readonly string _folder = Directory.CreateTempSubdirectory("accumulation").FullName;

    public void Dispose() => Directory.Delete(_folder, true);

    // A hot-spot result file of one load case: check point 1 ("HS1"), one plane at 0 degrees, the
    // damage per second on the open side and on the other side.
    private string WriteHotSpotResults(string name, double open, double other)
    {
        var path = Path.Combine(_folder, name);
        using var stream = File.Create(path);
        using var writer = FatigueResultWriterFactory.Create(stream, 1, 1);
        writer.StoreFatigueCheckPointResults(1, 1, "HS1", 77, 1, 100,
            [ResultPointDamageResultFactory.Create(1, open, 1e6), ResultPointDamageResultFactory.Create(2, other, 1e6)]);
        return path;
    }

    // Two load cases of 100 s, occurring 2 and 3 times, and a third that is not selected.
    private ResultsAccumulationInput<LoadCaseDefinition> Input() => new()
    {
        FloatingFlsReportType = FloatingFlsReportType.HotSpotPlate,
        ProbabilityMode = ProbabilityMode.AbsoluteOccurrence,
        LoadCases =
        [
            new() { IsSelected = true, Name = "LC1", EndTime = 100, SimulationLength = 100, NumberOfOccurrences = 2, ResultsFilePath = WriteHotSpotResults("lc1.SIN", 1e-4, 2e-4) },
            new() { IsSelected = true, Name = "LC2", EndTime = 100, SimulationLength = 100, NumberOfOccurrences = 3, ResultsFilePath = WriteHotSpotResults("lc2.SIN", 3e-4, 1e-4) },
            new() { IsSelected = false, Name = "LC3", EndTime = 100, SimulationLength = 100, NumberOfOccurrences = 4, ResultsFilePath = WriteHotSpotResults("lc3.SIN", 9e-4, 9e-4) },
        ],
    };

    [Fact]
    public void AccumulateVerbFromScoresStartIsRefusedByTheLicenceCheck()
    {
        var input = Path.Combine(_folder, "input.json");
        File.WriteAllText(input, JsonSerializer.Serialize(Input()));
        var licensing = Directory.CreateDirectory(Path.Combine(_folder, "licensing")).FullName;
        File.WriteAllText(Path.Combine(licensing, "LicenceManagerConfigurationSesam.xml"),
            "<?xml version=\"1.0\" encoding=\"utf-8\"?><LicenceManagerConfiguration><LicenceMode>Standalone</LicenceMode></LicenceManagerConfiguration>");
        var environment = new Dictionary<string, string> { ["SCP_CONFIG_FILEPATH_DNVAS"] = Path.Combine(licensing, "sntlcloudp_configuration_dnvas.xml") };

        var (exitCode, output) = AppRunner.Run("score", "score.dll", _folder, environment, "accumulation", "accumulate", "-i", input, "-o", "results.json");

        // -200, as the low byte the process ends with.
        Assert.Equal(unchecked((byte)-200), (byte)exitCode);
        Assert.Contains("Feature SCORE_FLSACCUMULATION is not available", output);
        Assert.False(File.Exists(Path.Combine(_folder, "results.json")));
    }

    [Fact]
    public void GenerateInputVerbTurnsALoadCaseTableIntoTheAccumulationInput()
    {
        File.WriteAllText(Path.Combine(_folder, "cases.csv"),
            "IsSelected;Name;StartTime;EndTime;SimulationLength;NumberOfOccurrences;ResultsFilePath\nTrue;LC1;0;100;100;2;lc1.SIN\nFalse;LC2;10;100;90;3;lc2.SIN\n");

        var (exitCode, _) = AppRunner.Run("score", "score.dll", _folder, new Dictionary<string, string>(),
            "accumulation", "generate-input", "-t", "HotSpotPlate", "-m", "AbsoluteOccurrence", "-lcd", "cases.csv", "-o", "input.json");

        Assert.Equal(0, exitCode);
        var input = JsonSerializer.Deserialize<ResultsAccumulationInput<LoadCaseDefinition>>(File.ReadAllText(Path.Combine(_folder, "input.json")));
        Assert.Equal((FloatingFlsReportType.HotSpotPlate, ProbabilityMode.AbsoluteOccurrence), (input.FloatingFlsReportType, input.ProbabilityMode));
        // Occurrences are absolute, so no accumulation time is asked for.
        Assert.Null(input.AccumulationTime);
        Assert.Equal([("LC1", true, 2.0), ("LC2", false, 3.0)], input.LoadCases.Select(c => (c.Name, c.IsSelected, c.NumberOfOccurrences)));
    }

    [Fact]
    public void HotSpotDamageOfTheLoadCasesIsReadScaledByOccurrenceAndSummedPerSide()
    {
        var input = Input();
        var results = input.LoadCases.SelectMany(loadCase =>
        {
            var file = new FileInfo(loadCase.ResultsFilePath);
            var hotSpots = FatigueResultAdministratorFactory.Create(file, _folder, _folder)
                .ReadResults(OccurenceFactorCalculator.CalculateOccurrenceFactor(loadCase, input));
            return hotSpots.Values.Select(h => new FatigueResult<LoadCaseDefinition>
            {
                LoadCaseData = loadCase,
                CheckPoint = h.Checkpoint,
                FatigueData = new FatigueData { MaxDamageNormalUpper = h.FatigueLimitStateResults[0].Damage[0].MaxDamageNormalUpper, MaxDamageNormalLower = h.FatigueLimitStateResults[0].Damage[0].MaxDamageNormalLower },
            });
        }).ToList();
        Assert.All(results, r => Assert.Equal("HS1", ((HotSpot)r.CheckPoint).HotSpotName));

        var accumulated = new FloatingResultsProvider().AccumulateResultsAsync<LoadCaseDefinition>(results, FloatingFlsReportType.HotSpotPlate).Result;

        // Open side 1e-4 * 200 + 3e-4 * 300, other side 2e-4 * 200 + 1e-4 * 300; largest first, with the load case that adds most.
        // LC3 is not selected, so neither its damage nor its name is in the sums.
        Assert.Equal([(0.11, "LC2"), (0.07, "LC1")], accumulated.Select(a => (Math.Round(a.Fatigue.Damage, 6), a.WorstLoadCase.Name)));
    }

    [Fact]
    public void OccurrenceFactorFollowsTheProbabilityModeAndTheFatigueWindow()
    {
        const double year = 3600 * 365 * 24;
        LoadCaseDefinition Case(double occurrences, bool selected = true) => new() { IsSelected = selected, SimulationLength = 100, StartTime = 20, EndTime = 70, NumberOfOccurrences = occurrences };
        ResultsAccumulationInput<LoadCaseDefinition> With(ProbabilityMode mode, double? years, bool selectedOnly, params LoadCaseDefinition[] cases) =>
            new() { ProbabilityMode = mode, AccumulationTime = years, SumProbabilitiesForSelectedOnly = selectedOnly, LoadCases = cases };

        // Absolute: occurrences times the part of the simulation between start and end (50 s).
        var three = Case(3);
        Assert.Equal(150, OccurenceFactorCalculator.CalculateOccurrenceFactor(three, With(ProbabilityMode.AbsoluteOccurrence, null, false, three)));
        // Relative: the case's share of the occurrences (of the selected cases only, when asked) over the accumulation time.
        Assert.Equal(0.75 * 20 * year, OccurenceFactorCalculator.CalculateOccurrenceFactor(three, With(ProbabilityMode.RelativeOccurrence, 20, false, three, Case(1))), 1e-3);
        Assert.Equal(20 * year, OccurenceFactorCalculator.CalculateOccurrenceFactor(three, With(ProbabilityMode.RelativeOccurrence, 20, true, three, Case(1, false))), 1e-3);
        Assert.Equal(0, OccurenceFactorCalculator.CalculateOccurrenceFactor(Case(0), With(ProbabilityMode.RelativeOccurrence, 20, false, Case(0))));
        // Probability without an accumulation time cannot be scaled.
        Assert.Throws<ArgumentException>(() => OccurenceFactorCalculator.CalculateOccurrenceFactor(three, With(ProbabilityMode.Probability, null, false, three)));
    }

    // A screening result file: element 5's check point 1 with two result points (lower and upper
    // side), at one or two candidate angles.
    private FileInfo WriteScreeningResults(params (double Lower, double Upper)[] angles)
    {
        var path = Path.Combine(_folder, $"screening{angles.Length}.SIN");
        using (var stream = File.Create(path))
        using (var writer = FatigueResultWriterFactory.Create(stream, 1, 1))
        {
            writer.DefineFatigueCheckPoint(1, [(0, 0)], [angles.Length], 5, 1, 2, 100);
            for (var angle = 0; angle < angles.Length; angle++)
                writer.AddCheckPointResults(1, 1, 0, angle, 30 * angle,
                    [ResultPointDamageResultFactory.Create(1, angles[angle].Lower, 1e6), ResultPointDamageResultFactory.Create(2, angles[angle].Upper, 1e6)]);
            writer.FinalizeFatigueCheckPointResults(1, 1);
        }
        return new FileInfo(path);
    }

    private static readonly SifScreeningModelJson ScreeningModel = new()
    {
        Header = new SifHeaderJson { Program = "tests" },
        ScreeningElements = [new SifScreeningElementJson { CheckPointId = 1, Element = 5, Nodes = [1, 2], WeldNormalLine = new WeldNormalLineJson { Vector = new CoordinatesJson { Z = 1 } } }],
    };

    [Fact]
    public void ScreeningDamageIsTheLargestOverTheAnglesOnEachSideAndOldFilesAreRefused()
    {
        var elements = FatigueResultAdministratorFactory.Create(WriteScreeningResults((1e-4, 3e-4), (2e-4, 1e-4)), ScreeningModel, _folder, _folder).ReadResults(10);

        var element = Assert.Single(elements.Values);
        Assert.Equal((1, 5), (element.Checkpoint.Id, element.Checkpoint.ElementId));
        var damage = Assert.Single(element.FatigueLimitStateResults[0].Damage);
        Assert.Equal((2e-3, 3e-3), (Math.Round(damage.DamageLower, 9), Math.Round(damage.DamageUpper, 9)));

        // A result point that appears only once is the layout of files from Sesam Core older than 4.1.0.
        var old = FatigueResultAdministratorFactory.Create(WriteScreeningResults((1e-4, 3e-4)), ScreeningModel, _folder, _folder);
        Assert.Throws<InvalidOperationException>(() => old.ReadResults(10));
    }
}
