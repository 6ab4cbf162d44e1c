/*
 * Static helpers for a mesh held as two adjacency maps, element-to-nodes and node-to-elements,
 * that compress the mesh and score a two-way split of it. AbsorbNodes merges nodes that touch
 * exactly the same set of elements. AbsorbElements merges elements whose nodes all lie inside
 * another element. Both report which vertex absorbed which. The remaining methods read a where
 * array indexed by vertex number, whose value 1 or 2 (sign ignored) names the side, and count side
 * A, count separator nodes or measure imbalance. RandomPermute shuffles a 1-based array.
 */
using System;
using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.Graph;

namespace MELVENIX.Sesam.Sif.Graph
{
    public static class Helpers
    {
        public static SortedDictionary<int, List<int>> AbsorbNodes(Adjacency elementNodeConnectivity, Adjacency nodeElementConnectivity)
        {
            // Scratch arrays are indexed by node number, with slot 0 unused. subdomain_num is 0
            // for an unvisited node, the node's own number once visited or absorbed, and a
            // negative link while the node sits on the current candidate list. subdomain_size
            // counts how many of the current node's elements also hold a candidate.
            int[] subdomain_num = new int[nodeElementConnectivity.NumberOfVertices + 1];
            int[] subdomain_size = new int[nodeElementConnectivity.NumberOfVertices + 1];
            // parent holds a representative's absorbed weight (starting at 1) or minus the
            // representative that absorbed the node; parent_size holds node degree, that is, its
            // number of elements.
            int[] parent = new int[nodeElementConnectivity.NumberOfVertices + 1];
            int[] parent_size = new int[nodeElementConnectivity.NumberOfVertices + 1];
            int parent_count = 0;

            foreach(KeyValuePair<int, Vertex> element in nodeElementConnectivity)
            {
                // Slots are filled 1..count in enumeration order while later reads index by node
                // number, so node numbers are expected to run 1..N in that order.
                parent[++parent_count] = 1;
                parent_size[parent_count] = element.Value.Degree;
            }

                // nsep counts absorbed nodes.
                int nsep = 0;
            foreach(KeyValuePair<int, Vertex> element in elementNodeConnectivity)
            {
                foreach(int neighbor in element.Value.Neighbours)
                {
                    // Only a node not yet visited or absorbed starts a scan as representative; its
                    // positive mark also ends the list walk below.
                    if(subdomain_num[neighbor] == 0)
                    {
                        subdomain_num[neighbor] = neighbor;
                        // pptr is minus the head of a singly linked list threaded through
                        // subdomain_num; the first candidate links back to -neighbor, so the walk
                        // stops at the positive representative.
                        var pptr = -neighbor;
                        if (nodeElementConnectivity.TryGetValue(neighbor, out Vertex n1neighbor)) 
                        {
                            foreach (int n1neig in n1neighbor.Neighbours)
                            {
                                if(elementNodeConnectivity.TryGetValue(n1neig, out Vertex n2neighbor))
                                {
                                    foreach (int n2neig in n2neighbor.Neighbours)
                                    {
                                        // A new candidate seen through one shared element gets
                                        // count 1 and is pushed on the list, and each further
                                        // element holding it adds 1; the representative is
                                        // positive, so it is never counted.
                                        if(subdomain_num[n2neig] == 0)
                                        {
                                            subdomain_size[n2neig] = 1;
                                            subdomain_num[n2neig] = pptr;
                                            pptr = -n2neig;
                                        }
                                        else if(subdomain_num[n2neig] < 0)
                                            {
                                            subdomain_size[n2neig] += 1;
                                                
                                            }
                                    }
                                
                                }
                            
                            }

                            var csize = parent_size[neighbor];

                            var nset = -pptr;

                            // A candidate is absorbed only if its degree equals the
                            // representative's and all its elements were seen, meaning both touch
                            // the same element set. Example: nodes 3 and 7 each touch only
                            // elements 10 and 11; scanning 3 gives 7 a count of 2 and both degrees
                            // are 2, so parent[3] becomes 2 and parent[7] becomes -3.
                            while(subdomain_num[nset] < 0)
                            {
                                pptr = subdomain_num[nset];
                                var cset = parent_size[nset];
                                if(subdomain_size[nset] < cset || csize != cset)
                                {
                                    // A rejected candidate returns to unvisited, so it can still
                                    // be a representative or a candidate in a later scan.
                                    subdomain_num[nset] = 0;
                                }
                                else
                                {
                                    parent[neighbor] += parent[nset];
                                    parent[nset] = -neighbor;
                                    nsep += 1;
                                    // Marking the absorbed node visited keeps every later scan
                                    // from picking it up.
                                    subdomain_num[nset] = nset;
                                }
                                nset = -pptr;
                            }
                        }
                    }
                }

            }
            // Maps each representative to its absorbed nodes in ascending order; empty when
            // nothing was absorbed.
            var nxnsep = new SortedDictionary<int, List<int>>();
            // Only do this if there are any nodes to remove.
            if (nsep > 0)
            {
                for (int i = 1; i <= nodeElementConnectivity.NumberOfVertices; i++)
                {
                    if(parent[i] < 0)
                    {
                        if (nxnsep.TryGetValue(-parent[i], out List<int> sizeGroup))
                            sizeGroup.Add(i);
                        else
                        {
                            sizeGroup = new List<int> { i };
                            nxnsep.Add(-parent[i], sizeGroup);
                        }
                    }
                }
            }
            return nxnsep;
        }

