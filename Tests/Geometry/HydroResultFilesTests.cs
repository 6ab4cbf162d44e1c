using System.Numerics;
using System.Text;
using GALDALOR.Sesam.Commons.IO;
using GALDALOR.Sesam.Commons.IO.Hydro;
using OBBEBEX.One.Geometry;
using Xunit;

namespace Tests.Geometry;

/// <summary>The hydrodynamic result files of 143: SIF cards written with SifFile, and the text files of panels and motions.</summary>
public class HydroResultFilesTests
{
    [Fact]
    public void HydrodynamicResultsReadFromSifTextWrittenBySifFile()
    {
        var sif = new SifFile();
        sif.Add(new SifCard("IDENT", 1, 1, 3, 0, 0, 7)); // not a hydrodynamic card: skipped with its continuation line
        sif.Add(new SifCard("WGLOBDEF", 1, 9.81, 1025, 1, 150));
        // Body condition 1: length, mass, areas, volume, centre of gravity, of buoyancy, result point, then the
        // input-to-global transform column by column (a shift of 10 along x).
        sif.Add(new SifCard("WBODY", 1, 1, 100, 5e6, 2000, 1500, 4878, 0, 0, -2, 0, 0, -5, 0, 0, 0,
            1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 10, 0, 0, 1));
        sif.Add(new SifCard("WBODCON", 1, 1, 7, 1, 1, 0, 0.5)); // body 7, one speed condition of 0.5
        // Result cases 1 and 2: heading 0 (type 1) at frequencies 0.5 and 1 (type 2).
        sif.Add(new SifCard("WDRESREF", 1, 1, 1, 2, 1, 1, 0, 2, 1, 0.5));
        sif.Add(new SifCard("WDRESREF", 1, 2, 1, 2, 1, 1, 0, 2, 2, 1.0));
        // Complex motions (real, imaginary) of surge to yaw.
        sif.Add(new SifCard("W1MOTION", 1, 1, 1, 1, 0, 0, 0, 0, 1.5, -0.5, 0, 0, 0, 0, 0, 0));
        sif.Add(new SifCard("W1MOTION", 1, 1, 2, 1, 0, 0, 0, 0, 0.8, 0, 0, 0, 0, 0, 0, 0));
        var addedMass = new double[36];
        addedMass[2 * 6 + 2] = 3e6; // heave-heave, column by column
        sif.Add(new SifCard("W1MATRIX", [1, 0, 1, 1, 1, 12, .. addedMass]));
        var text = new MemoryStream();
        using (var writer = new SifWriter(text))
            sif.Save(writer);

        var results = HydrodynamicResultsFile.Load(new MemoryStream(text.ToArray()));

        Assert.Equal((9.81, 1025.0, 150.0), (results.Gravity, results.FluidDensity, results.Depth));
        var body = Assert.Single(results.BodyConditions);
        Assert.Equal((7, 5e6, new Point3D(0, 0, -2)), (body.ExternalConditionReferenceNumber, body.TotalMass, body.CenterOfGravity));
        Assert.Equal(0, body.InputToGlobalTransformation.Transform(new Point3D(0, 0, 0)).CompareWithTolerance(new Point3D(10, 0, 0), 1e-12));
        Assert.Equal((ConditionType.Speed, 0.5), (body.ReferenceConditions[0].ConditionType, body.ReferenceConditions[0].ConditionValue));
        Assert.Equal([0.5, 1.0], results.WaveFrequencies);
        var heave = results.GetMotionResponse(0, 0.0, HydrodynamicResultsFile.Component.Heave);
        Assert.Equal([new Complex(1.5, -0.5), new Complex(0.8, 0)], heave.Select(r => r.Response));
        Assert.Equal(4 * Math.PI, heave[0].WavePeriod, 12);
        Assert.Equal(3e6, results.AddedMassMatrix[0, 0].Matrix[2, 2]);
        Assert.Null(results.AddedMassMatrix[0, 1]);
    }

    [Fact]
    public void MotionFileWrittenReadsBackItsTimeRecords()
    {
        var motions = new MotionFile { Title = "Heave decay" };
        motions.Records.Add(new MotionFile.TimeRecord([0, 0, 0, 1.25, 0, 0.01, 0, 0.5]));
        motions.Records.Add(new MotionFile.TimeRecord([0.5, 0, 0, -0.75, 0, -0.02, 0, -0.25]));
        var text = new MemoryStream();
        motions.Save(text);

        var read = new MotionFile();
        read.Load(new MemoryStream(text.ToArray()));

        Assert.Equal(("Heave decay", "t,d1,d2,d3,d4,d5,d6,wav"), (read.Title, read.Variables));
        Assert.Equal([(0.0, 1.25, 0.01, 0.5), (0.5, -0.75, -0.02, -0.25)],
            read.Records.Select(r => (r.Time, r.Heave, r.Pitch, r.WaveElevation)));
    }

    [Fact]
    public void PanelFilesReadTheirNodesElementsAndSheets()
    {
        // GEO: parts, nodes, elements, unused; each part's element range; the nodes; four node numbers per
        // element, a zero fourth making a triangle.
        var geo = new GeoFile();
        geo.Load(Text("1 5 2 0\n0 1\n0 0 0\n1 0 0\n1 1 0\n0 1 0\n2 0 0\n1 2 3 4\n2 5 3 0\n"));

        Assert.Equal(new Point3D(2, 0, 0), geo.Nodes[4]);
        var part = Assert.Single(geo.Parts);
        Assert.Equal([0, 1, 2, 3], part.QuadIndices);
        Assert.Equal([1, 4, 2], part.TriangleIndices);

        // Blank and whitespace-only lines between data lines are skipped.
        var spaced = new GeoFile();
        spaced.Load(Text("1 1 0 0\n\n0 0\n   \n1 2 3\n"));
        Assert.Equal(new Point3D(1, 2, 3), Assert.Single(spaced.Nodes));

        // SSG version 2: title; symmetry and free surface; sheets; translation, heel, trim, z rotation and
        // rotate-first; each sheet's panel rows, columns, KP, MP and its points column by column.
        var ssg = new SsgFile();
        ssg.Load(Text("version 2\nBarge\n0 'flat'\n1\n0 0 -5 0 2 0 T\n1 1 2 1\n0 0 0\n0 1 0\n1 0 0\n1 1 0\n"));

        Assert.Equal((2.0, "Barge", "flat"), (ssg.Version, ssg.Title, ssg.FreesurfaceType));
        Assert.Equal((new Vector3D(0, 0, -5), 2.0, true), (ssg.Translation, ssg.Trim, ssg.RotateFirst));
        var sheet = Assert.Single(ssg.Sheets);
        Assert.Equal((new Point3D(0, 1, 0), new Point3D(1, 0, 0)), (sheet.Positions[1, 0], sheet.Positions[0, 1]));
        Assert.Null(sheet.Validate());
    }

    private static MemoryStream Text(string text) => new(Encoding.ASCII.GetBytes(text));
}
