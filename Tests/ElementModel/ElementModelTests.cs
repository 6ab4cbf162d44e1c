/*
 * Tests load super element models from FEM card files written to a temporary folder, then check
 * what the loaded model reports. WriteModel builds a two-level model: a top-level beam holding a
 * unit plate panel, placed twice by hierarchy transforms. Tests use it to check placement, points,
 * bounding box, mass, centre of gravity, mirroring, the wind helpers' beam counts and the
 * reporting of bad element cards. A separate cube file checks triangulated volume and scaling.
 */
using GALDALOR.Sesam.Commons.ElementModel;
using GALDALOR.Sesam.Commons.IO.NET;
using MELVENIX.Sesam.Wind.Helpers.FEMFile;
using OBBEBEX.One.Geometry;
using Xunit;
using static Tests.SifText;

namespace Tests.ElementModel;

/// <summary>104's super element model loaded from FEM files through 152's SuperElementProvider.</summary>
public sealed class ElementModelTests : IDisposable
{
    /// <summary>
    /// xUnit makes a new instance for each test, and each instance gets a uniquely named folder, so
    /// one test never sees another's FEM files; Dispose deletes the folder with everything in it.
    /// </summary>
    private readonly string _folder = Directory.CreateTempSubdirectory("elementmodel").FullName;

    public void Dispose() => Directory.Delete(_folder, true);

    /// <summary>
    /// The identity matrix as 16 values with the offset in entries 12 to 14, the layout the
    /// HSUPTRAN cards carry after their two leading numbers.
    /// </summary>
    private static double[] Translation(double x, double y, double z) => [1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, x, y, z, 1];

    /// <summary>
    /// Top level T1 (a beam) holding the plate panel T2 twice: moved by (10,0,0) and by (0,20,0).
    /// </summary>
    private string WriteModel(string panelElements = null)
    {
        File.WriteAllText(Path.Combine(_folder, "modelT1.FEM"),
            Card("IDENT", 1, 1, 3) +
            Card("HIERARCH", 9, 1, 1, 1, 1, 0, 0, 2, 2, 3) +
            Card("HIERARCH", 7, 2, 2, 1, 2, 1, 1) +
            Card("HIERARCH", 7, 3, 2, 1, 2, 2, 1) +
            Card("HSUPTRAN", [18, 1, .. Translation(10, 0, 0)]) +
            Card("HSUPTRAN", [18, 2, .. Translation(0, 20, 0)]) +
            Card("GNODE", 1, 1, 6, 123456) + Card("GNODE", 2, 2, 6, 123456) +
            Card("GCOORD", 1, 0, 0, 0) + Card("GCOORD", 2, 0, 0, 5) +
            Card("GELMNT1", 1, 1, 15, 0, 1, 2) +
            Card("MISOSEL", 1, 2.1e11, 0.3, 7850, 0, 0, 0, 3.55e8));
        // The panel is a 1 m square of four nodes carrying a 0.01 thick quad shell numbered 101,
        // unless panelElements replaces that element card; the TDLOAD card names load case 1 with
        // the text line that follows it.
        File.WriteAllText(Path.Combine(_folder, "modelT2.FEM"),
            Card("IDENT", 1, 2, 3) +
            Card("GNODE", 11, 1, 6, 123456) + Card("GNODE", 12, 2, 6, 123456) +
            Card("GNODE", 13, 3, 6, 123456) + Card("GNODE", 14, 4, 6, 123456) +
            Card("GCOORD", 1, 0, 0, 0) + Card("GCOORD", 2, 1, 0, 0) + Card("GCOORD", 3, 1, 1, 0) + Card("GCOORD", 4, 0, 1, 0) +
            (panelElements ?? Card("GELMNT1", 101, 1, 24, 0, 1, 2, 3, 4)) +
            Card("GELREF1", 1, 1, 0, 0, 0, 0, 0, 0, 1, 0, 0, 0) +
            Card("GELTH", 1, 0.01, 5) +
            Card("MISOSEL", 1, 2.1e11, 0.3, 7850, 0, 0, 0, 3.55e8) +
            Card("TDLOAD", 4, 1, 104, 0) + "        Wave load\n");
        // Only the top-level path is returned, and the provider is expected to find modelT2.FEM
        // beside it in the same folder.
        return Path.Combine(_folder, "modelT1.FEM");
    }

