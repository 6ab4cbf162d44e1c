/*
 * Checks TetrahedronHelper on the unit corner tetrahedron, whose volume and Ixx carry a sign set
 * by the order of the corners.
 */
using GALDALOR.Sesam.Commons.Geometry.Evaluation;
using OBBEBEX.One.Geometry;
using Xunit;

namespace Tests.Geometry;

public class TetrahedronHelperTests
{
    [Fact]
    public void UnitCornerTetrahedronHasSignedVolumeAndInertiaOfItsCornerOrder()
    {
        Point3D p1 = new(0, 0, 0), p2 = new(1, 0, 0), p3 = new(0, 1, 0), p4 = new(0, 0, 1);

        Assert.Equal(-1.0 / 6, TetrahedronHelper.Volume(p1, p2, p3, p4), 12);
        // Swapping the first two corners flips the sign of the volume, -1/6 to 1/6.
        Assert.Equal(1.0 / 6, TetrahedronHelper.Volume(p2, p1, p3, p4), 12);
        Assert.Equal(-1.0 / 30, TetrahedronHelper.Ixx(p1, p2, p3, p4), 12);
        Assert.Equal(new Point3D(0.25, 0.25, 0.25), TetrahedronHelper.Midpoint(p1, p2, p3, p4));
    }
}
