/*
 * Exercises the readers that turn the result files of a wind analysis into result models: a
 * Framework listing of fatigue check positions, SIF fatigue cards, fixed-width member and punch
 * check listings, and an HDF5 table of ULS member checks. It also covers the merge of ULS rows and
 * a subtraction helper. Each test class writes its input into its own temporary folder, calls one
 * static reader on that input and compares the model it returns. Dispose deletes the folder and
 * everything in it.
 */
using MELVENIX.Sesam.Wind.DamageResults;
using MELVENIX.Sesam.Wind.FrameworkLisReader;

namespace Tests.Wind;

/// <summary>
/// The wind back end: the fatigue check positions of a Framework listing read into the
/// fatigue results model.
/// </summary>
public class DamageResultsTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance for each test, so each test gets a fresh folder and sees no
    /// other test's files.
    /// </summary>
    private readonly string folder = Directory.CreateTempSubdirectory("wind-damage").FullName;

    public void Dispose() => Directory.Delete(folder, true);

    [Fact]
    public void TheCheckPositionsOfAFrameworkListingBecomeBeamsJointsAndPositions()
    {
        var lis = Path.Combine(folder, "FRAMEWORK.LIS");
        // Both rows have member M1 and joint J1 and differ only in position, 0.0 and 0.5. They
        // must fold into one beam with one joint that holds both positions in file order.
        File.WriteAllLines(lis, new[]
        {
            "  FATIGUE CHECK POSITIONS",
            " Member   Joint/Po SecTy PositionName          Position",
            " -------- -------- ----- --------------------- --------",
            "M1        J1       PIPE  Brace end            - 0.0",
            "M1        J1       PIPE  Brace middle         - 0.5",
            "",
        });

        var results = FatigueCheckPositionsReader.GetBeamsWithCorrectPositions(lis);

        var beam = Assert.Single(results.Beam);
        Assert.Equal("M1", beam.ElementName);
        var joint = Assert.Single(beam.Joint);
        Assert.Equal("J1", joint.JointName);
        Assert.Equal(new[] { 0.0, 0.5 }, joint.Position.Select(p => p.RelativePositionAlongElement));
        Assert.Equal(new[] { "Brace end", "Brace middle" }, joint.Position.Select(p => p.SideDescription));
    }

    [Fact]
    public void AFatigueCardReadsItsPositionsPastAllParameterPairs()
    {
        // Two parameter pairs, the safety factor first; then one position 4 with hotspot 7.
        var card = new[] { 1, 0, 0, 0, 0, 0, 0, 1, 2, 5, 1, 3, 0, 4, 1, 0, 1, 7, 2e-5, 0 };
        // Starts false, so the assertion after the call shows that the reader switched it on for
        // this card.
        var safetyFactorIsInUse = false;

        var position = Assert.Single(DamageResultsManager.GenerateFatigueDamageResult(card, 0.5,
            new EnvironmentData(10, 0, 0, "2", "6", 1, "DLC1", "u1"), ref safetyFactorIsInUse));

        Assert.True(safetyFactorIsInUse);
        Assert.Equal(4, position.PositionNr);
        var hotspot = Assert.Single(position.Hotspot);
        Assert.Equal(7, hotspot.HotSpot);
        // The card stores 2e-5 and the result is 1e-5, half of it, which matches the 0.5 passed to
        // the call; the comparison is to 12 decimal places.
        Assert.Equal(1e-5, hotspot.DamageSum, 12);
    }

    [Fact]
    public void ANewerFormatResultFilePairsEachJointWithItsOwnPosition()
    {
        // Part P1 on mother beam MB1 with the joints J1 and J2; the card holds position 1 (damage 2e-5) and 2 (4e-5).
        File.WriteAllText(Path.Combine(folder, "R1.SIF"), SifText.Card("IDENT", 1, 1, 3, 0) +
            SifText.Card("RVFATDAM", 22, 1, 1, 0, 0, 0, 0, 2, 0, 1, 1, 0, 1, 7, 2e-5, 0, 2, 1, 0, 1, 7, 4e-5, 0) +
            SifText.Card("TDFATDAM", 4, 1, 104, 0) + "        P1\n        MB1\n        J1~a\n        J2~b\n" +
            SifText.Card("RDFATDMG", 1, 1) + SifText.Card("IEND", 0, 0, 0, 0));
        var results = new SesamWindFatigueResults.SesamWindFatigueResults();

        DamageResultsManager.ReadResults(folder, "R1.SIF", 1, new EnvironmentData(10, 0, 0, "2", "6", 1, "DLC1", "u1"),
            new SesamWindFatigueResults.SesamWindFatigueResults(), out _, ref results);

        var joints = Assert.Single(results.Beam).Joint;
        // J1 pairs with position 1 and J2 with position 2, following the order of the joint names
        // in the TDFATDAM text and of the positions in the card.
        Assert.Equal(new[] { ("J1", 1), ("J2", 2) }, joints.Select(j => (j.JointName, Assert.Single(j.Position).PositionNr)));
    }

    [Fact]
    public void ACheckRowWithAnUnreadableUtilizationLeavesTheLaterRowsAligned()
    {
        // Builds a fixed-width row with the load case left-aligned in two 8-wide columns and the
        // utilization in an 8-wide field. The row is padded with x to 70 characters, so every line
        // has the same length as the filler.
        static string Row(string loadCase, string utilization) =>
            $" M1       {loadCase,-8} {loadCase,-8} S1  P1       OK       {utilization,-8}".PadRight(70, 'x');
        var filler = new string('x', 70);
        var file = Path.Combine(folder, "check.lis");
        // The first row's utilization, abc, cannot be parsed, and each row is followed by filler
        // lines. Both parsers must still return exactly one result: the 0.5 of the second row.
        File.WriteAllLines(file, new[] { Row("1", "abc"), filler, Row("2", "0.5"), filler, filler });

        Assert.Equal(0.5, Assert.Single(MemberCheckFileParser.Parse(file)).UtilizationFactor);
        Assert.Equal(0.5, Assert.Single(PunchCheckFileParser.Parse(file)).UtilizationFactor);
    }

    [Fact]
    public void MergingUlsRowsKeepsMembersFoundOnlyInTheLaterList()
    {
        UlsResultsTableRow Row(string member) => new() { Member = member, Joint = "J1", AllResults = new(),
            MaximumUlsOfRuns = new UlsResultsSingleResult { UtilizationFactor = 0.5 } };
        var first = new List<UlsResultsTableRow> { Row("M1") };

        // MergeLists changes first in place. M1, present in both lists, stays once, and M2, found
        // only in the second list, is appended after it.
        UlsDam.MergeLists(first, new List<UlsResultsTableRow> { Row("M1"), Row("M2") });

        Assert.Equal(new[] { "M1", "M2" }, first.Select(r => r.Member));
    }

    [Fact]
    public void SubtractingValuesWithMoreThanFifteenDecimalsDoesNotThrow()
    {
        // 1e-20 minus 0, a value with twenty decimals, must come back unchanged.
        Assert.Equal(1e-20, MathBasics.DoubleSubtract(1e-20, 0));
    }
}

