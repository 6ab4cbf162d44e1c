using MELVENIX.Sesam.Sif.CapacityModel;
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
    public void RangesBelowTheKneeUseTheSecondSlope()
    {
        var curve = CurveD();
        var damage = FatigueDamageComputerFactory.Create(curve, 1.0, 1.0);

        Assert.Equal(1000 * Math.Pow(20, 5) / Math.Pow(10, 15), damage.FatigueDamage([(1000.0, 20 * MPa)]), 12);
        // The segments meet where the two lines cross: 10^((15 - 12) / 2) MPa.
        Assert.Equal(Math.Pow(10, (15 - 12) / 2.0) * MPa, ((ISnCurveComputeSpecification)curve).CS0, 1);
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
