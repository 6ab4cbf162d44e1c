/*
 * Splits the elements of a mesh into two parts, returning 1 or 2 for each element. A node graph is
 * built from the element-node connectivity, and a rooted level structure is grown from a
 * pseudo-diameter start node. The middle level and the level after it seed sides A and B. Subtrees
 * rooted at middle-level nodes grow downward level by level, and subtrees rooted at next-level
 * nodes grow upward, by claiming unmarked neighbours. An element touching any B-side node goes to
 * part 2. Counters kept in the private properties link the steps, so the steps must run in the
 * order ConstructAnInitialRSetPartition calls them.
 */
using System.Collections.Generic;
using System.Linq;
using MELVENIX.Sesam.SifApi.Graph;

namespace MELVENIX.Sesam.Sif.Graph
{
    /// <summary>
    /// <para>
    /// Element bisection class
    /// The idea is to find a partition {A,R,B}, where A and B are the node sets and
    /// R the element separator between them to "find a nice ordering" of the adjacency
    /// structure where the nodes in A are connected to nodes in R and connected to B.
    /// </para>
    /// <para>
    /// The adjacency structure is traversed by some algorithm. Let C bound the number of
    /// nodes in A.
    /// </para>
    /// </summary>
    public class ElementBisection
    {
        private int  NumberOfEdgesBetweenAb { get; set; }

        private int NumberOfNodes { get; set; }

        /// <summary>
        /// Size of the chosen level plus all levels below it, set by ComputeTheInitialRSet; the
        /// B-side budget is NumberOfNodes minus this.
        /// </summary>
        private int NumberOfNodesInA { get; set; }

        /// <summary>
        /// Claims still allowed on the A side: it starts as the size of levels 1 to choosenLevel -
        /// 1 and drops by one for each claimed node.
        /// </summary>
        private int NumberOfUnAssignedNodesInAInReachSetR { get; set; }

        /// <summary>
        /// B-side budget; it drops once for each root at level choosenLevel + 1 and once for each
        /// claimed node.
        /// </summary>
        private int NumberOfUnAssignedNodesInBInReachSetR { get; set; }

        /// <summary>
        /// Index 0 of the result holds the element count, and each element key holds 1 or 2. Node
        /// keys must lie in 1..NumberOfNodes and element keys in 1..element count, since both index
        /// plain arrays.
        /// </summary>
        public int[] ComputeAnElementBisectionRandom(ref Adjacency ElementNodeConnectivity)
        {
            var sesamDisjointSets = BuildTheFullGraph(ref ElementNodeConnectivity);
            NumberOfNodes = sesamDisjointSets.NumberOfVertices;
            ConstructAnInitialRSetPartition(ref sesamDisjointSets, 
                out int[] nodeOrMarker,
                out SortedDictionary<int, List<int>> rSubTrees,
                out SortedLexicon<int, int> rSubTreeSizes);

            // 0 means the node is in no subtree, 1 the A side, 2 the B side. A subtree's side
            // comes from its root's marker, -1 or -2, because claimed members carry only the root
            // key.
            var setLocation = new int[NumberOfNodes + 1];
            foreach (var rSubTree in rSubTrees)
            {
                int location = -1;
                if (nodeOrMarker[rSubTree.Key] == -1) location = 1;
                else if (nodeOrMarker[rSubTree.Key] == -2) location = 2;

                if (location > -1)
                {
                    setLocation[rSubTree.Key] = location;
                    foreach (int node in rSubTree.Value)
                    {
                        setLocation[node] = location;
                    }
                }
            }

            var numberOfElements = ElementNodeConnectivity.NumberOfVertices;
            var theEdgeRSetPartInd = new int[numberOfElements + 1];

            // One node with location 2 is enough for part 2; nodes in no subtree (location 0)
            // count as A.
            foreach (var element in ElementNodeConnectivity)
            {
                bool allNodesInA = true;
                foreach (var node in element.Value.Neighbours)
                {
                    if (setLocation[node] == 2)
                    {
                        allNodesInA = false;
                        break;
                    }
                }

                if (allNodesInA)
                {
                    theEdgeRSetPartInd[element.Key] = 1;
                }
                else
                {
                    theEdgeRSetPartInd[element.Key] = 2;
                }
            }

            // Index 0 is not an element, so it carries the element count.
            theEdgeRSetPartInd[0] = numberOfElements;
            return theEdgeRSetPartInd;
        }

