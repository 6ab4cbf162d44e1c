using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;
using Xunit;

namespace Tests.SifApi;

/// <summary>Superelement hierarchy and transformation of coordinates (issue 2, job 3).</summary>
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

    [Fact]
    public void TwoLevelHierarchyPlacesTheLowestSuperElementInTheTopFrame()
    {
        // Top (IHREF 1, level 3) holds superelement 2 moved 10 along x, which holds superelement
        // 3 turned 90 degrees about z.
        var hierarchy = SuperElementHierarchyBuilder.Build(
            [HierarchCard(9, 1, 100, 1, 3, 0, 0, 1, 2), HierarchCard(9, 2, 20, 1, 2, 1, 1, 1, 3), HierarchCard(8, 3, 5, 1, 1, 2, 2, 0)],
            [HsuptranCard(1, TranslateX10), HsuptranCard(2, RotateZ90)]);

        Assert.Equal((3, 3), (hierarchy.NodeCount, hierarchy.MaxLevel));
        ISuperElementNode lowest = hierarchy.GetNode(3);
        Assert.Equal((2, 1), (lowest.Parent.Ihref, hierarchy.Root.Ihref));
        Assert.Equal([2], hierarchy.FirstLevelNodes.Select(n => n.Ihref));
        Assert.False(lowest.IsMirrored);

        // A node at (1, 0, 0) in superelement 3 is at (0, 1, 0) in superelement 2 and at
        // (10, 1, 0) in the top.
        var nodes = SuperElementTransform.TransformAllNodes([new Gcoord([5, 7, 1, 0, 0], false)], lowest.ComposedTransformation.T);
        var (nodeno, x, y, z) = Assert.Single(nodes);
        Assert.Equal(7, nodeno);
        Assert.Equal(10, x, 12);
        Assert.Equal(1, y, 12);
        Assert.Equal(0, z, 12);

        // The inverse brings the node back to its own frame.
        var back = SuperElementTransform.TransformPoint(SuperElementTransform.InvertAffineColumnMajor4x4(lowest.ComposedTransformation.T), x, y, z);
        Assert.Equal(1, back.X, 12);
        Assert.Equal(0, back.Y, 12);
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
