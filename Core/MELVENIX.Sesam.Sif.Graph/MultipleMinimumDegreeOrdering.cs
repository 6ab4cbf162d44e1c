/*
 * Computes a fill-reducing multiple minimum degree ordering of an undirected graph given as
 * adjacency columns. MinimumDegreeInitialization copies the graph into 1-based xadj/adj arrays
 * without self entries and threads each vertex into a doubly linked list by degree. Isolated
 * vertices are numbered first. EliminateNodes then repeatedly takes every vertex of the current
 * minimum degree, turns it into an element with UpdateTheElementGraph, and recomputes affected
 * degrees with UpdateTheDegreeOfAffectedNodes. Two Ordering objects act as shared work arrays: the
 * result's Parent holds list heads, InversePermutation forward links or negative elimination
 * numbers, and Permutation back links; scratch holds supernode sizes, a list link and visit
 * markers. ComputeTheMinimumDegreeOrdering finally turns this state into a permutation and its
 * inverse.
 */
namespace MELVENIX.Sesam.Sif.Graph;

public static class MultipleMinimumDegreeOrdering
{
  /// <summary>
  /// Serves both as the ceiling for the marker tag and as a flag: a marker equal to it pins
  /// absorbed or isolated vertices so ResetTheMarker keeps them, and -LargestInteger in Permutation
  /// keeps a vertex out of every degree list.
  /// </summary>
  private static readonly int LargestInteger = int.MaxValue;
  /// <summary>
  ///   MODEL : GENERAL(2), ALGORITHM : Minimum Degree, METHOD : Multiple Minimum
  ///           Degree, CONSTRUCTION : NONE, DATATYPE : STANDARD, ORIENTATION : NONE,
  ///           MEMBERSHIP : NONE, SOLUTION : INITIAL, GRAPH : Undirected, GRAPHS : Single, GRAPHSIZE : 0, GRAPHCOMP : CONNECTED(1N)
  /// </summary>

  public static Ordering ComputeAMinimumDegreeOrdering(ref AdjacencyStructure aFullGraph)
  {
    // An empty graph yields null rather than an empty Ordering.
    if (aFullGraph.NumberOfVertices > 0)
    {
      Ordering aMinimumDegreeOrdering = new Ordering(aFullGraph.NumberOfVertices);
      aMinimumDegreeOrdering.AllocateParent();

      Ordering scratch = new Ordering(aFullGraph.NumberOfVertices);
      scratch.AllocateParent();

      // xadj is 1-based, and xadj[n+1] is the end sentinel, hence n+2 slots.
      int[] xadj = new int[aFullGraph.NumberOfVertices + 2];
      // Sized for every entry except one self entry per vertex, plus unused slot 0; for example, 3
      // vertices with 7 entries (3 self, 4 off-diagonal) give 5 slots.
      int[] adj = new int[aFullGraph.NumberOfEntries - aFullGraph.NumberOfVertices + 1];

      MinimumDegreeInitialization(ref aFullGraph, ref xadj, ref adj, ref aMinimumDegreeOrdering, ref scratch);

      // Next elimination number to hand out, starting at 1.
      int numberedNodes = 1;

      EliminateIsolatedNodes(ref numberedNodes, ref aMinimumDegreeOrdering, ref scratch);

      // The main elimination is skipped when isolated vertices already used every number.
      if (numberedNodes < aFullGraph.NumberOfVertices + 1)
        EliminateNodes(ref numberedNodes, ref xadj, ref adj, ref aMinimumDegreeOrdering, ref scratch);

      ComputeTheMinimumDegreeOrdering(ref aMinimumDegreeOrdering, ref scratch);

      return aMinimumDegreeOrdering;
    }

    return null;
  }

