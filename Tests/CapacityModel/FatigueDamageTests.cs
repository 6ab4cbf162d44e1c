using MELVENIX.Sesam.Sif.CapacityModel;
using MELVENIX.Sesam.Sif.FatigueResultMapper;
using MELVENIX.Sesam.SifApi.CapacityModel;
using MELVENIX.Sesam.SifApi.Core;

namespace Tests.CapacityModel;

/// <summary>
/// Element fatigue as the fatigue verb runs it: an S-N curve library file read in SI units, a stress history compressed to its turning points, rain-flow counted
/// and summed by Miner's rule.
/// </summary>
public class FatigueDamageTests
{
    private const double MPa = 1.0e6;

    // A two-slope test curve of the engine library's layout: m 3, log a 12; m 5, log a 15; reference thickness 20 mm, exponent 0.25.
    private static ISnCurveLibrary Library()
    {
        var folder = Directory.CreateTempSubdirectory("sn-curves-").FullName;
        File.WriteAllText(Path.Combine(folder, "EngineDefinedSnCurves.txt"),
            "\\BEGINSNSPEC{TEST}\nD & 3 & 12 & 5 & 15 & NaN & NaN & 0 & 20 & 0 & 0.25 & NaN & NaN & NaN & NaN & NaN \\\\\n\\ENDSNSPEC\n");
        return SnCurveLibraryFactory.Create(folder, UnitAdapterFactory.Create(SettingQuantityTypesFactory.Create()));
    }

    private static ISnCurveSpecification CurveD() => Library().GetSnCurveSpecification("TEST", "D");

    [Fact]
    public void StressHistoryDamageIsMinersSumOverItsRainflowCyclesOnTheCurve()
    {
        // Turning points 100, 20, 80, -100: the inner 20-80 cycle closes; the residue 100/-100 is one 200 cycle.
        var cycles = RainflowCycleCountFactory.Create([0, 100 * MPa, 20 * MPa, 80 * MPa, -100 * MPa, 0]);
        Assert.Equal([60 * MPa, 200 * MPa], cycles.Cycles.Select(c => c.Item2).Order());

        double damage = FatigueDamageComputerFactory.Create(CurveD(), 1.0, 1.0).FatigueDamage(cycles.Cycles);

        // Both ranges lie above the knee (31.6 MPa): N = 10^12 / S^3 with S in MPa.
        Assert.Equal((Math.Pow(60, 3) + Math.Pow(200, 3)) / Math.Pow(10, 12), damage, 12);
    }

    [Fact]
    public void MappedFatigueDamageLeavesOutAnElementWithoutItsTextRecord()
    {
        // Elements 1 and 2 with no positions; only element 1 has its TDFATDAM name card.
        var folder = Directory.CreateTempSubdirectory("fatigue-damage-").FullName;
        File.WriteAllText(Path.Combine(folder, "R1.SIF"), SifText.Card("IDENT", 1, 1, 3, 0) +
            SifText.Card("RVFATDAM", 9, 1, 1, 0, 0, 0, 0, 0, 0) + SifText.Card("RVFATDAM", 9, 1, 2, 0, 0, 0, 0, 0, 0) +
            SifText.Card("RDFATDMG", 4, 1, 1, 0) + SifText.Card("RDFATDMG", 4, 1, 2, 0) +
            SifText.Card("TDFATDAM", 4, 1, 104, 0) + "        P1\n        MB1\n" + SifText.Card("IEND", 0, 0, 0, 0));
        var mapper = FatigueResultMapperFactory.Create();
        mapper.CreateModel(Path.Combine(folder, "R1.SIF"), folder);
        var damage = mapper.GetListOfFatigueDamage();
        mapper.Close();

        Assert.Equal("P1", Assert.Single(damage).Value.ElementMemberName);
    }

    [Fact]
    public void RangesBelowTheKneeUseTheSecondSlope()
    {
        var curve = CurveD();
        var damage = FatigueDamageComputerFactory.Create(curve, 1.0, 1.0);

        Assert.Equal(1000 * Math.Pow(20, 5) / Math.Pow(10, 15), damage.FatigueDamage([(1000.0, 20 * MPa)]), 12);
        // The segments meet where the two lines cross: 10^((15 - 12) / 2) MPa.
        Assert.Equal(Math.Pow(10, (15 - 12) / 2.0) * MPa, ((ISnCurveComputeSpecification)curve).CS0, 1);
    }

    [Fact]
    public void PlateHotSpotDamageCountsBothPrincipalStressesAndTheS4341RangeOfSigxxWithTauxy()
    {
        // One hot-spot point whose stresses (Sigxx, Sigyy, Tauxy, PSig1, PSig2, as HotSpotFinalResult holds them) flip sign
        // each step: ranges 200, 60, 100, 240 and 40 MPa.
        var index = new SortedDictionary<int, int> { [1] = 0, [2] = 1, [4] = 2, [27] = 3, [28] = 4 };
        var history = new[] { -1.0, 1, -1, 1 }.Select((sign, step) => new HotSpotFinalResult(1, step,
            new PairList<double>([.. new[] { 100.0, 30, 50, 120, 20 }.Select(s => sign * s * MPa)]), [], index, [1, 0, 0])).ToList();
        var method = CoreDefinitions.SesamFatigueHotSpotEffectiveStressMethod.MaximumShearStress; // as 071's plate hot-spot run passes it
        var accumulator = RainflowCycleCountAccumulatorFactory.Create(1, method, AssociatedStressRangeMethod.FlipFlop);
        accumulator.Accumulate(new SortedDictionary<int, List<HotSpotFinalResult>> { [1] = history });
        accumulator.Complete(ResidualStrategy.DeriveInterpolatedResult);
        var computer = FatigueCheckPointHotSpotDamageComputerFactory.Create([0], CoreDefinitions.SesamFatigueHotSpotPlateMultiDirEquivalentStressMethod.Max);
        computer.Method = CoreDefinitions.SesamFatigueHotSpotEffectiveStressMethodS4341.FourPointSPerSlideExtrapolation;
        computer.Alpha = 1;
        computer.SetHotSpotFinalResults(accumulator.RainflowCycleCounts, TimeStepInformationFactory.Create(0, 3));

        computer.ComputeDamage(method, "TEST", "D", Library(), 1);

        // One cycle each on curve D (N = 10^12 / S^3): PSig1 240, PSig2 40, and Sigxx 200 with Tauxy 100 as
        // 1.12 sqrt(200^2 + 0.81 100^2) = 245.6 MPa.
        var damage = computer.GetDamage().Select(d => d.Item2[0] * 1e12).ToArray();
        Assert.Equal(3, damage.Length);
        Assert.Equal(Math.Pow(240, 3), damage[0], 3);
        Assert.Equal(Math.Pow(40, 3), damage[1], 3);
        Assert.Equal(Math.Pow(1.12 * Math.Sqrt(200 * 200 + 0.81 * 100 * 100), 3), damage[2], 3);
    }

