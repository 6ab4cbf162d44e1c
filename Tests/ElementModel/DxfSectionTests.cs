using GALDALOR.Sesam.Commons.ElementModel;
using MELVENIX.Sesam.Commons.IO.DXF;
using OBBEBEX.One.Geometry;
using Xunit;

namespace Tests.ElementModel;

/// <summary>033 reads a DXF drawing into a section model of one patch.</summary>
public class DxfSectionTests
{
    private static MemoryStream Dxf(params string[] pairs) =>
        new(System.Text.Encoding.ASCII.GetBytes(string.Join("\n", ["0", "SECTION", "2", "ENTITIES", .. pairs, "0", "ENDSEC", "0", "EOF"])));

    [Fact]
    public void DxfSectionModelTakesLinesAndPolylinesInWorldCoordinates()
    {
        var stream = Dxf(
            "0", "LINE", "8", "Deck", "10", "0", "20", "0", "30", "0", "11", "1000", "21", "0", "31", "0",
            // A frame drawn in its own plane: normal +X, elevation 10 m, so local (x, y) lies at world (10, x, y).
            "0", "LWPOLYLINE", "8", "Frames", "38", "10000", "10", "0", "20", "0", "10", "5000", "20", "0", "10", "5000", "20", "3000",
            "210", "1", "220", "0", "230", "0",
            "0", "POLYLINE", "8", "Frames", "70", "8", "0", "VERTEX", "10", "1000", "20", "2000", "30", "3000",
            "0", "VERTEX", "10", "4000", "20", "5000", "30", "6000", "0", "SEQEND",
            // A 2D polyline keeps its elevation on the entity (30) and zero Z on its vertices.
            "0", "POLYLINE", "8", "Frames", "70", "0", "30", "20000", "210", "1", "220", "0", "230", "0",
            "0", "VERTEX", "10", "0", "20", "0", "30", "0", "0", "VERTEX", "10", "5000", "20", "3000", "30", "0", "0", "SEQEND");

        SectionModel model = SectionModel.Load(new DxfFileReader(stream, new SectionModelOptions(-1, 99), v => v / 1000));

        Assert.Equal((-1.0, 99.0, false), (model.ApX, model.FpX, model.IsSymmetric));
        var sections = model.SectionPatches.Single().Sections;
        Assert.Equal(["Section_Deck_1", "Section_Frames_2", "Section_Frames_3", "Section_Frames_4"], sections.Select(s => s.Name));
        Assert.Equal([new Point3D(0, 0, 0), new Point3D(1, 0, 0)], sections[0].Points);
        Assert.Equal([new Point3D(10, 0, 0), new Point3D(10, 5, 0), new Point3D(10, 5, 3)], sections[1].Points);
        Assert.Equal([new Point3D(1, 2, 3), new Point3D(4, 5, 6)], sections[2].Points);
        Assert.Equal([new Point3D(20, 0, 0), new Point3D(20, 5, 3)], sections[3].Points);
    }
}
