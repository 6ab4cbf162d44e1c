/*
 * Parses a comma-separated position whose coordinates have different length units through a
 * workspace's unit provider, then checks the metre values and the metre formatting.
 */
using GALDALOR.Sesam.Commons.Quantities;
using Xunit;

namespace Tests.Quantities;

[Collection("UnitProvider.Default")]
public class Position3DTests
{
    [Fact]
    public void ParsesCoordinatesInTheirUnitsAndFormatsThemInMetres()
    {
        var units = new GALDALOR.Sesam.Commons.ConceptCore.Workspace().GetUnitProvider();
        var position = Position3D.Parse("1 m, 200 mm, 1 ft", units);

        // 200 mm is 0.2 m, and 1 ft is 0.3048 m.
        Assert.Equal(0.2, position.Y.Value, 12);
        Assert.Equal(0.3048, position.Z.Value, 12);
        Assert.Equal("1 m, 0.2 m, 0.3048 m", position.ToString(null, units));
    }
}
