using GALDALOR.Sesam.Commons.ElementModel;
using GALDALOR.Sesam.Commons.IO;
using GALDALOR.Sesam.Commons.IO.NET;
using OBBEBEX.One.Geometry;
using Xunit;

namespace Tests.ElementModel;

/// <summary>104's super element slicer, its triangulation and FEM writer, over a model loaded through 152's SuperElementProvider.</summary>
public sealed class SuperElementSlicerTests : IDisposable
{
    private readonly string _folder = Directory.CreateTempSubdirectory("slicer").FullName;

    public void Dispose() => Directory.Delete(_folder, true);

    /// <summary>Two unit quad shells side by side (x 0..1 and 1..2), 10 mm thick.</summary>
    private SuperElement LoadStrip()
    {
        string path = Path.Combine(_folder, "stripT1.FEM");
        using (var w = new SifWriter(File.Create(path)))
        {
            w.WriteCard("IDENT", 1, 1, 3);
            for (int n = 1; n <= 6; n++)
            {
                w.WriteCard("GNODE", n, n, 6, 123456);
                w.WriteCard("GCOORD", n, (n - 1) % 3, (n - 1) / 3, 0);
            }

            w.WriteCard("GELMNT1", 1, 1, 24, 0, 1, 2, 5, 4);
            w.WriteCard("GELMNT1", 2, 2, 24, 0, 2, 3, 6, 5);
            w.WriteCard("GELREF1", 1, 1, 0, 0, 0, 0, 0, 0, 1, 0, 0, 0);
            w.WriteCard("GELREF1", 2, 1, 0, 0, 0, 0, 0, 0, 1, 0, 0, 0);
            w.WriteCard("GELTH", 1, 0.01, 5);
            w.WriteCard("MISOSEL", 1, 2.1e11, 0.3, 7850, 0, 1.2e-5);
        }

        return SuperElementModel.Load(new SuperElementProvider(path)).TopLevelSuperElement;
    }

    [Fact]
    public void StripSlicedThroughItsMiddleNodesTriangulatesAndWritesEachSideAsFemCards()
    {
        var plane = new Plane(new Point3D(1, 0, 0), new Vector3D(1, 0, 0));
        List<SuperElement> parts = SuperElementSlicer.Slice(LoadStrip(), [plane]);

        // Behind the plane the quad touching it is split into its two triangles; in front the other quad stays whole.
        Assert.Equal([(1, 2, 4), (2, 1, 4)], parts.Select(p => (p.TypeNumber, p.Elements.Count, p.Nodes.Count)));
        Assert.All(parts[0].NodePositions, p => Assert.InRange(p.X, 0, 1));
        Assert.All(parts[1].NodePositions, p => Assert.InRange(p.X, 1, 2));
        Assert.Equal([3, 3], parts[0].Elements.Select(e => e.Nodes.Length));

        var triangulated = parts[0].Triangulate(1);
        Assert.Equal(1, triangulated.Triangulations.Values.Sum(m => m.GetArea()), 9);

        string path = Path.Combine(_folder, "partT1.FEM");
        using (var w = new SifWriter(File.Create(path)))
            SuperElementWriter.Write(parts[0], w, "Aft of x = 1");
        SifFile file;
        using (var stream = File.OpenRead(path))
            file = SifFile.Load(stream);

        Assert.Equal("Aft of x = 1", ((SifTextCard)file.GetCards("TEXT")[0]).Text);
        Assert.Equal(4, file.GetCards("GCOORD").Count);
        Assert.Equal([25, 25], file.GetCards("GELMNT1").Select(c => (int)c[2]));
        Assert.Equal(0.01, file.GetCards("GELTH").Single()[1]);
        // E, nu, G = E / (2 (1 + nu)) to the nine digits written, density and thermal expansion of material 1.
        Assert.Equal([2.1e11, 0.3, 8.07692308e10, 7850, 1.2e-5], file.GetCards("MPROP").Select(c => c[2]));

        // The written cards load back as the part's model.
        var reloaded = SuperElementModel.Load(new SuperElementProvider(path)).TopLevelSuperElement;
        Assert.Equal(parts[0].NodePositions, reloaded.NodePositions);
        Assert.Equal([0.01, 0.01], reloaded.Elements.Select(e => e.Thickness.Value));
    }

    [Fact]
    public void StripSlicedThroughTheMiddleOfAQuadCutsItsTrianglesSoNoAreaIsLost()
    {
        List<SuperElement> parts = SuperElementSlicer.Slice(LoadStrip(), [new Plane(new Point3D(0.5, 0, 0), new Vector3D(1, 0, 0))]);

        // In front: the other quad whole and the cut quad's part of x 0.5..1; behind, the rest of the cut quad.
        Assert.Equal([1.5, 0.5], parts.Select(p => Math.Round(p.Triangulate(1).Triangulations.Values.Sum(m => m.GetArea()), 9)));
        Assert.All(parts[0].NodePositions, p => Assert.InRange(p.X, 0.5, 2));
        Assert.All(parts[1].NodePositions, p => Assert.InRange(p.X, 0, 0.5));
    }

    [Fact]
    public void IntersectionIsThePartInFrontOfEveryPlaneAndPlanesMissingTheModelAreRefused()
    {
        SuperElement strip = LoadStrip();
        var front = SuperElementSlicer.SliceToIntersection(strip, [new Plane(new Point3D(1, 0, 0), new Vector3D(1, 0, 0))], 7);
        Assert.Equal((7, 1, 24), (front.TypeNumber, front.Elements.Count, front.Elements[0].ElementType));

        var ex = Assert.Throws<InvalidOperationException>(() =>
            SuperElementSlicer.SliceToIntersection(strip, [new Plane(new Point3D(5, 0, 0), new Vector3D(1, 0, 0))]));
        Assert.Contains("do not intersect", ex.Message);
    }
}
