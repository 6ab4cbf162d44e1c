using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;
using MELVENIX.Sesam.Sif.Decoder;
using MELVENIX.Sesam.SifApi.IO;
using Xunit;

namespace Tests.SifApi;

/// <summary>Superelement hierarchy and transformation of coordinates.</summary>
public class SuperElementTests
{
    // HIERARCH: NFIELD IHREF ISELTY INDSEL ISLEVL ITREF IHPREF NSUB IHSREF(NSUB)
    private static Hierarch HierarchCard(params double[] data)
    {
        var card = new Hierarch();
        card.Initialize(data);
        return card;
    }

    // HSUPTRAN: NFIELD ITREF and the 4 x 4 matrix column by column.
    private static Hsuptran HsuptranCard(int itref, double[] columnMajor)
    {
        var card = new Hsuptran();
        card.Initialize([18, itref, .. columnMajor]);
        return card;
    }

    private static readonly double[] TranslateX10 = [1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 10, 0, 0, 1];
    private static readonly double[] RotateZ90 = [0, 1, 0, 0, -1, 0, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1];

    // SIF text: the name in 8 columns, then at most four values a line.
    private static string WriteSifText(string folder, string fileName, params (string Name, double[] Fields)[] cards)
    {
        var text = new StringBuilder();
        foreach (var (name, fields) in cards)
            for (int i = 0; i < fields.Length; i += 4)
                text.AppendLine((i == 0 ? name.PadRight(8) : new string(' ', 8)) + string.Concat(fields.Skip(i).Take(4).Select(f => f.ToString("0.00000000E+00", CultureInfo.InvariantCulture).PadLeft(16))));
        var path = Path.Combine(folder, fileName);
        File.WriteAllText(path, text.ToString());
        return path;
    }

    private static List<ISifData> ReadAll(ISifDataReader reader, string name)
    {
        reader.SetFirstTimeReadAll(name);
        return reader.ReadAll(name);
    }

    [Fact]
    public void TwoLevelHierarchyPlacesTheLowestSuperElementInTheTopFrame()
    {
        var folder = Directory.CreateTempSubdirectory("superelements").FullName;
        try
        {
            // Top (IHREF 1, level 3) holds superelement 2 moved 10 along x, which holds
            // superelement 3 turned 90 degrees about z. Both cards start with their field count.
            var top = WriteSifText(folder, "T100.FEM",
                ("IDENT", [1, 100, 3, 0]),
                ("HIERARCH", [9, 1, 100, 1, 3, 0, 0, 1, 2]), ("HIERARCH", [9, 2, 20, 1, 2, 1, 1, 1, 3]), ("HIERARCH", [8, 3, 5, 1, 1, 2, 2, 0]),
                ("HSUPTRAN", [18, 1, .. TranslateX10]), ("HSUPTRAN", [18, 2, .. RotateZ90]),
                ("IEND", [0, 0, 0, 0]));
            var lowest = WriteSifText(folder, "T5.FEM",
                ("IDENT", [1, 5, 3, 0]), ("GNODE", [7, 1, 6, 123456]), ("GCOORD", [1, 1, 0, 0]), ("IEND", [0, 0, 0, 0]));

            using var topReader = SesamDataFactory.CreateReader(folder, top);
            Assert.Equal(0, topReader.CreateModel());
            var hierarchy = SuperElementHierarchyBuilder.Build(ReadAll(topReader, "HIERARCH"), ReadAll(topReader, "HSUPTRAN"));

            Assert.Equal((3, 3), (hierarchy.NodeCount, hierarchy.MaxLevel));
            ISuperElementNode node = hierarchy.GetNode(3);
            Assert.Equal((2, 1, 5), (node.Parent.Ihref, hierarchy.Root.Ihref, node.SuperElementType));
            Assert.Equal([2], hierarchy.FirstLevelNodes.Select(n => n.Ihref));

            // Node 1 of superelement 3 at (1, 0, 0) is at (0, 1, 0) in superelement 2 and at
            // (10, 1, 0) in the top.
            using var lowestReader = SesamDataFactory.CreateReader(folder, lowest);
            Assert.Equal(0, lowestReader.CreateModel());
            var nodes = SuperElementTransform.TransformAllNodes(SuperElementTransform.ReadCoordinates(lowestReader), node.ComposedTransformation.T);
            var (nodeno, x, y, z) = Assert.Single(nodes);
            Assert.Equal(1, nodeno);
            Assert.Equal(10, x, 6);
            Assert.Equal(1, y, 6);
            Assert.Equal(0, z, 6);

            // Its displacement in result case 2, along x of superelement 3, is along y in the top.
            var results = Path.Combine(folder, "R5.SIN");
            using (var writer = SesamDataFactory.CreateWriter(results))
            {
                writer.CreateTab("RDRESREF", [2], 2);
                writer.CreateTab("RVNODDIS", [2, 1], 2);
                writer.Write("RDRESREF", [7, 1, 1, 1, 1, 0, 0]);
                writer.Write("RDRESREF", [7, 2, 2, 2, 1, 0, 0]);
                writer.Write("RVNODDIS", [11, 1, 1, 0, 0, 0.25, 0, 0, 0, 0, 0]);
                writer.Write("RVNODDIS", [11, 2, 1, 0, 0, 0.5, 0, 0, 0, 0, 0]);
            }
            using var resultReader = SifDataReaderFactory.Create(folder, results, false);
            Assert.Equal(0, resultReader.CreateModel());
            Assert.Single(SuperElementTransform.FilterResultCases(SuperElementTransform.ReadResultCases(resultReader), 2));
            var displacement = Assert.Single(SuperElementTransform.FilterNodalDisplacements(SuperElementTransform.ReadNodalDisplacements(resultReader), 2, 1));
            var moved = SuperElementTransform.TransformVector(node.ComposedTransformation.T, displacement.Real[0], displacement.Real[1], displacement.Real[2]);
            Assert.Equal(0, moved.X, 6);
            Assert.Equal(0.5, moved.Y, 6);

            // The inverse brings the node back to its own frame.
            var back = SuperElementTransform.TransformPoint(SuperElementTransform.InvertAffineColumnMajor4x4(node.ComposedTransformation.T), x, y, z);
            Assert.Equal(1, back.X, 6);
            Assert.Equal(0, back.Y, 6);
        }
        finally
        {
            Directory.Delete(folder, true);
        }
    }

