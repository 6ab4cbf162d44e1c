using System.Collections.Generic;

namespace MELVENIX.Sesam.Sif.Graph
{
    /// <summary>
    /// Implementation of the Cuthill McKee algorithm for finding
    /// envelope and bandwidth minimizing orderings and corresponding permutation matrix.
    /// </summary>
    public static class CuthillMcKeeBandProfileOrdering
    {
        public static Ordering ComputeAReverseCuthillMcKeeOrdering(ref AdjacencyStructure aFullGraph)
        {
            // The end node is not used; only the start node roots the level structure.
            GraphAlgorithms.FindAPseudoDiameterInAGraph(out int startNode, out int endNode, ref aFullGraph);
            AdjacencyStructure rootedLevelStructure = aFullGraph.BuildRootedLevelStructure(startNode);

            return Rcm(rootedLevelStructure, aFullGraph);
        }

        /// <summary>
        /// Reverse Cuthill McKee algorithm for finding a envelope and/or bandwith reducing ordering.
        /// </summary>
        /// <param name="aRootedLevelsStructure"> Rooted graph.</param>
        /// <param name="aFullGraph"> The full graph.</param>
        /// <returns> A new ordering.</returns>
        public static Ordering Rcm(AdjacencyStructure aRootedLevelsStructure, AdjacencyStructure aFullGraph)
        {
            // Index 0 is unused because nodes are 1-based; 0 means not yet ordered, and a node in
            // several levels is taken only the first time.
            var isOrdered = new int[aFullGraph.NumberOfVertices + 1];
            isOrdered[0] = -1;
            var theOrdering = new Ordering(aFullGraph.NumberOfVertices);

            // a reverse Cuthill McKey algorithm
            var nodeNumber = 0;
            foreach (List<int> levelList in aRootedLevelsStructure)
            {
                // Within each level, nodes are emitted by ascending degree, the Cuthill-McKee tie
                // rule.
                var SecondaryOrdering = new OrderedLexicon<int, int>();
                foreach (var curNode in levelList)
                {
                    if (isOrdered[curNode] == 0)
                    {
                        int degOfCurrentNode = aFullGraph.GetDegreeOfNode(curNode);
                        SecondaryOrdering.Add(degOfCurrentNode, curNode);
                        isOrdered[curNode] = 1;
                    }
                }

                foreach (KeyValuePair<int, int> secondaryOrderItem in SecondaryOrdering)
                {
                    nodeNumber = nodeNumber + 1;
                    int k = secondaryOrderItem.Value;
                    // InversePermutation maps new position to old node.
                    theOrdering.InversePermutation[nodeNumber] = k;
                }
            }

            //   Reverse the ordering
            var i = aFullGraph.NumberOfVertices + 1;
            for (var k = 1; k < aFullGraph.NumberOfVertices + 1; k++)
            {
                // Writing from the end reverses the order, for example with 3 vertices position 1
                // goes to slot 3.
                theOrdering.Permutation[theOrdering.InversePermutation[k]] = --i;
            }

            for (var k = 1; k < aFullGraph.NumberOfVertices + 1; k++)
            {
                theOrdering.InversePermutation[theOrdering.Permutation[k]] = k;
            }

            return theOrdering;
        }
    }
}
