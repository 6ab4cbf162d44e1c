using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.SifApi.Graph;

/// <summary>
/// SIF Model: Vertex corresponds to NODe by NODe approach
/// </summary>
public class Vertex
{
    /// <summary>
    /// Flag indicating whether vertex is created for the use with a solver and
    /// only negative index insertions will be allowed.
    /// </summary>
    private readonly bool _onlyAllowNegativeInserts;
    /// <summary>
    /// Each vertex accepts at most two InsertNodeBetweenNodes calls; the third throws.
    /// </summary>
    private readonly int _maximumNumberOfInserts;

    /// <summary>
    /// An edge is an unique identifier of element currently being modeled.
    /// </summary>
    private readonly SortedDictionary<ComparablePair<int>, int> _edges;

    public enum VertexType
    {
        Original,
        Inserted
    }

    /// <summary>
    /// Copies neighbours, types, index and Type, but starts with zero inserts, no edges and a fresh
    /// negative-only flag.
    /// </summary>
    public Vertex(Vertex vertex, bool onlyAllowNegativeInserts = false)
    {
        _onlyAllowNegativeInserts = onlyAllowNegativeInserts;
        _maximumNumberOfInserts = 2;
        NumberOfInserts = 0;

        Type = vertex.Type;
        Neighbours = [.. vertex.Neighbours];
        NeighbourTypes = [.. vertex.NeighbourTypes];
        Index = vertex.Index;
        _edges = [];
    }

    public Vertex(int index, IEnumerable<int> neighbourList, bool onlyAllowNegativeInserts = false)
    {
        _onlyAllowNegativeInserts = onlyAllowNegativeInserts;
        _maximumNumberOfInserts = 2;
        NumberOfInserts = 0;

        Type = VertexType.Original;
        Neighbours = [.. neighbourList];
        NeighbourTypes = [];
        // NeighbourTypes is kept parallel to Neighbours: same length, same positions.
        for (var i = 0; i < Neighbours.Count; i++)
        {
            NeighbourTypes.Add(VertexType.Original);
        }

        Index = index;
        _edges = [];
    }

    /// <summary>
    /// Creates an SIF vertex with its identifier and neighbour.
    /// Vertex is an SIF model element defined as an unique set of nodes.
    /// </summary>
    /// <param name="index">Index of the vertex, i.e. the element with in the set of all modeled vertices</param>
    /// <param name="neighbour">Adjacent vertices to the vertex</param>
    /// <param name="onlyAllowNegativeInserts">Optimization flag, if set only negative node values allowed to added</param>
    public Vertex(int index, int neighbour, bool onlyAllowNegativeInserts = false)
    {
        _onlyAllowNegativeInserts = onlyAllowNegativeInserts;
        _maximumNumberOfInserts = 2;
        NumberOfInserts = 0;

        Type = VertexType.Original;
        Neighbours = [neighbour];
        NeighbourTypes = [VertexType.Original];
        Index = index;
        _edges = [];
    }

    /// <summary>
    /// Gets or sets the index
    /// </summary>
    public int Index { get; set; }

    /// <summary>
    /// Gets or sets the type
    /// </summary>
    public VertexType Type { get; set; }

    /// <summary>
    /// Gets the neighbours.
    /// </summary>
    /// <value>The neighbours.</value>
    public List<int> Neighbours { get; }

    public List<VertexType> NeighbourTypes { get; }

    public int DegreesOfFreedomDefinition { get; set; }

    /// <summary>
    /// Gets the degree of a vertex, i.e. the number of neighbors
    /// </summary>
    public int Degree { get => Neighbours.Count; }

    /// <summary>
    /// Gets the number of inserts
    /// </summary>
    public int NumberOfInserts { get; private set; }

    /// <summary>
    /// Returns false when an edge with the same node pair already exists; the stored neighbour is
    /// then not replaced.
    /// </summary>
    public bool AddEdge(int node1, int node2, int neighbour)
    {
        CheckIfNegativeInsert(neighbour, "AddEdge");
        Edge edge = new(node1, node2);
        return _edges.TryAdd(edge.EdgeIdentifier, neighbour);
    }

    /// <summary>
    /// Adds the neighbour to the end of neighbour list.
    /// </summary>
    /// <param name="neighbour">The adjacent vertex</param>
    public void AddNeighbourToTheEnd(int neighbour)
    {
        CheckAddToEnd(neighbour, "AddNeighbourToTheEnd");
        Neighbours.Add(neighbour);
        NeighbourTypes.Add(VertexType.Original);
    }

