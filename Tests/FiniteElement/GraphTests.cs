/*
 * Tests sparse graph algorithms on graphs built from element-to-node lists. Elements builds the
 * element-to-nodes Adjacency, the Adjacency constructor taking it yields node-to-elements, and
 * AdjacencyStructure joins the two into a node graph whose neighbours share an element. That graph
 * then feeds level structures, breadth-first search, the pseudo-diameter, reverse Cuthill-McKee
 * and minimum degree orderings, bisection and the elimination tree. Node and element numbers start
 * at 1.
 */
using MELVENIX.Sesam.Sif.Graph;
using MELVENIX.Sesam.SifApi.Graph;

namespace Tests.FiniteElement;

public class GraphTests
{
    // Element number -> its nodes.
    private static Adjacency Elements(params int[][] elements)
    {
        var elementNodes = new Adjacency(true);
        // Element numbers are the array index plus one, so the first element is element 1.
        for (var e = 0; e < elements.Length; e++)
            elementNodes.Add(e + 1, new Vertex(e + 1, elements[e]));
        return elementNodes;
    }

    [Fact]
    public void NodesOfAQuadStripAreConnectedThroughTheirElements()
    {
        // 1-2-3 over 4-5-6: two quads sharing the edge 2-5.
        var elementNodes = Elements([1, 2, 5, 4], [2, 3, 6, 5]);
        var nodeElements = new Adjacency(elementNodes);
        var graph = new AdjacencyStructure(nodeElements, elementNodes, false);

        Assert.Equal(6, graph.NumberOfVertices);
        // Node 1 lies only in the first quad, so its neighbours are that quad's other nodes, 2, 4
        // and 5, in ascending order.
        Assert.Equal(new List<int> { 2, 4, 5 }, graph.GetListOfNeighbours(1));
        // Node 2 lies in both quads: 1, 4, 5 and 3, 5, 6 merge to five neighbours with 5 once.
        Assert.Equal(new List<int> { 1, 3, 4, 5, 6 }, graph.GetListOfNeighbours(2));

        // Rooted at node 1: level 1 is the root, level 2 its neighbours 2, 4, 5, level 3 the
        // remaining 3 and 6; the widest level holds 3 nodes.
        var levels = graph.BuildRootedLevelStructure(1);
        Assert.Equal(new List<int> { 1 }, levels.GetListOfNeighbours(1));
        Assert.Equal(new List<int> { 2, 4, 5 }, levels.GetListOfNeighbours(2));
        Assert.Equal(new List<int> { 3, 6 }, levels.GetListOfNeighbours(3));
        Assert.Equal(3, levels.MaximalWidthOfLevelStructure);

        // bfsLevels is indexed from 0, so index 2 is the third level; the search returns true
        // because every node was reached.
        Assert.True(GraphAlgorithmsSparse.BreadthFirstSearch(1, elementNodes, nodeElements, out var bfsLevels));
        Assert.Equal(new List<int> { 3, 6 }, bfsLevels[2]);
    }

    [Fact]
    public void BreadthFirstSearchReportsADisconnectedModel()
    {
        var elementNodes = Elements([1, 2, 3], [4, 5, 6]);
        var nodeElements = new Adjacency(elementNodes);

        // Two separate triangles: starting at node 1 never reaches nodes 4 to 6, so the search
        // returns false.
        Assert.False(GraphAlgorithmsSparse.BreadthFirstSearch(1, elementNodes, nodeElements, out _));
    }

    [Fact]
    public void BreadthFirstSearchFromANodeOfNoElementEnds()
    {
        var elementNodes = Elements([1, 2]);
        var nodeElements = new Adjacency(elementNodes);

        // Node 9 belongs to no element; the search runs on a task with a 10 second limit so a
        // search that never ends fails the test instead of hanging it.
        Assert.True(Task.Run(() => GraphAlgorithmsSparse.BreadthFirstSearch(9, elementNodes, nodeElements, out _)).Wait(TimeSpan.FromSeconds(10)));
    }

    [Fact]
    public void PseudoDiameterAndReverseCuthillMcKeeOrderingOfAPathEndingInATriangle()
    {
        // 2-3-4-5, then the triangle 5-1-6: the farthest level from node 2 holds nodes 1 and 6.
        var elementNodes = Elements([2, 3], [3, 4], [4, 5], [5, 1], [5, 6], [1, 6]);
        var graph = new AdjacencyStructure(new Adjacency(elementNodes), elementNodes, false);

        GraphAlgorithms.FindAPseudoDiameterInAGraph(out var startNode, out var endNode, ref graph);
        Assert.Equal((2, 1), (startNode, endNode));

        var ordering = CuthillMcKeeBandProfileOrdering.ComputeAReverseCuthillMcKeeOrdering(ref graph);
        // For each node k, following the inverse permutation and then the permutation must give k
        // back.
        Assert.All(Enumerable.Range(1, 6), k => Assert.Equal(k, ordering.Permutation[ordering.InversePermutation[k]]));
    }

    [Fact]
    public void MinimumDegreeOrderingCountsTheFillOfTwoEliminationsThatShareANeighbour()
    {
        // Nodes 1 and 2 (degree 2) go in one batch and share node 3: 3-4 and 3-5 are fill.
        var elementNodes = Elements([1, 3], [1, 4], [2, 3], [2, 5], [4, 5], [3, 4]);
        var graph = new AdjacencyStructure(new Adjacency(elementNodes), elementNodes);

        Assert.Equal(12, MinimumDegreeOrdering.ComputeAMinimumDegreeOrdering(ref graph).NumberOfEntriesInFactor);
    }

    [Theory]
    [InlineData(10, 2, 5)]      // five separate pairs: each new component is picked from the untouched vertices
    [InlineData(201, 201, 100)] // one path: balancing fills part 1 up to its own target
    public void BisectionSplitsTheVerticesEvenly(int vertices, int componentLength, int partOne)
    {
        // A pair i, i+1 is skipped when i is a multiple of componentLength, cutting the chain into
        // pieces. For 10 and 2 that leaves (1,2), (3,4), (5,6), (7,8), (9,10); for 201 and 201 no
        // i up to 200 is skipped, so one path of 201 vertices.
        var elementNodes = Elements(Enumerable.Range(1, vertices - 1)
            .Where(i => i % componentLength != 0).Select(i => new[] { i, i + 1 }).ToArray());
        var graph = new AdjacencyStructure(new Adjacency(elementNodes), elementNodes, false);
        var data = new MultiLevelNestedDissectionData(vertices);
        var dissection = new MultiLevelNestedDissection();

        dissection.DivideIntoTwoParts(ref graph, ref data);

        // Where has an unused slot 0, skipped before counting the vertices placed in part 1.
        Assert.Equal(partOne, dissection.Where.Skip(1).Count(part => part == 1));
    }

    [Fact]
    public void EliminationTreeOfADisconnectedGraphIsPostorderedWhole()
    {
        var elementNodes = Elements([1, 2], [3, 4]);
        var graph = new AdjacencyStructure(new Adjacency(elementNodes), elementNodes);
        // Identity ordering of four nodes, with slot 0 unused.
        var ordering = new Ordering(4) { Permutation = [0, 1, 2, 3, 4] };

        GraphAlgorithmsSparse.ComputeTheEliminationTree(ref ordering, ref graph);

        Assert.Equal([1, 2, 3, 4], ordering.Permutation.Skip(1).Order());
        // Node 1's parent is 2 and node 3's is 4, while 0 marks a root: one tree per component,
        // and the permutation still holds each node once.
        Assert.Equal([2, 0, 4, 0], ordering.Parent.Skip(1));
    }
}