    [Fact]
    public void HotSpotStressIsReadAtTheLevelsAndExtrapolatedLinearlyToTheWeldToe()
    {
        // A member end with elements on one side only reads that side's mean stress.
        var level = LevelStressInterpolatedFactory.Create();
        level.AccumulateStress([100 * MPa, 20 * MPa, 10 * MPa], 0.5, isLeft: true);
        Assert.Equal([100 * MPa, 20 * MPa, 10 * MPa], level.Interpolate());

        // Read-out points at t/2 and 3t/2 give the weights 1.5 and -0.5.
        var toe = FatigueExtrapolatorFactory.Create([0.5, 1.5]).Extrapolate(new() { [1] = [[100 * MPa, 0, 0], [80 * MPa, 0, 0]] });
        Assert.Equal(110 * MPa, toe[1][0], 1e-6);
    }

    [Fact]
    public void PeaksAndValleysKeepOnlyTheTurningPoints()
    {
        // Rising 0-2, falling to 1, rising to the plateau 3,3, falling to 0: the plateau is one peak.
        Assert.Equal([2.0, 1, 3], PeakAndValleyCompression.ComputeEflib([0, 1, 2, 1, 3, 3, 0]).PeaksAndValleys);
        Assert.Equal([0.0, 2, 1, 3], PeakAndValleyCompression.ComputeEflib([0, 1, 2, 1, 3, 3, 0], addFirstPoint: true).PeaksAndValleys);
    }

    [Fact]
    public void ThicknessAboveTheReferenceRaisesTheStressByTheCurvesExponent()
    {
        var data = ThicknessCorrectionDataFactory.Create(CurveD());

        Assert.Equal(Math.Pow(50.0 / 20.0, 0.25), new ThicknessCorrectionComputer(0.050, data, CoreDefinitions.SesamCoreContext.SesamCore).ThicknessCorrectionFactors[0], 12);
        Assert.Equal(1.0, new ThicknessCorrectionComputer(0.015, data, CoreDefinitions.SesamCoreContext.SesamCore).ThicknessCorrectionFactors[0]);
    }

    [Fact]
    public void UserCurveWithThreeSegmentsAndAFatigueLimitFromItsOwnFile()
    {
        var file = Path.GetTempFileName();
        try
        {
            // The name keeps its hyphens after the first one, as the analysis splits "Collection-Id".
            File.WriteAllText(file, "\\BEGINSNSPEC{USER}\nC203-2016_X & 3 & 12 & 5 & 15 & 7 & 17 & 8 & 25 & 0 & 0.25 & NaN & NaN & NaN & NaN & NaN \\\\\n\\ENDSNSPEC\n");
            var library = SnCurveLibraryFactory.Create([file], UnitAdapterFactory.Create(SettingQuantityTypesFactory.Create()));
            var curve = library.GetSnCurveSpecification("USER", "C203-2016_X");
            var compute = (ISnCurveComputeSpecification)curve;

            Assert.Equal(3, curve.SnCurveType);
            Assert.Equal(Math.Pow(10, 1.5) * MPa, compute.CS0, 1);
            Assert.Equal(10 * MPa, compute.CS1, 1);
            // Each range takes the segment it falls in; below the 8 MPa limit a cycle adds nothing.
            var damage = FatigueDamageComputerFactory.Create(curve, 1.0, 1.0);
            Assert.Equal(Math.Pow(25, 5) / 1e15, damage.FatigueDamage([(1.0, 25 * MPa)]), 15);
            Assert.Equal(Math.Pow(9, 7) / 1e17, damage.FatigueDamage([(1.0, 9 * MPa)]), 15);
            Assert.Equal(0.0, damage.FatigueDamage([(1.0e6, 7 * MPa)]));
        }
        finally
        {
            File.Delete(file);
        }
    }

    [Fact]
    public void UnknownCurveNamesAndMalformedCurveLinesAreRefused()
    {
        Assert.Contains("Not valid SN-Curve name", Assert.Throws<ApplicationException>(() => Library().GetSnCurveSpecification("TEST", "Z")).Message);

        var file = Path.GetTempFileName();
        try
        {
            File.WriteAllText(file, "\\BEGINSNSPEC{USER}\nD & 3.0 & 12.0 \\\\\n\\ENDSNSPEC\n");
            Assert.Throws<ApplicationException>(() => SnCurveLibraryFactory.Create([file], UnitAdapterFactory.Create(SettingQuantityTypesFactory.Create())));
        }
        finally
        {
            File.Delete(file);
        }
    }
}
