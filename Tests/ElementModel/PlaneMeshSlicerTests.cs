using GALDALOR.Sesam.Commons.ElementModel;
using OBBEBEX.One.Geometry;
using Xunit;

namespace Tests.ElementModel;

/// <summary>104's plane mesh slicer: the section curves where planes cut a quad mesh (issue 10, job 4).</summary>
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
}
