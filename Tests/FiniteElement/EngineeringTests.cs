using MELVENIX.Sesam.Sif.Engineering;
using MELVENIX.Sesam.SifApi.AnalysisModel;
using MELVENIX.Sesam.SifApi.Core;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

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
    public void AZeroLengthEdgeOfAnOpenSectionIsSkipped()
    {
        const double b = 0.1, h = 0.2, t = 0.01;
        // The channel's last point given twice: its last edge has coinciding ends.
        var channel = PolygonGraph.FromSimplePolygon(
            [new Point(0, h / 2, b), new Point(0, h / 2, 0), new Point(0, -h / 2, 0), new Point(0, -h / 2, b), new Point(0, -h / 2, b)],
            [Thickness(t), Thickness(t), Thickness(t), Thickness(t)]);

        Assert.True(ShearCentreComputer.ComputeShearCenterUnified(channel, out var shearCentre, out _, out _, out _, out _, out _));

        Assert.Equal(-3 * b * b / (6 * b + h), shearCentre.Z, 3);
        Assert.Equal(0.0, shearCentre.Y, 6);
    }

    // A channel is symmetric about its z axis, so its product of inertia is zero: a tall one has its largest moment
    // about the z axis, one with wide flanges about the y axis. Both ways of finding the axes must pick that axis first.
    [Theory]
    [InlineData(0.1, 0.2, 0.0, 1.0)]
    [InlineData(0.3, 0.1, 1.0, 0.0)]
    public void BothWaysPickTheAxisOfTheLargestMomentFirstForASymmetricSection(double b, double h, double y, double z)
    {
        foreach (var stable in new[] { true, false })
        {
            Assert.True(Channel(b, h, 0.01).ComputeAreaCenterAndPrincipalAxesFullTensor(out _, out _, out var axis1, out _, out _,
                numericallyStable: stable));
            Assert.Equal(y, Math.Abs(axis1.Y), 9);
            Assert.Equal(z, Math.Abs(axis1.Z), 9);
        }
    }

    [Fact]
    public void AnEmptyCrossSectionIsRejected()
    {
        Assert.Throws<ArgumentException>(() => ShearCentreComputer.ComputeShearCenterUnified(new PolygonGraph(),
            out _, out _, out _, out _, out _, out _));
    }

    [Fact]
    public void ShellStressesAreAdaptedToTheElementCheck()
    {
        // Two result points on the lower surface, then the same two on the upper one: sx, sy, txy, txz, tyz.
        IEngineeringAdaptor Adaptor() => EngineeringAdaptorFactory.Create(SesamFiniteElementType.FQUS,
            [new([10, 1, 2, 4, 8]), new([20, 2, 3, 6, 10]), new([-10, -1, -2, 6, 12]), new([-20, -2, -3, 2, 2])],
            [new(RdstressCompRef.Sigxx), new(RdstressCompRef.Sigyy), new(RdstressCompRef.Tauxy), new(RdstressCompRef.Tauxz), new(RdstressCompRef.Tauyz)]);

        // Shear checks: both surfaces carry the mean transverse shear of their pair (the parabolic peak lies between them).
        var shear = Adaptor();
        shear.DoEngineeringAdaption(SesamFatigueElementCheck.MaxShear, SesamFatigueCheckPointSide.Lower, EngineeringAdaptions.CreateElementChecks);
        var results = ((IFiniteElementResultBase)shear).Results;
        Assert.Equal([10.0, 1, 2, 5, 10], results[0].ListA);
        Assert.Equal([-10.0, -1, -2, 5, 10], results[2].ListA);
        Assert.Equal([-20.0, -2, -3, 4, 6], results[3].ListA);

        // Normal-stress checks keep the plane stress state only.
        var plane = Adaptor();
        plane.DoEngineeringAdaption(SesamFatigueElementCheck.Biaxial, SesamFatigueCheckPointSide.Lower, EngineeringAdaptions.CreateElementChecks);
        Assert.All(((IFiniteElementResultBase)plane).Results, r => Assert.Equal(3, r.ListA.Length));
        Assert.Equal(3, ((IFiniteElementResultBase)plane).Components.Count);

        Assert.Throws<NotImplementedException>(() => Adaptor().DoEngineeringAdaption(SesamFatigueElementCheck.ShearXy,
            SesamFatigueCheckPointSide.Lower, EngineeringAdaptions.CreateElementChecks));
    }
}