  private static void EliminateNodes(ref int numberedNodes, ref int[] xadj, ref int[] adj, ref Ordering aMinimumDegreeOrdering, ref Ordering scratch)
  {
    // Vertices whose scratch.Parent marker is below tag count as unvisited in the current pass.
    int tag = 1;
    // With delta 0, mdlmt equals mdeg, so each round eliminates only vertices of exactly the
    // current minimum degree; a negative delta would end a round after one vertex.
    int delta = 0;
    // List 1 (degree 0) was consumed by EliminateIsolatedNodes. mdeg is a list index equal to
    // degree + 1, so it starts at the degree-1 list.
    aMinimumDegreeOrdering.Parent[1] = 0;
    int mdeg = 2;

    bool orderingComputationDone = false;

    for (; ; )
    {
      while (aMinimumDegreeOrdering.Parent[mdeg] <= 0)
        mdeg++;

      int mdlmt = mdeg + delta;
      int ehead = 0;

      for (; ; )
      {
        // find a node of minimum degree. mdlmt is the degree of the nodes needed to be searched.

        int firstNodeOfTheGivenDegree = aMinimumDegreeOrdering.Parent[mdeg];

        // When the list empties during a round, the search moves to the next index, and the round
        // ends once it passes mdlmt.
        if (firstNodeOfTheGivenDegree <= 0)
        {
          mdeg++;
          if (mdeg <= mdlmt)
            continue;
        }

        if (mdeg > mdlmt) // no node with the desired degree could be found
          break;

        int theMdnode = firstNodeOfTheGivenDegree;
        // Pops the list head: its forward link becomes the new head, whose back link is set to
        // -mdeg to mark it as head of list mdeg.
        aMinimumDegreeOrdering.Parent[mdeg] = aMinimumDegreeOrdering.InversePermutation[theMdnode];

        if (aMinimumDegreeOrdering.InversePermutation[theMdnode] > 0)
          aMinimumDegreeOrdering.Permutation[aMinimumDegreeOrdering.InversePermutation[theMdnode]] = -mdeg;

        // A negative InversePermutation now means eliminated, with this number.
        aMinimumDegreeOrdering.InversePermutation[theMdnode] = -numberedNodes;
        // Adds degree (mdeg - 1) plus supernode size minus 1; for example, mdeg 4 and size 2 add
        // 4.
        aMinimumDegreeOrdering.NumberOfSubscripts += mdeg + scratch.Permutation[theMdnode] - 2;
        // This supernode takes all remaining numbers, so the ordering is complete and no graph
        // update is needed.
        if (numberedNodes + scratch.Permutation[theMdnode] > aMinimumDegreeOrdering.NumberOfVertices)
        {
          orderingComputationDone = true;
          break;
        }

        tag++;

        if (tag >= LargestInteger)
          tag = ResetTheMarker(ref scratch);

        // Turns theMdnode into an element and takes its reach out of the degree lists, so later
        // picks in this round are not adjacent to it.
        UpdateTheElementGraph(ref theMdnode, ref tag, ref xadj, ref adj, ref aMinimumDegreeOrdering, ref scratch);

        // The whole supernode receives consecutive numbers starting at the one stored for
        // theMdnode.
        numberedNodes += scratch.Permutation[theMdnode];
        // Chains this round's new elements through scratch.InversePermutation for the degree
        // update.
        scratch.InversePermutation[theMdnode] = ehead;
        ehead = theMdnode;

        if (delta < 0)
          break;
      }

      if (orderingComputationDone || numberedNodes > aMinimumDegreeOrdering.NumberOfVertices) break;

      // Recomputes degrees of every vertex touched in this round and may lower mdeg for the next
      // round.
      UpdateTheDegreeOfAffectedNodes(ref ehead, ref mdeg, ref tag, ref delta, ref xadj, ref adj, ref aMinimumDegreeOrdering, ref scratch);
    }
  }