        public static List<KeyValuePair<int, int>> AbsorbElements(Adjacency elementNodeConnectivity, Adjacency nodeElementConnectivity)
        {
            // Pairs are (absorbed element, absorbing element).
            var removedElements = new List<KeyValuePair<int, int>>();
            // marker records which scan last saw an element, so each neighbour is entered once per
            // scan. elementDegrees holds node counts, replaced by minus the absorber once
            // absorbed, which excludes that element from later scans and comparisons.
            int[] marker = new int[elementNodeConnectivity.NumberOfVertices + 1];
            int[] elementDegrees = new int[elementNodeConnectivity.NumberOfVertices + 1];
            var comparerUpperFirst = Comparer<int>.Create((a, b) => b.CompareTo(a));
            var comparerLowerFirst = Comparer<int>.Create((a, b) => a.CompareTo(b));
            // Sort elements in order of high to low number of nodes it is connected to.
            SortedLexicon<int, int> elementPrioritization = new SortedLexicon<int, int>(comparerUpperFirst, comparerLowerFirst);

            foreach (KeyValuePair<int, Vertex> element in elementNodeConnectivity)
            {
                elementDegrees[element.Key] = element.Value.Degree;
                elementPrioritization.Add(element.Value.Degree, element.Key);
            }

            foreach (KeyValuePair<int, int> elementWithNeighbors in elementPrioritization)
            {
                var elementKey = elementWithNeighbors.Value;
                // Elements with no nodes or already absorbed are skipped.
                if (elementDegrees[elementKey] > 0)
                {
                    // Marking the current element first keeps it out of its own comparison list.
                    marker[elementKey] = elementKey;
                    // Get the neighboring nodes of the current element
                    if (elementNodeConnectivity.TryGetValue(elementKey, out Vertex n2neighbor))
                    {
                        var neighbors_indecess_to_compare = new Dictionary<int, int[]>();
                        // Get the neighboring elements of the current node
                        foreach (int n2neig in n2neighbor.Neighbours)
                        {
                            if (nodeElementConnectivity.TryGetValue(n2neig, out Vertex n1neighbor))
                            {
                                foreach (int n1neig in n1neighbor.Neighbours)
                                {
                                    if (elementDegrees[n1neig] > 0)
                                    {
                                        if (marker[n1neig] != elementKey)
                                        {
                                            marker[n1neig] = elementKey;
                                            // The counter starts at the neighbour's degree minus
                                            // the shared node just found and drops by one for each
                                            // further shared node, ending as the number of its
                                            // nodes outside the current element.
                                            neighbors_indecess_to_compare.Add(n1neig, new int[] { elementDegrees[n1neig] - 1 });
                                        }
                                        else if (marker[n1neig] == elementKey && n1neig != elementKey && neighbors_indecess_to_compare.TryGetValue(n1neig, out int[] c))
                                        {
                                            c[0] = c[0] - 1;
                                        }
                                    }
                                }
                            }
                        }
                        foreach (KeyValuePair<int, int[]> neighbor in neighbors_indecess_to_compare)
                        {
                            // Zero or less means all its nodes lie in the current element, so it
                            // is absorbed. Example: element 5 has nodes 1-4 and element 9 has
                            // nodes 2 and 3; node 2 gives counter 1 and node 3 gives 0, so (9, 5)
                            // is recorded.
                            if (neighbor.Value[0] <= 0)
                            {
                                elementDegrees[neighbor.Key] = -elementKey;
                                removedElements.Add(new KeyValuePair<int, int>(neighbor.Key, elementKey));
                            }
                        }
                    }
                }
            }

            return removedElements;
        }

