using System;
using System.Collections.Generic;
using static System.Environment;

namespace MELVENIX.Sesam.SifApi.Graph;

/// <summary>
/// This class contains the adjacency structures for the model. If NOD and EL describe the model.
/// Two adjacency structures are necessary: nod_el and el_nod
/// </summary>
public class Adjacency : IEnumerable<KeyValuePair<int, Vertex>>
{
    /// <summary>
    /// Sorted by key, so enumeration, ToString output and the MaximalDegree vertex list always come
    /// out in ascending index order.
    /// </summary>
    private readonly SortedDictionary<int, Vertex> _adjacencyList;

    /// <summary>
    /// Maximum degree is a lazy implemented read field property which indicates the node
    /// with maximum degree in the current graph.
    /// </summary>
    bool _isMaximalDegreeComputed;
    /// <summary>
    /// Cached result; every mutation through Add or InsertNodeBetweenNodes clears the flag so the
    /// next read recomputes.
    /// </summary>
    private IVerticesOfEqualDegree _maximalDegree;

    /// <summary>
    /// Default constructor
    /// </summary>
    public Adjacency()
    {
        _adjacencyList = new SortedDictionary<int, Vertex>();
        _isMaximalDegreeComputed = false;
        CanBeModified = false;
    }

    /// <summary>
    /// Structures built with canBeModified false are rejected by the static InsertNodeBetweenNodes.
    /// </summary>
    public Adjacency(bool canBeModified)
    {
        _adjacencyList = new SortedDictionary<int, Vertex>();
        _isMaximalDegreeComputed = false;
        CanBeModified = canBeModified;
    }

    /// <summary>
    /// A shallow copy constructor. At this point there is no efficient way
    /// to make an adjacency structure by setting the neighbours by reference
    /// because the type List is being used.
    /// </summary>
    /// <param name="adjacency">The adjacency list to copy from existing adjacency list</param>
    /// <param name="copyAdjacencyStructure">true copy the adjacency structure, wetherby the graph is not updated acoording to input adjacency list</param>
    /// <param name="canBeModified">Whether the adjacency structure can be modified</param>
    public Adjacency(Adjacency adjacency, bool copyAdjacencyStructure = false, bool canBeModified = false)
    {
        _adjacencyList = new SortedDictionary<int, Vertex>();
        _isMaximalDegreeComputed = false;
        CanBeModified = canBeModified;
        if (copyAdjacencyStructure)
        {
            foreach (var i in adjacency)
            {
                // Each vertex is copied, so editing neighbour lists here leaves the source
                // structure unchanged.
                _adjacencyList.Add(i.Key, new Vertex(i.Value));
            }
        }
        else
        {
            // Without copying, the result is the inverse: an el_nod input yields nod_el and the
            // reverse.
            BuildInverseAdjacencyList(adjacency);
        }
    }

    /// <summary>
    /// Needed when a Vertex is edited directly, because the cache cannot see changes made inside a
    /// Vertex.
    /// </summary>
    public void SetMaximalDegreeIsNotComputed()
    {
        _isMaximalDegreeComputed = false;
    }

    public IVerticesOfEqualDegree MaximalDegree
    {
        get
        {
            if (_isMaximalDegreeComputed)
            {
                return _maximalDegree;
            }

            // Starting at -1 means an empty structure yields degree -1 with an empty vertex list.
            var maximumDegree = -1;

            foreach (var vertex in _adjacencyList)
            {
                if (vertex.Value.Degree > maximumDegree)
                {
                    maximumDegree = vertex.Value.Degree;
                }
            }

            // Ties are kept: every vertex sharing the top degree is listed, not only the first.
            var verticesWithMaximumDegree = new List<int>();
            foreach (var vertex in _adjacencyList)
            {
                if (vertex.Value.Degree == maximumDegree)
                {
                    verticesWithMaximumDegree.Add(vertex.Key);
                }
            }

            _isMaximalDegreeComputed = true;
            _maximalDegree = VerticesOfEqualDegreeFactory.Create(maximumDegree, verticesWithMaximumDegree);
            return _maximalDegree;
        }
    }

    /// <summary>
    /// Get the number of nodes where the adjacency structure is defined,
    /// i.e. the number of all nodes adjacent to an element.
    /// A node with index lower than 0 is a virtual node.
    /// </summary>
    public int NumberOfVertices { get => _adjacencyList.Count; }

    /// <summary>
    /// Gets a value indicating whether Adjacency can be modified
    /// </summary>
    public bool CanBeModified { get; }