    [Fact]
    public void TransformedNodesOfAnInstanceArePlacedInTheTopFrame()
    {
        var folder = Directory.CreateTempSubdirectory("superelements").FullName;
        try
        {
            // Top (IHREF 1) holds superelement 2 of type 5 moved 10 along x and turned 90 degrees about z.
            var top = WriteSifText(folder, "T100.FEM",
                ("IDENT", [1, 100, 3, 0]),
                ("HIERARCH", [9, 1, 100, 1, 2, 0, 0, 1, 2]), ("HIERARCH", [8, 2, 5, 1, 1, 1, 1, 0]),
                ("HSUPTRAN", [18, 1, 0, 1, 0, 0, -1, 0, 0, 0, 0, 0, 1, 0, 10, 0, 0, 1]),
                ("IEND", [0, 0, 0, 0]));
            var part = WriteSifText(folder, "T5.FEM",
                ("IDENT", [1, 5, 3, 0]), ("GNODE", [7, 1, 6, 123456]), ("GCOORD", [1, 1, 0, 0]), ("IEND", [0, 0, 0, 0]));
            var topReader = (SifModelFileAdapter)SifDataReaderFactory.Create(folder, top, false);
            Assert.Equal(0, topReader.CreateModel());
            var files = new ResolvedFileSet(new Dictionary<int, FileInfo> { [100] = new(top), [5] = new(part) }, new Dictionary<int, string>(), 100);
            using var assembly = new SuperElementAssemblyAdapter(folder, topReader, files, files);

            // Its node 1 at (1, 0, 0) is at (10, 1, 0) in the top.
            var (nodeno, x, y, z) = Assert.Single(assembly.GetTransformedNodes(2));
            Assert.Equal(1, nodeno);
            Assert.Equal(10, x, 6);
            Assert.Equal(1, y, 6);
            Assert.Equal(0, z, 6);
        }
        finally
        {
            Directory.Delete(folder, true);
        }
    }

    [Fact]
    public void InconsistentHierarchiesAreRejected()
    {
        // No card has IHPREF 0, so there is no top.
        Assert.Throws<InvalidOperationException>(() => SuperElementHierarchyBuilder.Build(
            [HierarchCard(9, 1, 100, 1, 2, 0, 2, 1, 2), HierarchCard(9, 2, 20, 1, 1, 0, 1, 1, 1)], []));

        // Superelement 2 and 3 hold each other below the top.
        Assert.Throws<InvalidOperationException>(() => SuperElementHierarchyBuilder.Build(
            [HierarchCard(9, 1, 100, 1, 3, 0, 0, 1, 2), HierarchCard(9, 2, 20, 1, 2, 0, 1, 1, 3), HierarchCard(9, 3, 5, 1, 1, 0, 2, 1, 2)], []));
    }

    [Fact]
    public void AMirroringTransformationMarksItsSubtree()
    {
        double[] mirrorX = [-1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1];
        var hierarchy = SuperElementHierarchyBuilder.Build(
            [HierarchCard(9, 1, 100, 1, 3, 0, 0, 1, 2), HierarchCard(9, 2, 20, 1, 2, 1, 1, 1, 3), HierarchCard(8, 3, 5, 1, 1, 0, 2, 0)],
            [HsuptranCard(1, mirrorX)]);

        Assert.True(hierarchy.GetNode(2).IsMirrored);
        Assert.True(hierarchy.GetNode(3).IsMirrored);
        Assert.False(hierarchy.Root.IsMirrored);
    }
}
