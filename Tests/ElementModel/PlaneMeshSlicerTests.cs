using GALDALOR.Sesam.Commons.ElementModel;
using OBBEBEX.One.Geometry;
using Xunit;

namespace Tests.ElementModel;

/// <summary>104's plane mesh slicer: the section curves where planes cut a quad mesh.</summary>
public class PlaneMeshSlicerTests
{
    [Fact]
    public void HalfBoxCutAcrossGivesItsSectionFromDeckCentreToKeel()
    {
        // Port half of a 10 m long box: bottom, side and deck quads.
        Point3D[] points = [new(0, 0, 0), new(10, 0, 0), new(10, -1, 0), new(0, -1, 0), new(0, -1, 1), new(10, -1, 1), new(10, 0, 1), new(0, 0, 1)];
        var mesh = new TriangularMesh3D(points, [], [[0, 1, 2, 3], [3, 2, 5, 4], [4, 5, 6, 7]]);
        var slicer = new PlaneMeshSlicer();

        Assert.Null(slicer.Execute(mesh, [new Plane(new Point3D(5, 0, 0), new Vector3D(1, 0, 0))]));

        var section = Assert.Single(slicer.Sections);
        // One chain from the deck centre round the deck edge and bilge to the keel, the points along straight runs dropped.
        Assert.Equal([new(5, 0, 1), new(5, -1, 1), new(5, -1, 0), new Point3D(5, 0, 0)], section);
    }

    [Fact]
    public void TransverseCutEndingOffTheCentrePlaneIsExtendedToItAtTheSameHeight()
    {
        // Bottom and side of a starboard box whose bottom stops 0.5 off the centre plane.
        Point3D[] points = [new(0, 0.5, 0), new(10, 0.5, 0), new(10, 1, 0), new(0, 1, 0), new(10, 1, 1), new(0, 1, 1)];
        var slicer = new PlaneMeshSlicer();
        slicer.Execute(new TriangularMesh3D(points, [], [[0, 1, 2, 3], [3, 2, 4, 5]]), [new Plane(new Point3D(5, 0, 0), new Vector3D(1, 0, 0))]);

        Assert.Equal([new(5, 1, 1), new(5, 1, 0), new Point3D(5, 0, 0)], Assert.Single(slicer.Sections));
    }

    [Fact]
    public void SternCutIsClosedAtItsPointNearestTheCentrePlane()
    {
        // Bow and side quads of a half hull; the deck-edge chain does not start at the bow.
        Point3D[] points = [new(1, 0, 0), new(3, -1, 0), new(11, -1, 0), new(1, 0, 1), new(3, -1, 1), new(11, -1, 1)];
        var slicer = new PlaneMeshSlicer();
        slicer.Execute(new TriangularMesh3D(points, [], [[0, 1, 4, 3], [1, 2, 5, 4]]), [new Plane(new Point3D(5, 0, 0), new Vector3D(1, 0, 0))], addBowSternCuts: true);

        var stern = slicer.Sections[^1];
        Assert.Equal((new Point3D(1, 0, 1), new Point3D(1, 0, 1)), (stern[0], stern[^1]));
    }

    [Fact]
    public void OctreeFindsTheNearestSegmentInTheOctantNextToTheQueryPoint()
    {
        // The query's own octant holds only a far segment; the nearest lies in the +x octant, 1.5 away, while octants 4 away are queued.
        var far = new IntersectionSegment(new(0.1, 4.8, 4.8), new(0.2, 4.8, 4.8));
        var near = new IntersectionSegment(new(5.5, 1, 1), new(5.6, 1, 1));
        var octree = new SpatialOctree();
        octree.SetElements([far, near], new Rect3D(0, 0, 0, 10, 10, 10));

        Assert.Equal([near, far], octree.QueryNearest(new Point3D(4, 1, 1)));
    }
}