    [Fact]
    public void LoadsTwoLevelModelAndPlacesEachPanelByItsHierarchyTransform()
    {
        // Records the super element type in load order, so the assertion below checks that the top
        // level loads before the panel.
        var loading = new List<int>();
        var model = SuperElementModel.Load(new SuperElementProvider(WriteModel()),
            new SuperElementModel.LoadingOptions { ElementLoading = (s, e) => loading.Add(e.SuperElementType) });

        Assert.Equal([1, 2], loading);
        Assert.Equal(1, model.TopLevelSuperElement.TypeNumber);
        Assert.Equal(2, model.Root.Nodes.Count);
        Assert.Equal("Wave load", model.GetLoadCaseName(1));

        var plates = new List<Point3D[]>();
        // Each plate comes with the transform of its placement: local corner 2 at (1,1,0), moved
        // by (10,0,0) or (0,20,0), gives the two corners asserted below.
        model.TraverseElements<Plate>((p, m) => plates.Add(p.GetPoints().Select(m.Transform).ToArray()));
        Assert.Equal(2, plates.Count);
        Assert.Contains(plates, p => p[2] == new Point3D(11, 1, 0));
        Assert.Contains(plates, p => p[2] == new Point3D(1, 21, 0));
        // Two beam nodes plus four corners for each of the two placed panels make 10.
        Assert.Equal(10, model.GetAllPoints().Count);

        var panel = (Plate)model.SuperElements[2].Elements.Single();
        Assert.Equal((101, 7850.0, 0.01), (panel.Number, panel.Material.Density, panel.Thickness.Value));
        // The quad 0-1-2-3 is split along its diagonal 1-3 into two triangles.
        Assert.Equal([0, 1, 3, 3, 1, 2], panel.GetTriangles(1));

        // Box over both placed panels and the beam (0..11, 0..21, 0..5).
        var box = model.GetBoundingBox();
        Assert.Equal((0, 0, 0, 11, 21, 5), (box.X, box.Y, box.Z, box.Width, box.Height, box.Depth));

        // Shell mass 7850 * 0.01 * 1 m2 per placed panel, centred between the two panels.
        var mass = model.GetMassMatrix();
        // Each placed panel weighs 7850 × 0.01 × 1 = 78.5, so the two make 157 and the beam adds
        // nothing to the expected mass.
        Assert.Equal(157, mass.Mass, 6);
        var cog = mass.CalculateCenterOfGravity();
        // The panel centres (10.5, 0.5) and (0.5, 20.5) carry equal mass, so the centre of gravity
        // is their mean.
        Assert.Equal((5.5, 10.5), (Math.Round(cog.X, 6), Math.Round(cog.Y, 6)));

        // Mirrored about the plane x = 2 through the top-level base origin: the placed corners (11,1,0) and (1,21,0) go to x = -7 and 3.
        model.TopLevelSuperElement.BaseCoordinateSystem = Matrix3D.CreateTranslation(new Vector3D(2, 0, 0));
        var mirrored = new List<Point3D>();
        // Each T2 placement is collected twice, once as placed and once mirrored, giving four
        // points; sorting by Y then X fixes their order for the comparison.
        model.TraverseSuperElements(true, false, Vector3D.Zero, (n, se, m) => { if (se.TypeNumber == 2) mirrored.Add(m.Transform(new Point3D(1, 1, 0))); });
        Assert.Equal([new(-7, 1, 0), new(11, 1, 0), new(1, 21, 0), new(3, 21, 0)], mirrored.OrderBy(p => p.Y).ThenBy(p => p.X));
    }