        private AdjacencyStructure BuildTheFullGraph(ref Adjacency ElementNodeConnectivity)
        {
            // Passed as the node-element connectivity, so the graph maps each node to the nodes
            // sharing an element with it, itself included because StoreDiag defaults to true.
            var NodeElementConnectivity = new Adjacency(ElementNodeConnectivity, false, false);
            return new AdjacencyStructure(NodeElementConnectivity, ElementNodeConnectivity);
        }

        private void ConstructAnInitialRSetPartition(ref AdjacencyStructure G, 
            out int[]                              marker,
            out SortedDictionary<int, List<int>>   RSubTrees,
            out SortedLexicon<int, int>            RSubTreeSizes)
        {
            GraphAlgorithms.FindAPseudoDiameterInAGraph(out int aStartNode, out int anEndNode, ref G);

            var RootedLevelStructure = G.BuildRootedLevelStructure(aStartNode);
            // Middle level: 5 levels give 3 and 4 levels give 3. With fewer than three levels,
            // choosenLevel + 1 is not a level key, and ComputeTheInitialRSet throws
            // ApplicationException.
            var choosenLevel = RootedLevelStructure.GetNumberOfLevels() / 2 + 1;

            marker = ComputeTheInitialRSet(ref choosenLevel, ref RootedLevelStructure);
            RSubTrees = new SortedDictionary<int, List<int>>();
            // A is grown before B because B's budget uses NumberOfNodesInA; both phases claim only
            // nodes whose marker is still 0.
            ConstructSetAInitialPartition(ref G, ref RSubTrees, ref choosenLevel, ref RootedLevelStructure, ref marker);
            ConstructSetBInitialPartition(ref G, ref RSubTrees, ref choosenLevel, ref RootedLevelStructure, ref marker);
            var myCompReverse   = Comparer<int>.Create((a, b) => b.CompareTo(a));
            var myCompIncreasing = Comparer<int>.Create((a, b) => a.CompareTo(b));
            // Sizes are sorted by the descending comparer and roots by the ascending one.
            RSubTreeSizes = new SortedLexicon<int, int>(myCompReverse, myCompIncreasing);
            foreach (var rSubTree in RSubTrees)
            {
                RSubTreeSizes.Add(rSubTree.Value.Count, rSubTree.Key);
            }

            NumberOfEdgesBetweenAb = ComputeNumberOfEdgesBetweenAb(ref G, RootedLevelStructure.GetListOfNeighbours(choosenLevel), ref marker);
        }

        private int ComputeNumberOfEdgesBetweenAb(
            ref AdjacencyStructure G, 
            List<int> SetABorder, 
            ref int[] marker)
        {
            // Counts neighbour entries of the given border nodes that still carry -2, so each A–B
            // adjacency is counted once, from its A end.
            int number = 0;
            foreach (var node in SetABorder)
            {
                foreach (var adjacent in G.GetListOfNeighbours(node))
                    if (marker[adjacent] == -2)
                    {
                        number++;
                    }
            }

            return number;
        }

        /// <summary>
        /// Walks from choosenLevel down to 1. A chosen-level node opens a subtree keyed by its own
        /// number. A lower-level node extends the subtree its marker names, and is skipped if no
        /// subtree has that key, for example when its marker is 0. Each visited node claims at most
        /// one neighbour: the first one whose marker is 0.
        /// </summary>
        private void ConstructSetAInitialPartition(ref AdjacencyStructure G,
                                                   ref SortedDictionary<int, List<int>> RSubTrees,
                                                   ref int choosenLevel,
                                                   ref AdjacencyStructure RootedLevelStructure,
                                                   ref int[] marker)
        {
            //      Construct the initial partition loosely connected set A
            for (int level = choosenLevel; level > 0; --level)
            {
                foreach (var node in RootedLevelStructure.GetListOfNeighbours(level))
                {
                    // A budget that is zero at the start, as when choosenLevel is 1, leaves side A
                    // without subtrees.
                    if (NumberOfUnAssignedNodesInAInReachSetR <= 0)
                        break;

                    List<int> lRsubTree = null;
                    var newKey = 0;
                    if (level == choosenLevel)
                    {
                        lRsubTree = new List<int>();
                        newKey = node;
                    }
                    else
                    {
                        newKey = marker[node];
                        if (!RSubTrees.TryGetValue(newKey, out lRsubTree))
                            continue;
                    }

                    var neigs = G.GetListOfNeighbours(node);
                    foreach (var adjacent in neigs)
                        //      Find the first unassigned nearest neighbour of node
                        //      set that unassigned node to S and mark the starting node
                        if (marker[adjacent] == 0)
                        {
                            lRsubTree.Add(adjacent);
                            marker[adjacent] = newKey;
                            NumberOfUnAssignedNodesInAInReachSetR--;
                            break;
                        }

                    //      If none of the above on this level belonged to
                    //      the subtree of the root them add it to S
                    if (level == choosenLevel)
                    {
                        // Added even when nothing was claimed, so each processed chosen-level node
                        // is a root, possibly with an empty list.
                        RSubTrees.Add(newKey, lRsubTree);
                    }
                }

                if (NumberOfUnAssignedNodesInAInReachSetR <= 0)
                    break;
            }
        }

