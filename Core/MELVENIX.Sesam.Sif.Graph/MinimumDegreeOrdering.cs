/*
 * Orders the vertices of a graph for elimination by repeatedly removing every vertex of the
 * current smallest degree, and estimates how many entries the resulting factor holds. Four
 * structures are shared by reference between the methods. cliqueGraph maps each live vertex to its
 * neighbour set, and degreeNodeList buckets live vertices by degree with keys in ascending order.
 * cliqueAggregateList maps a vertex to itself plus the vertices absorbed into it, and marker holds
 * a vertex's degree, -1 while it waits for a degree update, or -2 once eliminated or absorbed. In
 * each round one bucket is eliminated: MarkNeigboursForDegreeUpdate and
 * MergeNeigboursBeforeElimination absorb matching neighbours or join the rest into a clique, and
 * DegreeUpdate then puts the changed vertices back into buckets.
 */
using MELVENIX.Sesam.SifApi.Graph;

namespace MELVENIX.Sesam.Sif.Graph;

public static class MinimumDegreeOrdering
{
    /// <summary>
    /// Returns an Ordering whose Permutation is filled from index 1 in elimination order. Its
    /// NumberOfEntriesInFactor adds n*(n+1)/2 + n*d for each eliminated aggregate of n vertices at
    /// minimum degree d. The loop runs until degreeNodeList has no buckets left.
    /// </summary>
    public static Ordering ComputeAMinimumDegreeOrdering(ref AdjacencyStructure aFullGraph)
    {
        SortedDictionary<int, HashSet<int>> cliqueGraph = new SortedDictionary<int, HashSet<int>>();
        SortedDictionary<int, HashSet<int>> degreeNodeList = new SortedDictionary<int, HashSet<int>>();
        SortedDictionary<int, List<int>> cliqueAggregateList = new SortedDictionary<int, List<int>>();
        // Sized NumberOfVertices + 1 because vertices are numbered from 1, so index 0 is not used.
        int[] marker = new int[aFullGraph.NumberOfVertices + 1];
        InitializeForAMinimumDegreeOrdering(
            ref aFullGraph,
            ref cliqueGraph,
            ref degreeNodeList,
            ref cliqueAggregateList, ref marker);

        int numberOfEliminatedNodes = 0;
        Ordering ordering =
            new Ordering(aFullGraph.NumberOfVertices);
        ordering.NumberOfEntriesInFactor = 0;
        while (degreeNodeList.Count > 0)
        {
            int minimumDegree = 0;
            int[]? indicesOfNodesWithMinimumDegree = null;
            // SortedDictionary enumerates keys in ascending order, so the first entry is the
            // smallest degree. Its set is copied to an array because the calls below remove
            // vertices from that same set during the batch.
            foreach (KeyValuePair<int, HashSet<int>> node in
                degreeNodeList)
            {
                minimumDegree = node.Key;
                indicesOfNodesWithMinimumDegree =
                    new int[node.Value.Count];
                node.Value.CopyTo(
                    indicesOfNodesWithMinimumDegree);
                break;
            }
            List<int> nodesThatNeedDegreeUpdate = [];
            foreach (int indexOfNodeWithMininumDegree in
                     indicesOfNodesWithMinimumDegree!)
            {
                // Skips vertices already eliminated or absorbed (-2) and vertices set to -1
                // earlier in this batch as neighbours of an eliminated vertex. Those get their new
                // degree from DegreeUpdate instead.
                if (marker[indexOfNodeWithMininumDegree] >=
                    0)
                {
                    marker[indexOfNodeWithMininumDegree] =
                        -2;
                    // Dropping the vertex from its own set leaves only its neighbours, which is
                    // the set the helpers compare against and join into a clique.
                    if (cliqueGraph.TryGetValue(indexOfNodeWithMininumDegree,
                            out HashSet<int>? storedNodes))
                    {
                        storedNodes.Remove(
                            indexOfNodeWithMininumDegree);
                        MarkNeigboursForDegreeUpdate(
                            ref storedNodes,
                            ref minimumDegree,
                            indexOfNodeWithMininumDegree,
                            ref nodesThatNeedDegreeUpdate,
                            ref cliqueGraph,
                            ref degreeNodeList,
                            ref cliqueAggregateList,
                            ref marker);
                    }

                    List<int>? nodesEliminated = null;
                    // The aggregate holds this vertex followed by any neighbours absorbed into it,
                    // so they receive consecutive positions in Permutation.
                    if (cliqueAggregateList.TryGetValue(
                            indexOfNodeWithMininumDegree,
                            out nodesEliminated))
                    {
                        foreach (int node in nodesEliminated)
                        {
                            numberOfEliminatedNodes++;
                            ordering.Permutation[
                                    numberOfEliminatedNodes] =
                                node;
                        }

                        // Worked example: an aggregate of 2 vertices at minimum degree 3 adds
                        // 2*3/2 + 2*3 = 3 + 6 = 9 entries.
                        ordering.NumberOfEntriesInFactor =
                            ordering.NumberOfEntriesInFactor +
                            nodesEliminated.Count *
                            (nodesEliminated.Count + 1) / 2 +
                            nodesEliminated.Count *
                            minimumDegree;
                        cliqueAggregateList.Remove(
                            indexOfNodeWithMininumDegree);
                    }

                    cliqueGraph.Remove(
                        indexOfNodeWithMininumDegree);
                }
            }

            // The bucket is removed before DegreeUpdate runs, so vertices put back at this same
            // degree land in a fresh set and are not dropped with the old one.
            degreeNodeList.Remove(minimumDegree);
            DegreeUpdate(ref nodesThatNeedDegreeUpdate,
                ref cliqueGraph, ref degreeNodeList,
                ref marker);
        }

        return ordering;
    }

