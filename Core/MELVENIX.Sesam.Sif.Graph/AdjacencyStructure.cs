/*
 * Holds a sorted map from integer keys to sorted integer lists, used two ways. Built from
 * node-to-element and element-to-node connectivity, it maps each node to the nodes that share an
 * element with it. Returned by BuildRootedLevelStructure, it maps level numbers from 1 upward to
 * the nodes in each level. Degree queries read list lengths, so with StoreDiag a node counts
 * itself, and enumeration yields the lists in ascending key order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MELVENIX.Sesam.SifApi.Graph;

/// Representation of this one level adjaceny structure of a graph.
/// It is a sequences of the form  [ LevelOfNodes ]
/// where LevelOfNodes = [ root  neighbours1-of-root ... neighbours-of-neighbours1-of-root ... ]
/// This is a sorted list according the level number.

namespace MELVENIX.Sesam.Sif.Graph
{
    public partial class AdjacencyStructure : IEnumerable
    {
        #region private variables

        /// <summary>
        /// A SortedDictionary keeps keys ascending, so enumeration and the position count in
        /// FindANodeOfMinimumDegree both follow key order.
        /// </summary>
        private readonly SortedDictionary<int, List<int>> _adjacencyStructureList;

        #endregion

        #region constructors

        public AdjacencyStructure()
        {
            StoreDiag = true;
            _adjacencyStructureList = new SortedDictionary<int, List<int>>();
        }

        public AdjacencyStructure(Adjacency nodeElementConnectivity, Adjacency elementNodeConnectivity, bool storeDiag = true)
        {
            StoreDiag = storeDiag;
            _adjacencyStructureList = new SortedDictionary<int, List<int>>();
            BuildTheAdjacencyStructure(nodeElementConnectivity, elementNodeConnectivity);
        }

        #endregion

        #region public properties

        public int NumberOfVertices => _adjacencyStructureList.Count;

        /// <summary>
        /// Sum of all list lengths, including each node's own entry when StoreDiag is set; only the
        /// build assigns it.
        /// </summary>
        public int NumberOfEntries { get; private set; }

        public int MaximalWidthOfLevelStructure { get; private set; }

        public bool StoreDiag { get; }

        #endregion

        #region IEnumerable Members

        /// <summary>
        /// Yields only the lists, in ascending key order; Rcm and ComputeProfile rely on this order
        /// to treat the i-th list as level or node i.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return _adjacencyStructureList.Values.GetEnumerator();
        }

        #endregion

        #region public methods

        /// <summary>
        /// Returns the stored list itself, so a caller that changes it changes the structure; a
        /// missing key raises ApplicationException.
        /// </summary>
        public List<int> GetListOfNeighbours(int node)
        {
            if (_adjacencyStructureList.TryGetValue(node, out List<int> aNeighboursList))
            {
                return aNeighboursList;
            }

            throw new ApplicationException("AdjacencyStructure.GetListOfNeighbours -- No neighbours of node: " +
                                           node.ToString(CultureInfo.InvariantCulture));
        }

        public int GetNumberOfLevels()
        {
            return _adjacencyStructureList.Count;
        }

        public List<int> GetLastLevel()
        {
            // Levels are keyed from 1, so the last level has key Count.
            return _adjacencyStructureList[_adjacencyStructureList.Count];
        }

        /// <summary>
        /// Picks the entry of aList with the shortest list, keeping the first on ties; returns -1
        /// for an empty aList, and an entry that is not a key throws KeyNotFoundException.
        /// </summary>
        public int GetAMinimumDegreeNodeFromList(List<int> aList)
        {
            var aMinimumDegree = this.NumberOfVertices + 1;
            var aMinimumDegreeNode = -1;
            foreach (int node in aList)
            {
                // Looks up key node, so the degree read is that of node itself.
                if (_adjacencyStructureList[node].Count < aMinimumDegree)
                {
                    aMinimumDegreeNode = node;
                    aMinimumDegree = _adjacencyStructureList[node].Count;
                }
            }

            return aMinimumDegreeNode;
        }

        /// <summary>
        /// Returns the 1-based position of the first shortest list in key order, not its key; the
        /// two agree only when keys run 1..n. Keys 1, 2, 3 with lengths 4, 2, 2 give 2, and an
        /// empty structure gives -1.
        /// </summary>
        public int FindANodeOfMinimumDegree()
        {
            int aMinimumDegree = NumberOfVertices + 1;
            int aMinimumDegreeNode = -1;
            int nodeNumber = 0;
            foreach (var adjacencyList in _adjacencyStructureList)
            {
                nodeNumber += 1;
                if (adjacencyList.Value.Count < aMinimumDegree)
                {
                    aMinimumDegree = adjacencyList.Value.Count;
                    aMinimumDegreeNode = nodeNumber;
                }
            }

            return aMinimumDegreeNode;
        }

        /// <summary>
        /// Index 0 is a -1 placeholder, so index i holds the length of the i-th list in key order.
        /// </summary>
        public List<int> DegreesOfNodes()
        {
            var deg = new List<int>(NumberOfVertices + 1) { -1 };
            deg.AddRange(from adjaList in _adjacencyStructureList select adjaList.Value.Count);
            return deg;
        }

        public int GetDegreeOfNode(int node)
        {
            // Uses the same node key as GetAMinimumDegreeNodeFromList.
            return _adjacencyStructureList[node].Count;
        }

        #endregion

        #region private methods

        /// <summary>
        /// For each node, collects every node sharing an element with it. marker[n] holds the key
        /// of the last node that recorded n, so each neighbour enters once per node; stamping the
        /// node's own key first keeps it out unless StoreDiag already added it. Node 3 in element
        /// 10 with nodes 3, 5, 7 gives [3, 5, 7] with StoreDiag and [5, 7] without. Elements
        /// missing from elementNodeConnectivity are skipped, and every node an element lists must
        /// be a key of nodeElementConnectivity or the marker lookup throws.
        /// </summary>
        private void BuildTheAdjacencyStructure(Adjacency nodeElementConnectivity, Adjacency elementNodeConnectivity)
        {
            int            aNumberOfEntries = 0;
            SortedDictionary<int, int> marker   = new SortedDictionary<int, int>();
            foreach (var nodesNeighborsPair in nodeElementConnectivity)
            {
                marker[nodesNeighborsPair.Key] = 0;
            }

            foreach (var nodesNeighborsPair in nodeElementConnectivity)
            {
                var theNeighbors = new List<int>();

                if (StoreDiag)
                {
                    theNeighbors.Add(nodesNeighborsPair.Key);
                }

                marker[nodesNeighborsPair.Key] = nodesNeighborsPair.Key;

                foreach (var element in nodesNeighborsPair.Value.Neighbours)
                {
                    if (elementNodeConnectivity.TryGetValue(element, out Vertex connectedElement))
                    {
                        foreach (var connectedNode in connectedElement.Neighbours)
                        {
                            if (marker[connectedNode] != nodesNeighborsPair.Key)
                            {
                                theNeighbors.Add(connectedNode);
                                marker[connectedNode] = nodesNeighborsPair.Key;
                            }
                        }
                    }
                }

                // Sorted lists make the element bisection's "first unassigned neighbour" the
                // lowest-numbered one.
                theNeighbors.Sort();
                aNumberOfEntries += theNeighbors.Count;
                _adjacencyStructureList.Add(nodesNeighborsPair.Key, theNeighbors);
            }

            NumberOfEntries = aNumberOfEntries;
        }

        #endregion
    }
}