  private static void UpdateTheDegreeOfAffectedNodes(ref int ehead, ref int mdeg, ref int tag, ref int delta, ref int[] xadj, ref int[] adj, ref Ordering aMinimumDegreeOrdering, ref Ordering scratch)
  {
    // mtag is computed once and sets how far etag sits above tag for each element.
    int mtag = mdeg + delta;

    int enode = ehead;

    while (enode > 0)
    {
      // Vertices of this element's reach get marker etag, which stays at or above tag while tag
      // grows by one per updated vertex. They therefore keep counting as visited in the per-vertex
      // passes.
      int etag = tag + mtag;
      if (etag >= LargestInteger)
      {
        tag = ResetTheMarker(ref scratch);
        etag = tag + mtag;
      }

      int hnode = 0;
      int unode = 0;
      int deg0 = 0;

      // Walks the element's adjacency across linked blocks: a negative entry -x continues in x's
      // storage and 0 ends it. deg0 sums the sizes of all live vertices in the reach.
      int scan1 = enode;

      for (; ; )
      {
        int scan2first = xadj[scan1];
        int scan2lastFirst = xadj[scan1 + 1] - 1;
        bool gonext1 = true;
        for (int scan2 = scan2first; scan2 <= scan2lastFirst; scan2++)
        {
          int scan = adj[scan2];
          scan1 = -scan;
          if (scan < 0)
          {
            gonext1 = false;
            break;
          }

          if (scan == 0)
            break;

          if (scratch.Permutation[scan] != 0)
          {
            deg0 += scratch.Permutation[scan];
            scratch.Parent[scan] = etag;
            if (aMinimumDegreeOrdering.Permutation[scan] == 0)
            {
              // InversePermutation 2 means exactly one retained neighbour besides this element;
              // such vertices go to the hnode list and all others to the unode list.
              if (aMinimumDegreeOrdering.InversePermutation[scan] == 2)
              {
                scratch.InversePermutation[scan] = hnode;
                hnode = scan;
              }
              else
              {
                scratch.InversePermutation[scan] = unode;
                unode = scan;
              }
            }
          }
        }
        if (gonext1) break;
      }

      // search through the vertices in the list with head hnode, then through those in the list
      // with head unode, compute the degree, and insert each vertex into the list of its degree.

      for (int iflag = 1; iflag >= 0; iflag--)
      {
        int scan = iflag == 1 ? hnode : unode;

        while (scan > 0)
        {
          // Skips vertices already updated through another element, which now have a negative list
          // index, and vertices flagged -LargestInteger.
          if (aMinimumDegreeOrdering.Permutation[scan] == 0)
          {
            tag++;
            int deg = deg0;

            if (iflag == 1)
            {
              // For an hnode vertex, the only other neighbour is its first entry, or the second
              // entry when the first is enode itself.
              int elmnt1 = xadj[scan];
              int nxtenz = adj[elmnt1];
              if (nxtenz == enode)
                nxtenz = adj[elmnt1 + 1];

              scan1 = nxtenz;
              // A non-negative value means a live vertex, so only its size is added; otherwise it
              // is an element whose unseen vertices are counted.
              if (aMinimumDegreeOrdering.InversePermutation[nxtenz] >= 0)
                deg += scratch.Permutation[nxtenz];
              else
              {
                for (; ; )
                {
                  int elmnt2first = xadj[scan1];
                  int elmnt2last = xadj[scan1 + 1] - 1;
                  bool gonext1 = true;
                  for (int elmnt2 = elmnt2first; elmnt2 <= elmnt2last; elmnt2++)
                  {
                    int scan2 = adj[elmnt2];
                    if (scan2 == scan)
                      continue;
                    if (scan2 < 0)
                    {
                      scan1 = -scan2;
                      gonext1 = false;
                      break;
                    }
                    if (scan2 == 0)
                    {
                      break;
                    }
                    if (scratch.Permutation[scan2] != 0)
                    {
                      if (scratch.Parent[scan2] < tag)
                      {
                        scratch.Parent[scan2] = tag;
                        deg += scratch.Permutation[scan2];
                      }
                      else
                      {
                        // A vertex seen in both elements with a single other neighbour is
                        // indistinguishable from scan and is absorbed into it. Any other such
                        // vertex is flagged -LargestInteger, so it gets no degree update and stays
                        // out of the lists until a later element's reach resets it.
                        if (aMinimumDegreeOrdering.Permutation[scan2] == 0)
                        {
                          if (aMinimumDegreeOrdering.InversePermutation[scan2] != 2)
                          {
                            if (aMinimumDegreeOrdering.Permutation[scan2] == 0)
                              aMinimumDegreeOrdering.Permutation[scan2] = -LargestInteger;
                          }
                          else
                          {
                            scratch.Permutation[scan] += scratch.Permutation[scan2];
                            scratch.Permutation[scan2] = 0;
                            scratch.Parent[scan2] = LargestInteger;
                            aMinimumDegreeOrdering.InversePermutation[scan2] = -scan;
                            aMinimumDegreeOrdering.Permutation[scan2] = -LargestInteger;
                          }
                        }
                      }
                    }
                  }
                  if (gonext1) break;
                }
              }
            }
            else
            {
              // For a unode vertex, each unseen neighbour's size is counted, or, for an element,
              // the sizes of its unseen vertices.
              int elmnt1first = xadj[scan];
              int elmnt1last = xadj[scan + 1] - 1;
              for (int elmnt1 = elmnt1first; elmnt1 <= elmnt1last; elmnt1++)
              {
                int nabor = adj[elmnt1];
                if (nabor == 0)
                  break;

                if (scratch.Parent[nabor] < tag)
                {
                  scratch.Parent[nabor] = tag;
                  scan1 = nabor;
                  if (aMinimumDegreeOrdering.InversePermutation[nabor] >= 0)
                    deg += scratch.Permutation[nabor];
                  else
                  {
                    for (; ; )
                    {
                      int elmnt2first = xadj[scan1];
                      int elmnt2last = xadj[scan1 + 1] - 1;
                      bool gonext1 = true;
                      for (int elmnt2 = elmnt2first; elmnt2 <= elmnt2last; elmnt2++)
                      {
                        int scan2 = adj[elmnt2];
                        if (scan2 < 0)
                        {
                          scan1 = -scan2;
                          gonext1 = false;
                          break;
                        }
                        if (scan2 == 0)
                          break;

                        if (scratch.Parent[scan2] < tag)
                        {
                          scratch.Parent[scan2] = tag;
                          deg += scratch.Permutation[scan2];
                        }
                      }
                      if (gonext1) break;
                    }
                  }
                }
              }
            }

            // Converts the degree to a list index: deg 6 with own size 2 gives index 5, which
            // means degree 4.
            int deg1 = deg - scratch.Permutation[scan] + 1;
            int fnode = aMinimumDegreeOrdering.Parent[deg1];
            // Pushes scan at the head of list deg1, with -deg1 as its back link.
            aMinimumDegreeOrdering.InversePermutation[scan] = fnode;
            aMinimumDegreeOrdering.Permutation[scan] = -deg1;

            if (fnode > 0)
              aMinimumDegreeOrdering.Permutation[fnode] = scan;

            // place the node in the linked list for the degree.

            aMinimumDegreeOrdering.Parent[deg1] = scan;
            // update min deg;
            if (deg1 < mdeg)
              mdeg = deg1;
          }

          scan = scratch.InversePermutation[scan];
        }
      }

      // Jumping to etag makes this element's markers older than any tag used for the next element.
      tag = etag;
      enode = scratch.InversePermutation[enode];
    } // end of while
  }

