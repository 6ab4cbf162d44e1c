using MELVENIX.Sesam.Sif.Engineering;
using MELVENIX.Sesam.SifApi.Core;

namespace Tests.FiniteElement;

public class EngineeringTests
{
    private static ContourThickness Thickness(double t) => new() { ThicknessAtBeg = t, ThicknessAtEnd = t };

    // Thin-walled channel in the y-z plane: web on z = 0 from y = -h/2 to h/2, flanges of width b towards +z.
    private static PolygonGraph Channel(double b, double h, double t) => PolygonGraph.FromSimplePolygon(
        [new Point(0, h / 2, b), new Point(0, h / 2, 0), new Point(0, -h / 2, 0), new Point(0, -h / 2, b)],
        [Thickness(t), Thickness(t), Thickness(t)]);

    [Fact]
    public void ChannelShearCentreLiesBehindTheWebByTheThinWalledFormula()
    {
        const double b = 0.1, h = 0.2, t = 0.01;

        Assert.True(ShearCentreComputer.ComputeShearCenterUnified(Channel(b, h, t), out var shearCentre, out var areaCentre,
            out _, out _, out _, out var isCollinear));

        Assert.False(isCollinear);
        // Centroid b^2 / (2b + h) towards the flanges; shear centre 3 b^2 / (6b + h) on the other side of the web.
        Assert.Equal(b * b / (2 * b + h), areaCentre.Z, 6);
        Assert.Equal(0.0, areaCentre.Y, 9);
        Assert.Equal(-3 * b * b / (6 * b + h), shearCentre.Z, 3);
        Assert.Equal(0.0, shearCentre.Y, 6);
    }

    [Fact]
    public void AnEmptyCrossSectionIsRejected()
    {
        Assert.Throws<ArgumentException>(() => ShearCentreComputer.ComputeShearCenterUnified(new PolygonGraph(),
            out _, out _, out _, out _, out _, out _));
    }
}
