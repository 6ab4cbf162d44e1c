using System;
using System.Collections.Generic;

namespace MELVENIX.Sesam.Sif.Graph
{
    /// <summary>
    /// <para>
    /// A class for computing different graph algorithms on
    /// undirected graphs.
    /// </para>
    /// </summary>

    public static class GraphAlgorithms
    {
        public static int FindAPseudoPheriphericalNode(ref AdjacencyStructure aFullGraph)
        {
            // Note that a full graph is a element-node connectivity structure
            // If you want to order node(DOF)-node(DOF), you must first convert it
            // to node-node adjacency structure.

            var minimumDegreeNode = aFullGraph.FindANodeOfMinimumDegree();
            // One rooted level structure from the minimum-degree node gives the eccentricity used
            // as the baseline.
            var aRootedLevelStructure = aFullGraph.BuildRootedLevelStructure(minimumDegreeNode);
            var stopLevel = aRootedLevelStructure.GetNumberOfLevels();
            // Retries from a low-degree node in the farthest level; the new node is kept while
            // it gives more levels.
            var minNodeFromLastRelationLevel = aFullGraph.GetAMinimumDegreeNodeFromList(aRootedLevelStructure.GetLastLevel());
            aRootedLevelStructure = aFullGraph.BuildRootedLevelStructure(minNodeFromLastRelationLevel);
            while (aRootedLevelStructure.GetNumberOfLevels() > stopLevel)
            {
                minimumDegreeNode = minNodeFromLastRelationLevel;
                stopLevel = aRootedLevelStructure.GetNumberOfLevels();
                minNodeFromLastRelationLevel = aFullGraph.GetAMinimumDegreeNodeFromList(aRootedLevelStructure.GetLastLevel());
                aRootedLevelStructure = aFullGraph.BuildRootedLevelStructure(minNodeFromLastRelationLevel);
            }
            return minimumDegreeNode;
        }

        public static void FindAPseudoDiameterInAGraph(out int aStartNode, out int anEndNode, ref AdjacencyStructure aFullGraph)
        {
            // Note that a full graph is an element-node connectivity structure
            // If you want to order node(DOF)-node(DOF), you must first convert it
            // to node-node adjacency structure.
            aStartNode = aFullGraph.FindANodeOfMinimumDegree();
            anEndNode  = -1;
            var aRootedLevelStructure   = aFullGraph.BuildRootedLevelStructure(aStartNode);
            var aNumberOfLevels         = aRootedLevelStructure.GetNumberOfLevels();
            var aMaximalWidthOfLevelStr = aRootedLevelStructure.MaximalWidthOfLevelStructure;
            var doTheWorkLoop = true;
            // Repeat the below loop while continue is true
            while (doTheWorkLoop)
            {
                var doTheWorkLoopIterator = true;
                anEndNode = -1;

                var lastLevelOfNodes = aRootedLevelStructure.GetLastLevel();
                // Keeps one node per distinct degree, the first seen, and visits them by ascending
                // degree.
                var minimumDegreeNodes      = new SortedDictionary<int,int>();

                foreach (var node in lastLevelOfNodes)
                {
                    var curDegreeOfNode = aFullGraph.GetDegreeOfNode(node);
                    if(!minimumDegreeNodes.ContainsKey(curDegreeOfNode))
                        minimumDegreeNodes.Add(curDegreeOfNode,node);
                }
               
                foreach ( var item in minimumDegreeNodes)
                {
                    var leastDegreeNode    = item.Value;
                    aRootedLevelStructure  = aFullGraph.BuildRootedLevelStructure(leastDegreeNode);
                    var anMaximalWidthOfLevelStr = aRootedLevelStructure.MaximalWidthOfLevelStructure;
                    // A candidate that adds levels becomes the new start and the search repeats
                    // from it; otherwise the one with the narrowest widest level is the end node.
                    var anewNumberOfLevels = aRootedLevelStructure.GetNumberOfLevels();
                    if (aNumberOfLevels < anewNumberOfLevels)
                    {
                        aNumberOfLevels    = anewNumberOfLevels;
                        aStartNode         = leastDegreeNode;
                        doTheWorkLoopIterator = false;
                        break;
                    }
                    if (anEndNode == -1 || anMaximalWidthOfLevelStr < aMaximalWidthOfLevelStr)
                    {
                        anEndNode              = leastDegreeNode;
                        aMaximalWidthOfLevelStr = anMaximalWidthOfLevelStr;
                    }
                }
                // The loop stops once a full pass finds no deeper structure.
                if (doTheWorkLoopIterator)
                {
                    doTheWorkLoop = false;
                }
            }
        }

        public static void ComputeProfile(out long NewProfile, out long OldProfile, ref AdjacencyStructure aGraph, ref Ordering anOrdering)
        {
            NewProfile = 0L;
            OldProfile = 0L;

            // Assumes the graph is enumerated in node order 1..N so the counter equals the node
            // number.
            anOrdering.ComputeTheInversePermutation();
            // Counter ...
            var cou = 0;            

            // Traverse the whole graph
            foreach (List<int> iNode in aGraph)
            {
                int inode = ++cou;         // The current reordered node number 
                int jnode = anOrdering.InversePermutation[inode];

                // Get the neighbours of node and compute the profile
                var aListOfNeighbours = iNode;
                var nodeUp = inode;
                var jNodeUp = jnode;

                foreach (var ad in aListOfNeighbours) 
                {
                    nodeUp  = Math.Min(nodeUp, ad);
                    jNodeUp = Math.Min(jNodeUp, anOrdering.InversePermutation[ad]);
                }

                // Each row adds its distance from the leftmost column plus one, for example row 5
                // with neighbour 2 adds 4.
                OldProfile += inode  - nodeUp  + 1;                   
                NewProfile += jnode  - jNodeUp + 1;                   
            }
        }
    }
}