    [Fact]
    public void ClosedPlateModelTriangulatesToItsEnclosedVolume()
    {
        // A unit cube of six quad shells (FQUS), each numbered outward; no hierarchy, so the file is the model.
        string cube = string.Concat(Enumerable.Range(1, 8).Select(n => Card("GNODE", n, n, 6, 123456) +
            Card("GCOORD", n, (n - 1) % 4 is 1 or 2 ? 1 : 0, (n - 1) % 4 >= 2 ? 1 : 0, n > 4 ? 1 : 0)));
        // Each face lists its nodes counterclockwise seen from outside; for the bottom face
        // 1-4-3-2, the cross product (0,1,0) × (1,1,0) is (0,0,−1), pointing out of the cube.
        int[][] faces = [[1, 4, 3, 2], [5, 6, 7, 8], [1, 2, 6, 5], [4, 8, 7, 3], [1, 5, 8, 4], [2, 3, 7, 6]];
        // The element number and the second field both take the face index plus one; type 24 is
        // the same shell type the panel uses.
        cube += string.Concat(faces.Select((f, i) => Card("GELMNT1", [i + 1, i + 1, 24, 0, .. f.Select(n => (double)n)])));
        File.WriteAllText(Path.Combine(_folder, "cubeT1.FEM"), Card("IDENT", 1, 1, 3) + cube);

        var model = SuperElementModel.Load(new SuperElementProvider(Path.Combine(_folder, "cubeT1.FEM")));
        var triangulated = model.Triangulate();

        Assert.Equal(6, triangulated.Triangulations.Count);
        Assert.Equal(1, triangulated.GetVolume(), 9);
        // Lengths doubled: eight times the volume.
        model.Scale(2, 1);
        Assert.Equal(8, model.Triangulate().GetVolume(), 9);
    }

    [Fact]
    public void WindHelpersCountTheTopLevelBeamsAndThoseBetweenMudLineAndSeaLevel()
    {
        string path = WriteModel();
        // The beam runs from z = 0 to z = 5: the sea level (mud line -30 plus depth 30) counts, the mud line does not.
        Assert.Equal((1, 2), (Beams.GetNumberOfElementsInModel(path), Beams.GetNumberOfNodes(path)));
        Assert.Equal(1, Beams.GetNumberOfElementsBetweenSeaLevelAndMudLine(path, -30, 30));
        // With the mud line at 0 and a depth of 4, the sea level is 4; the beam's lower end lies
        // on the mud line, so it is not counted.
        Assert.Equal(0, Beams.GetNumberOfElementsBetweenSeaLevelAndMudLine(path, 0, 4));
    }

    [Fact]
    public void ElementOnAMissingNodeIsReportedAndSkippedOrStopsTheLoad()
    {
        // Element 101 refers to node 9, which the panel file lacks, and element 102 has type 20,
        // so both element cards are bad.
        string path = WriteModel(Card("GELMNT1", 101, 1, 24, 0, 1, 2, 3, 9) + Card("GELMNT1", 102, 2, 20, 0, 1, 2, 3, 4));
        var errors = new List<ErrorArgs>();
        var model = SuperElementModel.Load(new SuperElementProvider(path), errorHandler: (s, e) => errors.Add(e));

        Assert.Empty(model.SuperElements[2].Elements);
        // Both element cards are reported in file order, followed by the GELREF1 card, and the
        // panel keeps no element.
        Assert.Equal(["GELMNT1", "GELMNT1", "GELREF1"], errors.Select(e => e.Card.Ident));
        Assert.Contains("unsupported element type 20", errors[1].Message);

        // With throwExceptionOnError the same errors stop the load with an exception, and a null
        // provider is rejected outright.
        Assert.Throws<ElementModelException>(() => SuperElementModel.Load(new SuperElementProvider(path), throwExceptionOnError: true));
        Assert.Throws<ArgumentException>(() => SuperElementModel.Load(null, new SuperElementModel.LoadingOptions()));
    }
}