  private static void UpdateTheElementGraph(ref int mdnode, ref int tag, ref int[] xadj, ref int[] adj, ref Ordering aMinimumDegreeOrdering, ref Ordering scratch)
  {
    // Marks mdnode so that it is purged from its neighbours' lists below.
    scratch.Parent[mdnode] = tag;
    int elmnt1first = xadj[mdnode];
    int elmnt1last = xadj[mdnode + 1] - 1;

    int r = 0;

    // nsingle is the write cursor; ndense is the last slot of the current block, kept for a link
    // to more storage.
    int nsingle = elmnt1first;
    int ndense = elmnt1last;

    for (int elmnt1 = elmnt1first; elmnt1 <= elmnt1last; elmnt1++)
    {
      int scan1 = adj[elmnt1];
      if (scan1 == 0)
        break;

      if (scratch.Parent[scan1] < tag)
      {
        scratch.Parent[scan1] = tag;
        // A negative InversePermutation marks an already eliminated vertex. These are chained
        // through scratch.InversePermutation for merging, while live neighbours are compacted to
        // the front of mdnode's block.
        if (aMinimumDegreeOrdering.InversePermutation[scan1] < 0) // this is a node
        {
          scratch.InversePermutation[scan1] = r;
          r = scan1;
        }
        else // this is an element
        {
          adj[nsingle++] = scan1;
        }
      }
    }

    int scan2 = 0;
    // put all elements in the adjacency list of node r at the end of the adj.
    // then all nodes of r will be put in the adjacency list of scan1 (in dense storage format).

    while (r > 0)
    {
      // The reserved last slot links to r's storage. When a block fills, writing continues in the
      // block named by that slot, so merged elements' storage is reused.
      adj[ndense] = -r;
      scan2 = r;

      for (; ; )
      {
        int numberOfElements1first = xadj[scan2];
        int numberOfElements1last = xadj[scan2 + 1] - 1;
        bool gonext1 = true;
        int scan1;
        for (int numberOfElements1 = numberOfElements1first; numberOfElements1 <= numberOfElements1last; numberOfElements1++)
        {
          scan1 = adj[numberOfElements1];
          scan2 = -scan1;
          if (scan1 == 0)
            break;

          if (scan1 < 0)
          {
            gonext1 = false;
            break;
          }

          // Each live vertex of the merged elements is added once.
          if (scratch.Parent[scan1] < tag && aMinimumDegreeOrdering.InversePermutation[scan1] >= 0)
          {
            scratch.Parent[scan1] = tag;

            while (nsingle >= ndense)
            {
              scan2 = -adj[ndense];
              nsingle = xadj[scan2];
              ndense = xadj[scan2 + 1] - 1;
            }
            adj[nsingle++] = scan1;
          }
        }
        if (gonext1) break;
      }
      r = scratch.InversePermutation[r];
    }

    // A 0 terminates the list when the last block has slack.
    if (nsingle <= ndense)
      adj[nsingle] = 0;

    // Second pass over the new reach of mdnode.
    scan2 = mdnode;
    for (; ; )
    {
      int scannode2first = xadj[scan2];
      int scannode2last = xadj[scan2 + 1] - 1;
      bool gonext1 = true;
      for (int scannode2 = scannode2first; scannode2 <= scannode2last; scannode2++)
      {
        int scan1 = adj[scannode2];
        scan2 = -scan1;
        if (scan1 < 0)
        {
          gonext1 = false;
          break;
        }
        if (scan1 == 0)
          break;

        // Unlinks the vertex from its degree list. A negative back link means it was the head of
        // list -unode, so the head moves to its forward link.
        int unode = aMinimumDegreeOrdering.Permutation[scan1];
        if (unode != 0 && unode != -LargestInteger)
        {
          int hnode = aMinimumDegreeOrdering.InversePermutation[scan1];

          if (hnode > 0)
            aMinimumDegreeOrdering.Permutation[hnode] = unode;

          if (unode > 0)
            aMinimumDegreeOrdering.InversePermutation[unode] = hnode;

          int invInvP = -unode;
          if (unode < 0)
            aMinimumDegreeOrdering.Parent[invInvP] = hnode;
        }

        // Purges tagged entries (mdnode, merged elements and other reach vertices), keeping the
        // other elements and vertices outside the reach.
        int elmt2first = xadj[scan1];
        int elmt2last = xadj[scan1 + 1] - 1;
        int ne = elmt2first;
        for (int elmt2 = elmt2first; elmt2 <= elmt2last; elmt2++)
        {
          int scan2Nodes = adj[elmt2];
          if (scan2Nodes == 0)
            break;
          if (scratch.Parent[scan2Nodes] < tag)
            adj[ne++] = scan2Nodes;
        }

        int n = ne - elmt2first;
        // With nothing left, the vertex's whole neighbourhood is mdnode's element, so it is
        // absorbed into mdnode's supernode.
        if (n <= 0)
        {
          scratch.Permutation[mdnode] += scratch.Permutation[scan1];
          scratch.Permutation[scan1] = 0;
          scratch.Parent[scan1] = LargestInteger;
          aMinimumDegreeOrdering.InversePermutation[scan1] = -mdnode;
          aMinimumDegreeOrdering.Permutation[scan1] = -LargestInteger;
        }
        else
        {
          // Stores the retained count + 1 (2 feeds the hnode test), sets Permutation to 0 to mark
          // a pending degree update, and appends mdnode as an element.
          aMinimumDegreeOrdering.InversePermutation[scan1] = n + 1;
          aMinimumDegreeOrdering.Permutation[scan1] = 0;
          adj[ne++] = mdnode;

          if (ne <= elmt2last)
            adj[ne] = 0;
        }
      }
      if (gonext1) break;
    }
  }

