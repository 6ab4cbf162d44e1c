/*
 * Computes a profile-reducing ordering. It finds pseudo-diameter endpoints, builds a level
 * structure rooted at the start vertex, then SLN greedily numbers vertices by priority. In SLN,
 * Permutation holds priorities, and InversePermutation holds a status (-2 unreached, -1 queued, 0
 * active) or the new number.
 */
namespace MELVENIX.Sesam.Sif.Graph;

public static class SloanProfileOrdering
{
  public static Ordering ComputeASloanOrdering(ref AdjacencyStructure aFullGraph)
  {
    int startNode;
    int endNode;
    GraphAlgorithms.FindAPseudoDiameterInAGraph(out startNode, out endNode, ref aFullGraph);

    AdjacencyStructure adjacencyLevels = aFullGraph.BuildRootedLevelStructure(startNode);

    return SLN(startNode, ref adjacencyLevels, ref aFullGraph);
  }

  /// <summary>
  /// SLN is the second (and main) phase of the algorithm.
  /// </summary>
  public static Ordering SLN(int aStartNode, ref AdjacencyStructure aRootedLevelsStructure, ref AdjacencyStructure aFullGraph)
  {
    Ordering ordering = new Ordering(aFullGraph.NumberOfVertices);

    int npnum = 0;

    int[] star = new int[aFullGraph.NumberOfVertices + 1];
    star[0] = -1;

    // The first level gets priority base numberOfLevels - 1 and each later level one less, minus
    // twice the degree; with 4 levels, a first-level vertex of degree 3 gets 3 - 6 = -3.
    int i = aRootedLevelsStructure.GetNumberOfLevels();
    foreach (List<int> levelSet in aRootedLevelsStructure)
    {
      i--;

      foreach (int node in levelSet)
      {
        ordering.Permutation[node] = i - (aFullGraph.GetDegreeOfNode(node) * 2);
        ordering.InversePermutation[node] = -2;
        // Only star[1..k] is read as the candidate queue; these fills are overwritten as vertices
        // are queued.
        star[node] = node;
      }
    }

    int k = 1;
    star[k] = aStartNode;
    ordering.InversePermutation[aStartNode] = -1;

    while (k > 0)
    {
      int j = 1;
      int sig = ordering.Permutation[star[1]];
      // Linear scan for the highest priority; strict > keeps the earliest candidate on ties.
      for (int i1 = 2; i1 < k + 1; i1++)
      {
        int e = ordering.Permutation[star[i1]];
        if (e > sig)
        {
          j = i1;
          sig = e;
        }
      }

      int node = star[j];

      // Swap-remove: the last candidate fills the vacated slot.
      star[j] = star[k];
      k--;

      // A vertex numbered straight from status -1 first raises its neighbours by 2 and queues the
      // unreached ones.
      if (ordering.InversePermutation[node] == -1)
      {
        List<int> iset = aFullGraph.GetListOfNeighbours(node);
        foreach (int item in iset)
        {
          ordering.Permutation[item] = ordering.Permutation[item] + 2;
          if (ordering.InversePermutation[item] == -2)
          {
            k++;
            star[k] = item;
            ordering.InversePermutation[item] = -1;
          }
        }
      }

      // node is moved to the RearrangedOrdering

      npnum = npnum + 1;
      ordering.InversePermutation[node] = npnum;

      // examine the neighbours and update their priorities, remove from the set any numbered node 

      var neighbours = aFullGraph.GetListOfNeighbours(node);
      foreach (int item in neighbours)
      {
        // Queued neighbours become active, and both they and their own neighbours gain 2, so
        // unreached vertices enter the queue.
        if (ordering.InversePermutation[item] == -1)
        {
          ordering.Permutation[item] = ordering.Permutation[item] + 2;
          ordering.InversePermutation[item] = 0;

          List<int> iset1 = aFullGraph.GetListOfNeighbours(item);
          foreach (int item1 in iset1)
          {
            ordering.Permutation[item1] = ordering.Permutation[item1] + 2;
            if (ordering.InversePermutation[item1] == -2)
            {
              k++;
              star[k] = item1;
              ordering.InversePermutation[item1] = -1;
            }
          }
        }
      }

    }

    // Overwrites the priorities with new-to-old positions built from the numbers.
    ordering.ComputeThePermutation();

    return ordering;
  }
}