    /// <summary>
    /// For each neighbour still alive (marker -1 or higher), either absorbs it or joins it to the
    /// clique, then takes it out of the bucket keyed by its previous marker. A bucket is dropped
    /// once it is empty, so an emptied bucket is not picked as the minimum.
    /// </summary>
    private static void MarkNeigboursForDegreeUpdate(
        ref HashSet<int> aList,
        ref int minimumDegree,
        int aMinimumDegreeNode,
        ref List<int> nodesThatNeedDegreeUpdate,
        ref SortedDictionary<int, HashSet<int>>
            aCliqueGraph,
        ref SortedDictionary<int, HashSet<int>>
            aDegreeNodeList,
        ref SortedDictionary<int, List<int>>
            aCliqueAggregateList,
        ref int[] marker)
    {
        foreach (int neighbour in aList)
        {
            if (marker[neighbour] >= -1)
            {
                // The marker is saved first because MergeNeigboursBeforeElimination overwrites it
                // with -1 or -2, and the old value names the bucket to leave. No bucket has key
                // -1, so a neighbour already at -1 from this batch finds nothing below.
                int oldMarker = marker[neighbour];
                MergeNeigboursBeforeElimination(
                    ref aList, ref minimumDegree,
                    aMinimumDegreeNode, neighbour,
                    ref nodesThatNeedDegreeUpdate,
                    ref aCliqueGraph,
                    ref aCliqueAggregateList,
                    ref marker);
                HashSet<int>? nodeList = null;
                if (aDegreeNodeList.TryGetValue(oldMarker,
                        out nodeList))
                {
                    nodeList.Remove(neighbour);
                    if (nodeList.Count == 0)
                    {
                        aDegreeNodeList.Remove(oldMarker);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Absorbs the neighbour when its marker equals minimumDegree + 1 and its set, without the
    /// eliminated vertex, equals aList. It is then marked -2, leaves the clique graph, and its
    /// aggregate is appended to the eliminated vertex's so it is numbered right after it. Otherwise
    /// the neighbour is marked -1, gains every other vertex of aList as a neighbour, and is queued
    /// for DegreeUpdate.
    /// </summary>
    private static void MergeNeigboursBeforeElimination(
        ref HashSet<int> aList,
        ref int minimumDegree,
        int aMinimumDegreeNode, int neighbour,
        ref List<int> nodesThatNeedDegreeUpdate,
        ref SortedDictionary<int, HashSet<int>>
            aCliqueGraph,
        ref SortedDictionary<int, List<int>>
            aCliqueAggregateList,
        ref int[] marker)
    {
        if (marker[neighbour] == minimumDegree + 1)
        {
            if (aCliqueGraph.TryGetValue(neighbour,
                    out HashSet<int>? neighbourNodes))
            {
                neighbourNodes.Remove(
                    aMinimumDegreeNode);

                // SetEquals compares the contents of both sets.
                if (aList.SetEquals(neighbourNodes))
                {
                    marker[neighbour] = -2;
                    aCliqueGraph.Remove(neighbour);
                    List<int>? nodesEliminated = null;

                    if (aCliqueAggregateList.TryGetValue(
                            aMinimumDegreeNode,
                            out nodesEliminated))
                    {
                        List<int>? neighbourEliminated = null;
                        if (aCliqueAggregateList.TryGetValue(
                                neighbour,
                                out neighbourEliminated))
                        {
                            nodesEliminated.AddRange(
                                neighbourEliminated);
                            aCliqueAggregateList.Remove(
                                neighbour);
                        }
                    }

                    return;
                }
            }
            else
            {
                // A neighbour with the absorbing marker but no clique-graph entry is left as it is
                // and is not queued.
                return;
            }
        }

        // A value of -1 keeps this node out of later absorption attempts in the same batch,
        // because absorption requires a marker of minimumDegree + 1.
        marker[neighbour] = -1;

        if (aCliqueGraph.TryGetValue(neighbour,
                out HashSet<int>? neighbourNodesForUpdate))
        {
            neighbourNodesForUpdate.Remove(
                aMinimumDegreeNode);
            // Adding the rest of aList makes the eliminated vertex's neighbours pairwise adjacent;
            // the HashSet ignores vertices already present.
            foreach (int node in aList)
            {
                if (node != neighbour)
                {
                    neighbourNodesForUpdate.Add(node);
                }
            }
        }

        // Queued even without a clique-graph entry; DegreeUpdate skips such vertices.
        nodesThatNeedDegreeUpdate.Add(neighbour);
    }

    /// <summary>
    /// Recomputes each queued vertex's degree from its current set, stores it in marker, and adds
    /// the vertex to that degree's bucket, creating the bucket if needed.
    /// </summary>
    private static void DegreeUpdate(
        ref List<int> nodesThatNeedDegreeUpdate,
        ref SortedDictionary<int, HashSet<int>>
            aCliqueGraph,
        ref SortedDictionary<int, HashSet<int>>
            aDegreeNodeList, ref int[] marker)
    {
        foreach (int node in nodesThatNeedDegreeUpdate)
        {
            if (aCliqueGraph.TryGetValue(node,
                    out HashSet<int>? degreeNodes))
            {
                // Removals are collected first because a HashSet cannot be changed while it is
                // being enumerated. Example: a set {v, e, a, b} with e marked -2 loses v and e,
                // giving degree 2.
                List<int> nodesToBeRemoved =
                    [];
                foreach (int neighbour in degreeNodes)
                {
                    if (marker[neighbour] == -2 ||
                        neighbour == node)
                    {
                        nodesToBeRemoved.Add(
                            neighbour);
                    }
                }

                foreach (int removeNode in
                         nodesToBeRemoved)
                {
                    degreeNodes.Remove(removeNode);
                }

                int degree = degreeNodes.Count;
                marker[node] = degree;
                HashSet<int>? nodes = null;
                if (aDegreeNodeList.TryGetValue(degree,
                        out nodes))
                {
                    nodes.Add(node);
                }
                else
                {
                    nodes = new HashSet<int>();
                    nodes.Add(node);
                    aDegreeNodeList.Add(degree, nodes);
                }
            }
        }
    }

    /// <summary>
    /// Numbers the adjacency lists from 1 in enumeration order. Each vertex starts with its list as
    /// its set, an aggregate holding only itself, and list.Count - 1 as its marker and bucket key,
    /// so a list of 4 entries puts the vertex in bucket 3.
    /// </summary>
    private static void InitializeForAMinimumDegreeOrdering(
        ref AdjacencyStructure aFullGraph,
        ref SortedDictionary<int, HashSet<int>>
            aCliqueGraph,
        ref SortedDictionary<int, HashSet<int>>
            aDegreeNodeList,
        ref SortedDictionary<int, List<int>>
            aCliqueAggregateList, ref int[] marker)
    {
        int i = 0;
        foreach (List<int> list in aFullGraph)
        {
            int node = list.Count - 1;
            aCliqueGraph.Add(++i,
                new HashSet<int>(list));
            List<int> e = [];
            e.Add(i);
            aCliqueAggregateList.Add(i, e);
            marker[i] = node;
            HashSet<int>? nodes = null;
            if (aDegreeNodeList.TryGetValue(node,
                    out nodes))
            {
                nodes.Add(i);
            }
            else
            {
                nodes = new HashSet<int>();
                nodes.Add(i);
                aDegreeNodeList.Add(node, nodes);
            }
        }
    }
}
