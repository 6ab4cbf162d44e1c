/*
 * Builds a section model in memory, writes it through PlnFileWriter into a MemoryStream, rewinds
 * and loads it back with SectionModel.Load, then compares names, patches, orientations, points and
 * a bounding box. A second test clones a model and changes only the clone, and a theory feeds
 * hand-written PLN text whose contents disagree with its own counts. The write, flush, rewind,
 * read order in the first test matters, since the reader starts wherever the stream was left.
 */
using GALDALOR.Sesam.Commons.ElementModel;
using OBBEBEX.One.Geometry;
using Xunit;

namespace Tests.ElementModel;

/// <summary>104's section model written by PlnFileWriter and loaded back through SectionModel.Load, and cloned.</summary>
public class SectionModelTests
{
    [Fact]
    public void SectionModelWrittenAsPlnLoadsBackWithPatchesSectionsAndPoints()
    {
        // These four values are the ones the reloaded model must return at the first assertion, so
        // ApX, FpX and the symmetry flag all survive the file.
        var model = new SectionModel("Hull", -2.5, 120, isSymmetric: false);
        var patch = new SectionPatch("Side", SectionOrientation.PartiallyWetStarboardSide);
        var frame = new Section("Frame 10");
        frame.AddPoint(new Point3D(10, 0, -8));
        frame.AddPoint(new Point3D(10, 6.12345, 0));
        patch.AddSection(frame);
        model.AddSectionPatch(patch);
        // A patch with no sections: it must come back with a count of zero and still after Side.
        model.AddSectionPatch(new SectionPatch("Deck", SectionOrientation.TotallyDry));

        var stream = new MemoryStream();
        var writer = new PlnFileWriter(stream);
        writer.WritePln(model);
        // The writer may still hold buffered text, so it is flushed before the stream is read.
        writer.Flush();
        // Writing leaves the stream at its end; the reader needs it back at the first byte.
        stream.Position = 0;
        var read = SectionModel.Load(new PlnFileReader(stream));

        Assert.Equal(("Hull", -2.5, 120.0, false), (read.Name, read.ApX, read.FpX, read.IsSymmetric));
        Assert.Equal([("Side", SectionOrientation.PartiallyWetStarboardSide, 1), ("Deck", SectionOrientation.TotallyDry, 0)],
            read.SectionPatches.Select(p => (p.Name, p.Orientation, p.Sections.Count)));
        // The writer keeps three decimals.
        Assert.Equal([new Point3D(10, 0, -8), new Point3D(10, 6.123, 0)], read.SectionPatches[0].Sections[0].Points);
        // The box spans the patch's two points: x 10..10 gives width 0, y 0..6.123 gives height
        // 6.123, z -8..0 gives depth 8, which is rounded before comparing.
        var box = read.SectionPatches[0].GetBoundingBox();
        Assert.Equal((10, 0, -8, 0, 6.123, 8), (box.X, box.Y, box.Z, box.Width, box.Height, Math.Round(box.Depth, 9)));
    }

    [Fact]
    public void ClonedModelKeepsItsOwnSections()
    {
        var model = new SectionModel("Hull", 0, 0);
        var patch = new SectionPatch("Side");
        patch.AddSection(new Section("Frame 10"));
        model.AddSectionPatch(patch);

        ((SectionModel)model.Clone()).SectionPatches[0].Sections[0].AddPoint(new Point3D(10, 0, -8));

        // The original section still has no points, so the clone holds its own section objects
        // rather than sharing them.
        Assert.Empty(patch.Sections[0].Points);
    }

    /// <summary>
    /// Each text stops short of what its counts promise; Load must throw InvalidDataException
    /// instead of returning a partial model.
    /// </summary>
    [Theory]
    [InlineData("Hull\n2\n1\n0\n0 100\n")] // two patches, one orientation
    [InlineData("Hull\n1\n1\n0\n0 100\nSide\n1\n2\n1 2 3\n")] // a section ends before its points
    public void MalformedPlnIsRefused(string text)
    {
        using var reader = new PlnFileReader(new MemoryStream(System.Text.Encoding.ASCII.GetBytes(text)));
        Assert.Throws<InvalidDataException>(() => SectionModel.Load(reader));
    }
}