  private static int ResetTheMarker(ref Ordering scratch)
  {
    // Clears every marker except the LargestInteger flags; 1 becomes the new tag.
    for (int iv = 1; iv <= scratch.NumberOfVertices; iv++)
      if (scratch.Parent[iv] < LargestInteger)
        scratch.Parent[iv] = 0;
    return 1;
  }

  private static void ComputeTheMinimumDegreeOrdering(ref Ordering aMinimumDegreeOrdering, ref Ordering scratch)
  {
    // Permutation is to be temporarily used as the inverse permutation
    for (int ip = 1; ip < aMinimumDegreeOrdering.NumberOfVertices + 1; ip++)
    {
      // nodes numbered in the elimination are permutation < 1
      if (scratch.Permutation[ip] < 1)
        aMinimumDegreeOrdering.Permutation[ip] = aMinimumDegreeOrdering.InversePermutation[ip];
      else
        aMinimumDegreeOrdering.Permutation[ip] = -aMinimumDegreeOrdering.InversePermutation[ip];
    }

    // After the first loop, representatives hold their positive elimination number and absorbed
    // vertices hold -representative.
    for (int ip = 1; ip < aMinimumDegreeOrdering.NumberOfVertices + 1; ip++)
    {
      // trace the supernode of the node ip to ensure that permutation(ip) is positive
      if (aMinimumDegreeOrdering.Permutation[ip] < 1)
      {
        // Follows -Permutation links up to the root representative.
        int frstnd = ip;
        for (; ; )
        {
          if (aMinimumDegreeOrdering.Permutation[frstnd] >= 1)
            break;

          frstnd = -aMinimumDegreeOrdering.Permutation[frstnd];
        }

        int sup = frstnd;

        // Absorbed vertices are numbered after their root using a counter stored in the root; a
        // root numbered 5 with two absorbed vertices gives them 6, then 7.
        int ten = aMinimumDegreeOrdering.Permutation[sup] + 1;
        aMinimumDegreeOrdering.InversePermutation[ip] = -ten;
        aMinimumDegreeOrdering.Permutation[sup] = ten;

        // ensure that every node in the supernode has a negative permutation entry

        int istop = ip;
        // Path compression: every vertex on the path now points straight at the root.
        for (; ; )
        {
          int j = -aMinimumDegreeOrdering.Permutation[istop];

          if (j <= 0) break;

          aMinimumDegreeOrdering.Permutation[istop] = -sup;
          istop = j;
        }
      }
    }

    // do the permutations.
    for (int ip = 1; ip < aMinimumDegreeOrdering.NumberOfVertices + 1; ip++)
    {
      // Flips InversePermutation to positive old-to-new numbers and fills Permutation as
      // new-to-old.
      int ten = -aMinimumDegreeOrdering.InversePermutation[ip];
      aMinimumDegreeOrdering.InversePermutation[ip] = ten;
      aMinimumDegreeOrdering.Permutation[ten] = ip;
    }
  }