        /// <summary>
        /// Counts indices 1..Length-1 whose value is 1 or -1; slot 0 is skipped.
        /// </summary>
        public static int ComputeNumberOfNodesInA(int[] where)
        {
            int nA = 0;
            // In where, index represents the node. Value represents the partition. 

            for (int node = 1; node < where.Length; node++)
            {

                if (Math.Abs(where[node]) == 1) // Count nodes in partition A (Where == 1)
                {
                    nA++;
                }
            }
            return nA;
        }

        /// <summary>
        /// A node is in the separator when its elements lie on both sides, 1 and 2 by absolute
        /// value; other values count for neither side. where is indexed by element number.
        /// Separator nodes are listed in enumeration order.
        /// </summary>
        public static double ComputeNodeSeparator(int[] where, Adjacency nodeElementConnectivity, out List<int> separator)
        {
            separator = new List<int>();
            int sep = 0;
            foreach (KeyValuePair<int, Vertex> noden in nodeElementConnectivity)
            {
                int pwgtsA = 0;
                int pwgtsB = 0;
                foreach (int elem in noden.Value.Neighbours)
                {
                    if (Math.Abs(where[elem]) == 1)
                    {
                        pwgtsA++;
                    }
                    else if (Math.Abs(where[elem]) == 2)
                    {
                        pwgtsB++;
                    }
                }
                if (pwgtsA > 0 && pwgtsB > 0)
                {
                    sep++;
                    separator.Add(noden.Key);
                }
            }
            return Convert.ToDouble(sep);
        }

        /// <summary>
        /// Same count as the overload above, without collecting the nodes.
        /// </summary>
        public static double ComputeNodeSeparator(int[] where, Adjacency nodeElementConnectivity)
        {
            int sep = 0;
            foreach (KeyValuePair<int, Vertex> noden in nodeElementConnectivity)
            {
                int pwgtsA = 0;
                int pwgtsB = 0;
                foreach (int elem in noden.Value.Neighbours)
                {
                    if (Math.Abs(where[elem]) == 1)
                    {
                        pwgtsA++;
                    }
                    else if (Math.Abs(where[elem]) == 2)
                    {
                        pwgtsB++;
                    }
                }
                if (pwgtsA > 0 && pwgtsB > 0)
                {
                    sep++;
                }
            }
            return Convert.ToDouble(sep);
        }

        /// <summary>
        /// With flag 1, arr[0..n] is first set to the identity, so arr needs at least n+1 slots.
        /// Then positions n-1 down to 1 each swap with a random position in 1..n, since Next
        /// excludes its upper bound; slot 0 never moves. Example n=3: swaps at positions 2, then 1.
        /// </summary>
        public static void RandomPermute(Random random, int n, int[] arr, int flag = 0)
        {
            if (flag == 1)
            {
                for (int i = 0; i <= n; i++)
                {
                    arr[i] = i;
                }
            }
            int isave = n;
            while (isave > 1)
            {
                isave--;
                int iswap = random.Next(1, n + 1);
                int temp = arr[iswap];
                arr[iswap] = arr[isave];
                arr[isave] = temp;
            }
        }

        /// <summary>
        /// Returns 1 plus the distance of the A count from half the total, as a fraction of the
        /// total; the half uses integer division. Example: 10 elements with 3 in A gives |5-3| = 2,
        /// so 1.2; 7 elements with 3 in A gives 1.0. Zero elements yields NaN or infinity.
        /// </summary>
        public static double ComputePartitionImbalance(int numberOfElements, int numberOfNodesInA)
        {
            var partitionImbalance = Math.Abs((numberOfElements / 2) - numberOfNodesInA);
            return 1.0 + Convert.ToDouble(partitionImbalance) / Convert.ToDouble(numberOfElements);
        }
    }
}