        private void ConstructSetBInitialPartition(ref AdjacencyStructure G,
                                                   ref SortedDictionary<int, List<int>> RSubTrees,
                                                   ref int choosenLevel,
                                                   ref AdjacencyStructure RootedLevelStructure,
                                                   ref int[] marker)
        {
            // 20 nodes with NumberOfNodesInA 8 allow 12 B roots and claims.
            NumberOfUnAssignedNodesInBInReachSetR = NumberOfNodes - NumberOfNodesInA;
            for (var level = choosenLevel + 1; level < RootedLevelStructure.GetNumberOfLevels() + 1; ++level)
            {
                foreach (var node in RootedLevelStructure.GetListOfNeighbours(level))
                {
                    if (NumberOfUnAssignedNodesInBInReachSetR <= 0)
                        break;

                    List<int> lRsubTree = null;
                    var        newKey   = 0;
                    if (level == choosenLevel + 1)
                    {
                        lRsubTree = new List<int>();
                        newKey = node;
                        NumberOfUnAssignedNodesInBInReachSetR--;
                    }
                    else
                    {
                        newKey = marker[node];
                        if (!RSubTrees.TryGetValue(newKey, out lRsubTree))
                            continue;
                    }

                    var neigs = G.GetListOfNeighbours(node);
                    foreach (var adjacent in neigs)
                        //      Find the first unassigned nearest neighbour of node
                        //      set that unassigned node to S and mark the starting node
                        if (marker[adjacent] == 0)
                        {
                            lRsubTree.Add(adjacent);
                            marker[adjacent] = newKey;
                            NumberOfUnAssignedNodesInBInReachSetR--;
                            break;
                        }

                    //      If none of the above on this level belonged to
                    //      the subtree of the root them add it to S
                    if (level == choosenLevel + 1)
                    {
                        RSubTrees.Add(newKey, lRsubTree);
                    }
                }

                if (NumberOfUnAssignedNodesInBInReachSetR <= 0)
                    break;
            }
        }

        /// <summary>
        /// Marks the chosen level -1 and the next level -2 in a new array, and sets the A-side
        /// counters. Level sizes 1, 3, 4, 5, 2 with choosenLevel 3 mark 4 nodes -1 and 5 nodes -2,
        /// give an A budget of 1 + 3 = 4, and set NumberOfNodesInA to 8.
        /// </summary>
        private int[] ComputeTheInitialRSet(ref int choosenLevel, ref AdjacencyStructure RootedLevelStructure)
        {
            // Indexed by node number; after both growth phases, a positive entry is the root key
            // of the subtree that claimed the node.
            var marker = new int[NumberOfNodes + 1];

            //      The first loosely connected set A
            NumberOfNodesInA = RootedLevelStructure.GetListOfNeighbours(choosenLevel).Count;
            foreach (var node in RootedLevelStructure.GetListOfNeighbours(choosenLevel))
                marker[node] = -1;
            
            //      The second set, B and the element separator set R
            foreach (var node in RootedLevelStructure.GetListOfNeighbours(choosenLevel + 1))
                marker[node]= -2;

            //      Count the number of nodes in R
            for (var level = 1; level < choosenLevel; level++)
            {
                // Adds to the property's current value, which is zero only on a new instance.
                NumberOfUnAssignedNodesInAInReachSetR +=
                    RootedLevelStructure.GetListOfNeighbours(level).Count;
            }

            NumberOfNodesInA += NumberOfUnAssignedNodesInAInReachSetR;

            //      Returns if the bool target  = -1 then the node
            //      belongs to A, if target = 0 unmarked  and
            //      if = -2 towards B
            return marker;
        }
    }
}