    public void Add(int key, Vertex vertex)
    {
        _adjacencyList.Add(key, vertex);
        _isMaximalDegreeComputed = false;
    }

    public bool ContainsKey(int i)
    {
        return _adjacencyList.ContainsKey(i);
    }

    public bool TryGetValue(int i, out Vertex vertex)
    {
        return _adjacencyList.TryGetValue(i, out vertex);
    }

    public IEnumerator<KeyValuePair<int, Vertex>> GetEnumerator()
    {
        return _adjacencyList.GetEnumerator();
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    /// <summary>
    /// Sets an adjacency list indexed by enhanced node numbers, where two different nodes
    /// having same number are distinctly represented
    /// </summary>
    /// <param name="inverseAdjacencyList">Inverse adjacency list</param>
    private void BuildInverseAdjacencyList(Adjacency inverseAdjacencyList)
    {
        // Example: element 7 with nodes [1, 2] and element 8 with nodes [2, 3] give node 1 -> [7],
        // node 2 -> [7, 8], node 3 -> [8].
        foreach (var i in inverseAdjacencyList._adjacencyList)
        {
            var element = i.Value.Index;
            foreach (var iv in i.Value.Neighbours)
            {
                // Neighbour order in the result follows the ascending order of the source keys.
                if (_adjacencyList.TryGetValue(iv, out var vertex))
                {
                    vertex.AddNeighbourToTheEnd(element);
                }
                else
                {
                    vertex = new Vertex(iv, element);
                    _adjacencyList.Add(iv, vertex);
                }
            }
        }
    }

    private static void AddNeighbourType(Vertex vertex, IEnumerable<int> neighbourTypes)
    {
        foreach (var type in neighbourTypes)
        {
        }
    }

    /// <summary>
    /// Text is concatenated per vertex; an index missing from internalExternalMap throws
    /// KeyNotFoundException inside Vertex.ToString.
    /// </summary>
    public static string ToString(Adjacency thisOne, SortedDictionary<int, int>? internalExternalMap = null)
    {
        var result = string.Empty;

        foreach (var i in thisOne)
        {
            result += Vertex.ToString(i.Value, internalExternalMap);
        }

        return result;
    }

    /// <summary>
    /// Emits C# collection-initializer source for an Adjacency built from the current vertices.
    /// </summary>
    public static string ToStringForTestExamples(Adjacency thisOne)
    {
        var s = $"{NewLine}" +
                $"return new Adjacency{NewLine}" +
                $"{{{NewLine}";

        foreach (var i in thisOne)
        {
            s += Vertex.ToStringForTestExamples(i.Value);
        }

        s += $"}};{NewLine}";
        return s;
    }

    /// <summary>
    /// nodEl maps node to elements and elNod maps element to nodes; both are edited in place and
    /// must allow modification.
    /// </summary>
    public static void InsertNodeBetweenNodes(int nodeToInsert, int node1, int node2, Adjacency nodEl, Adjacency elNod)
    {
        if (!nodEl.CanBeModified || !elNod.CanBeModified)
        {
            throw new ArgumentException($"Adjacency.InsertNodeBetweenNodes -- " +
                $"The adjacency structures cannot be modified.");
        }

        List<int> initialNodes = [node1, node2];
        // A set so an element reached from both node1 and node2 is edited only once.
        SortedSet<int> initialElements = [];

        foreach (var initialNode in initialNodes)
        {
            if (nodEl.TryGetValue(initialNode, out var initialVertex))
            {
                foreach (var neighbour in initialVertex.Neighbours)
                {
                    // the second condition makes sure that we are changing an element which will have inserted node.
                    if (elNod.TryGetValue(neighbour, out var vertex) &&
                        vertex.Neighbours.Contains(initialNodes[0]) && vertex.Neighbours.Contains(initialNodes[1]))
                    {
                        // Add returns false on the second visit, which stops a second insert that
                        // Vertex would reject as a duplicate.
                        if (initialElements.Add(neighbour))
                        {
                            vertex.InsertNodeBetweenNodes(nodeToInsert, node1, node2);
                        }
                    }
                }
            }
        }

        // if some elements which we changed did not have the initial nodes we may just build complete vertex using NODes directly.
        nodEl.Add(nodeToInsert, new Vertex(nodeToInsert, initialElements));
        // Both caches are cleared because elNod vertices were edited directly, bypassing Add.
        elNod.SetMaximalDegreeIsNotComputed();
        nodEl.SetMaximalDegreeIsNotComputed();
    }
}