  private static void EliminateIsolatedNodes(ref int numberedNodes, ref Ordering aMinimumDegreeOrdering, ref Ordering scratch)
  {
    int nextIndex = aMinimumDegreeOrdering.Parent[1];

    while (nextIndex > 0)
    {
      int node = nextIndex;
      // The forward link is read before InversePermutation is overwritten with the number.
      nextIndex = aMinimumDegreeOrdering.InversePermutation[node];

      // place expeliminated node in a supernode of its own, by flagging its parent with the maximum unsigned integer
      scratch.Parent[node] = LargestInteger;

      aMinimumDegreeOrdering.InversePermutation[node] = -numberedNodes;
      numberedNodes++;
    }

    // Both counters start at the number of isolated vertices; EliminateNodes later adds to
    // NumberOfSubscripts.
    aMinimumDegreeOrdering.NumberOfSubscripts = numberedNodes - 1;
    aMinimumDegreeOrdering.NumberOfEntriesInFactor = numberedNodes - 1;
  }

  private static void MinimumDegreeInitialization(ref AdjacencyStructure aFullGraph, ref int[] xadj, ref int[] adj, ref Ordering aMinimumDegreeOrdering, ref Ordering scratch)
  {
    int node = 0;
    int adjStart = 1;

    // The k-th enumerated column is vertex k.
    foreach (List<int> column in aFullGraph)
    {
      node++;

      int degreeExludingItself = 0;

      xadj[node] = adjStart;
      foreach (int i in column)
      {
        if (i == node)
          continue;

        degreeExludingItself++;
        adj[adjStart] = i;
        adjStart++;
      }

      // For example, vertex 3 with column {1, 3, 5} has degree 2 and goes to list Parent[3].
      int parentListIndex = degreeExludingItself + 1;
      // Nodes are put into the linked list with index degreeExludingItself + 1.

      int oldLastNodeInTheList = aMinimumDegreeOrdering.Parent[parentListIndex];

      aMinimumDegreeOrdering.InversePermutation[node] = oldLastNodeInTheList;
      aMinimumDegreeOrdering.Parent[parentListIndex] = node;

      if (oldLastNodeInTheList > 0)
        aMinimumDegreeOrdering.Permutation[oldLastNodeInTheList] = node;

      // A negative back link marks the list head and stores its list index.
      aMinimumDegreeOrdering.Permutation[node] = -parentListIndex;

      scratch.Permutation[node] = 1;
    }

    // End sentinel, so xadj[node + 1] - 1 bounds every vertex's block.
    xadj[aFullGraph.NumberOfVertices + 1] = adjStart;
  }
}