/// <summary>
/// The wind back end: the ULS member check results of a load case read from the HDF5 file the
/// code check writes.
/// </summary>
public class UlsHdf5ResultsTests : IDisposable
{
    private readonly string folder = Directory.CreateTempSubdirectory("wind-uls").FullName;

    public void Dispose() => Directory.Delete(folder, true);

    /// <summary>
    /// Row layout of the written dataset. Its field names and their order form the columns of the
    /// compound table the reader gets.
    /// </summary>
    private struct MemberCheck
    {
        public string Member;
        public string LoadCase;
        public int ipos;
        public double relpos;
        public double UmAxial;
        public double UmShear;
    }

    [Fact]
    public void EachMemberGetsItsGoverningUtilizationOverPositionsAndLoadCases()
    {
        var file = Path.Combine(folder, "R1_MCHK1.h5");
        var rows = new[]
        {
            new MemberCheck { Member = "M1", LoadCase = "LC1", ipos = 1, relpos = 0, UmAxial = 0.4, UmShear = 0.1 },
            new MemberCheck { Member = "M1", LoadCase = "LC2", ipos = 2, relpos = 1, UmAxial = 0.2, UmShear = 0.9 },
            new MemberCheck { Member = "M2", LoadCase = "LC1", ipos = 1, relpos = 0, UmAxial = 0.3, UmShear = 0.2 },
        };
        // The rows are written as the dataset MemberCheck/Results inside R1_MCHK1.h5.
        new PureHDF.H5File { ["MemberCheck"] = new PureHDF.H5Group { ["Results"] = new PureHDF.H5Dataset(rows) } }.Write(file);
        var messages = new System.Collections.Concurrent.ConcurrentBag<string>();
        var combination = new SesamWindModel.SesamWindExtensionSetUpWaveWindCombination { Name = "DLC1", UniqueId = "u1", LoadFactorEnvironment = 1 };

        var results = MELVENIX.Sesam.Wind.DamageResults.Hdf5.UlsHdf5ResultsReader.GetUlsMemberCheckResultsFromHdf5File(file, "DLC1", combination, messages, 1, 1, 1);

        Assert.Empty(messages);
        // M1 is governed by UmShear 0.9 of its LC2 row, above the 0.4 and 0.1 of LC1, and the test
        // expects load case 2 with that value. M2 has one row, whose larger component is 0.3.
        var m1 = Assert.Single(results, r => r.Member == "M1");
        Assert.Equal(0.9, m1.MaximumUlsOfRuns.UtilizationFactor);
        Assert.Equal(2, m1.MaximumUlsOfRuns.LoadCase);
        Assert.Equal(0.3, Assert.Single(results, r => r.Member == "M2").MaximumUlsOfRuns.UtilizationFactor);
    }
}
