using MELVENIX.Sesam.Wind.FrameworkLisReader;

namespace Tests.Wind;

/// <summary>
/// Job 5 of the wind back end: the fatigue check positions of a Framework listing read into the
/// fatigue results model.
/// </summary>
public class DamageResultsTests : IDisposable
{
    private readonly string folder = Directory.CreateTempSubdirectory("wind-damage").FullName;

    public void Dispose() => Directory.Delete(folder, true);

    [Fact]
    public void TheCheckPositionsOfAFrameworkListingBecomeBeamsJointsAndPositions()
    {
        var lis = Path.Combine(folder, "FRAMEWORK.LIS");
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
}

/// <summary>
/// Job 5 of the wind back end: the ULS member check results of a load case read from the HDF5 file the
/// code check writes.
/// </summary>
public class UlsHdf5ResultsTests : IDisposable
{
    private readonly string folder = Directory.CreateTempSubdirectory("wind-uls").FullName;

    public void Dispose() => Directory.Delete(folder, true);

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
        new PureHDF.H5File { ["MemberCheck"] = new PureHDF.H5Group { ["Results"] = new PureHDF.H5Dataset(rows) } }.Write(file);
        var messages = new System.Collections.Concurrent.ConcurrentBag<string>();
        var combination = new SesamWindModel.SesamWindExtensionSetUpWaveWindCombination { Name = "DLC1", UniqueId = "u1", LoadFactorEnvironment = 1 };

        var results = MELVENIX.Sesam.Wind.DamageResults.Hdf5.UlsHdf5ResultsReader.GetUlsMemberCheckResultsFromHdf5File(file, "DLC1", combination, messages, 1, 1, 1);

        Assert.Empty(messages);
        var m1 = Assert.Single(results, r => r.Member == "M1");
        Assert.Equal(0.9, m1.MaximumUlsOfRuns.UtilizationFactor);
        Assert.Equal(2, m1.MaximumUlsOfRuns.LoadCase);
        Assert.Equal(0.3, Assert.Single(results, r => r.Member == "M2").MaximumUlsOfRuns.UtilizationFactor);
    }
}