    /// <summary>
    /// Insert Add the neighbour at the end or insert the neighbour between to neighbours.
    /// </summary>
    /// <param name="neighbour">Neighbour.</param>
    /// <param name="node1">Consecutive node 1</param>
    /// <param name="node2">Consecutive node 2</param>
    public void InsertNodeBetweenNodes(int neighbour, int node1, int node2)
    {
        CheckInsert(neighbour, "InsertNodeBetweenNodes");

        // Neighbour lists are treated as closed loops, so the pair last-first is adjacent and the
        // new node goes at the end, between them.
        var neighbourListIsEndToEnd = node1 == Neighbours.Last() && node2 == Neighbours.First();
        if (neighbourListIsEndToEnd)
        {
            Neighbours.Add(neighbour);

            NeighbourTypes.Add(VertexType.Inserted);
        }
        else if (node1 == Neighbours.First() && node2 == Neighbours.Last())
        {
            Neighbours.Add(neighbour);

            NeighbourTypes.Add(VertexType.Inserted);
        }
        else
        {
            // If a node occurs more than once, its last position is used.
            var nodeIndex1 = -1;
            var nodeIndex2 = -1;
            for (var i = 0; i < Neighbours.Count; i++)
            {
                if (Neighbours[i] == node1)
                {
                    nodeIndex1 = i;
                }

                if (Neighbours[i] == node2)
                {
                    nodeIndex2 = i;
                }
            }

            if (nodeIndex1 == -1 || nodeIndex2 == -1)
            {
                throw new ArgumentException("Vertex.InsertNodeBetweenNodes -- The input nodes are not neighbours.");
            }
            else if (nodeIndex1 == nodeIndex2)
            {
                throw new ArgumentException("Vertex.InsertNodeBetweenNodes -- The input nodes are equal.");
            }
            else if (nodeIndex1 == nodeIndex2 - 1 || nodeIndex1 == nodeIndex2 + 1)
            {
                // Inserting at the higher index puts the new node between the two; e.g. [4, 9, 6]
                // with nodes 9 and 6 gives [4, 9, 10, 6].
                var nodeIndex = nodeIndex1 == nodeIndex2 - 1 ? nodeIndex2 : nodeIndex1;

                Neighbours.Insert(nodeIndex, neighbour);
                NeighbourTypes.Insert(nodeIndex, VertexType.Inserted);
            }
            else
            {
                throw new ArgumentException("Vertex.InsertNodeBetweenNodes -- The input nodes are not consecutive nodes.");
            }
        }

        // Counted only after a successful insert; the thrown cases leave the count unchanged.
        NumberOfInserts++;
    }

    private void CheckAddToEnd(int neighbour, string method)
    {
        CheckIfNegativeInsert(neighbour, method);

        // A duplicate neighbour is refused, which also makes a second insert of the same node
        // fail.
        if (Neighbours.Any(index => index == neighbour))
        {
            throw new ArgumentException($"Vertex.{method.Trim().ToString(CultureInfo.InvariantCulture)} -- The input node is already a neighbour.");
        }
    }

    private void CheckInsert(int neighbour, string method)
    {
        CheckAddToEnd(neighbour, method);

        if (NumberOfInserts >= _maximumNumberOfInserts)
        {
            throw new ArgumentException($"Vertex.{method.Trim().ToString(CultureInfo.InvariantCulture)} -- Maximal number of legal inserts is approached.");
        }
    }

    private void CheckIfNegativeInsert(int neighbour, string method)
    {
        // With the flag set, zero and positive indices are refused; only negative values pass.
        if (_onlyAllowNegativeInserts && neighbour >= 0)
        {
            throw new ArgumentException($"Vertex.{method.Trim().ToString(CultureInfo.InvariantCulture)} -- Only negative inserts are allowed.");
        }
    }

    /// <summary>
    /// Helper method to output a vertex as text.
    /// </summary>
    /// <param name="thisOne">Vertex</param>
    /// <param name="internalExternalMap">Internal to external index map</param>
    /// <returns>A text representation of vertex</returns>
    public static string ToString(Vertex thisOne, SortedDictionary<int, int>? internalExternalMap = null)
    {
        var vertex = string.Empty;
        vertex += $"{Environment.NewLine}" +
            $"   Internal Identifier: {thisOne.Index.ToString(CultureInfo.InvariantCulture)}";
        if (internalExternalMap != null)
        {
            // Throws if the map lacks this vertex's index.
            vertex += $", External Identifier: {internalExternalMap[thisOne.Index].ToString(CultureInfo.InvariantCulture)}";
        }

        vertex += $"{Environment.NewLine}" +
            $"   Neighbours: ";
        for (var i = 0; i < thisOne.Neighbours.Count; i++)
        {
            vertex += $"{thisOne.Neighbours[i].ToString(CultureInfo.InvariantCulture)}";

            if (i < thisOne.Neighbours.Count - 1)
            {
                vertex += ", ";
            }
        }

        return vertex;
    }

    public static string ToStringForTestExamples(Vertex thisOne)
    {
        var vertex = string.Empty;
        vertex += "{" + $"{thisOne.Index.ToString(CultureInfo.InvariantCulture)}" +
            $", new Vertex({thisOne.Index.ToString(CultureInfo.InvariantCulture)}, new[] {{";
        for (var i = 0; i < thisOne.Neighbours.Count; i++)
        {
            vertex += $"{thisOne.Neighbours[i].ToString(CultureInfo.InvariantCulture)}";
            if (i < thisOne.Neighbours.Count - 1)
            {
                vertex += ", ";
            }
        }

        vertex += "}) },";
        vertex += $"{Environment.NewLine}";
        return vertex;
    }
}
