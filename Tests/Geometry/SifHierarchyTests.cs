/*
 * Writes SIF cards for two hierarchy levels and a transform, reads them back as a SifFile, builds
 * the hierarchy from it and checks the child's type and its transform both ways.
 */
using GALDALOR.Sesam.Commons.IO;
using OBBEBEX.One.Geometry;
using Xunit;

namespace Tests.Geometry;

public class SifHierarchyTests
{
    [Fact]
    public void HierarchyFromWrittenSifPlacesChildByItsTransformCard()
    {
        var stream = new MemoryStream();
        // The writer is disposed at the end of the block, before the stream's bytes are copied for
        // reading.
        using (var writer = new SifWriter(stream))
        {
            writer.WriteCard("IDENT", 3, 1, 3);
            writer.WriteCard("HIERARCH", 9, 1, 100, 0, 0, 0, 0, 0, 1);
            writer.WriteCard("HIERARCH", 9, 2, 7, 0, 0, 5, 1, 0, 1);
            // A quarter turn about Z, then a shift by (10, 0, 0): the 4x4 matrix column by column.
            writer.WriteCard("HSUPTRAN", 18, 5, 0, 1, 0, 0, -1, 0, 0, 0, 0, 0, 1, 0, 10, 0, 0, 1);
        }

        var file = SifFile.Load(new MemoryStream(stream.ToArray()));
        var root = SifHierarchy.Load(file);

        var child = Assert.Single(root.Children);
        Assert.Equal(7, child.SuperElementType);
        // The quarter turn takes (1, 0, 0) to (0, 1, 0), and the shift then gives (10, 1, 0).
        Assert.Equal(0, child.Transform.Transform(new Point3D(1, 0, 0)).CompareWithTolerance(new Point3D(10, 1, 0), 1e-12));
        // InverseTransform undoes both steps, taking (10, 1, 0) back to (1, 0, 0).
        Assert.Equal(0, child.InverseTransform.Transform(new Point3D(10, 1, 0)).CompareWithTolerance(new Point3D(1, 0, 0), 1e-12));
    }
}
