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
