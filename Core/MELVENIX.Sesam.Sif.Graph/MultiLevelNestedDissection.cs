/*
 * Splits a graph into two parts of near-equal weight. A breadth-first region grown from random
 * seeds becomes part 1; then boundary, degree and cut data are computed and vertices are moved
 * toward balance. Vertices and most arrays are indexed from 1: where[v] holds part 1 or 2,
 * pwgts[1] and pwgts[2] hold the part weights, and tpwgts[0] and tpwgts[1] hold their targets.
 * DivideIntoTwoParts runs SetUpData, which allocates the shared arrays and seeds random, before
 * Init2WayPartition. With the default IType that calls GrowBisection, which ends with
 * Compute2WayPartitionParams and then Balance2Way.
 */
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.Graph;

namespace MELVENIX.Sesam.Sif.Graph;

/*
----------------------------------------------------------------------------
-- The code below is a replication of the C code in METIS                 --
----------------------------------------------------------------------------
*/

internal class Defaults
{
    /// <summary>
    /// Init2WayPartition runs GrowBisection only when ControlData.IType equals this value; any
    /// other value goes to RandomBisection.
    /// </summary>
    internal const int IPART_GGPKL = 1;
    /// <summary>
    /// Number of growth passes in GrowBisection: LARGENIPARTS for graphs above
    /// ControlData.CoarsenTo vertices, SMALLNIPARTS otherwise.
    /// </summary>
    internal const int LARGENIPARTS = 8;
    internal const int SMALLNIPARTS = 3;

    internal const int PLUS_GAINSPAN = 500;
    internal const int NEG_GAINSPAN = 500;
}

public class ControlData
{
    /// <summary>
    /// UBFactor 1.05 widens or narrows each target part weight by that factor for the growth bounds
    /// and the balance tests. CoarsenTo 10 is the vertex count at or below which fewer growth
    /// passes are made.
    /// </summary>
    public ControlData()
    {
        IType = Defaults.IPART_GGPKL;
        UBFactor = 1.05f;
        CoarsenTo = 10;
    }

    public float UBFactor { get; set; }
    public int CoarsenTo { get; set; }
    public int IType { get; set; }
}

public class MultiLevelNestedDissection
{
    // Variables
    private ControlData ctrl;

    private int[] adjwgt; // normally a 0 based array, replaced with a 1 based
    /// <summary>
    /// Sum of adjwgt over each vertex's neighbours; with unit weights this is the neighbour count.
    /// </summary>
    private int[] adjwgtsum;

    // Partition Boundary and Gain related arrays
    // 1 based, size: G.NumberOfVertices + 1, arrays initialized with 0 are always initialized with a 0 at the zero-th index

    private int[] bndind;
    /// <summary>
    /// bndind[1..nbnd] lists the boundary vertices, and bndptr[v] is v's position in that list, or
    /// -1 when v is not on the boundary. BNDInsert and BNDDelete keep the two consistent.
    /// </summary>
    private int[] bndptr;
    /// <summary>
    /// ed[v] and id[v] sum adjwgt over v's neighbours in the other part and in v's own part, so ed
    /// - id is how much the cut drops if v moves.
    /// </summary>
    private int[] ed;
    private int[] id;

    /// <summary>
    /// Indexed by part number, so only [1] and [2] are used. tpwgts holds the matching targets at
    /// [0] and [1], which is why targets are read as tpwgts[to - 1].
    /// </summary>
    private int[] pwgts;
    /// <summary>
    /// Seeded with 0 in SetUpData, so the permutations, and with them the partition, repeat from
    /// run to run.
    /// </summary>
    private Random random;

    // Variables
    private int[] tpwgts;
    /// <summary>
    /// Part number, 1 or 2, of each vertex, indexed from 1.
    /// </summary>
    private int[] @where;

    public MultiLevelNestedDissection()
    {
        ctrl = new ControlData();
    }

    /// <summary>
    /// Builds a symmetric graph from the element-node connectivity, splits it with
    /// DivideIntoTwoParts, and passes the resulting where array and the symmetric connectivity to
    /// Helpers.ComputeNodeSeparator.
    /// </summary>
    public void
        ComputeElementBisection(
            ref Adjacency ElementNodeConnectivity)
    {
        // Make adjacency matrix symmetric
        Adjacency symElemNodeConn =
            new Adjacency(
                ElementNodeConnectivity, false,
                false);
        Helpers.AbsorbElements(ElementNodeConnectivity,
            symElemNodeConn);

        // Create symmetric graph as adjacency structure:
        AdjacencyStructure g =
            new AdjacencyStructure(
                ElementNodeConnectivity,
                symElemNodeConn, false);

        // Bisect the graph
        MultiLevelNestedDissectionData inputData =
            new MultiLevelNestedDissectionData(
                g.NumberOfVertices);
        DivideIntoTwoParts(ref g, ref inputData);

        // Form node separator
        List<int> nodeSeparator;
        Helpers.ComputeNodeSeparator(where,
            symElemNodeConn, out nodeSeparator);
    }

    public void
        DivideIntoTwoParts(
            ref AdjacencyStructure G,
            ref MultiLevelNestedDissectionData inputData)
    {
        // SetUpData must come first: it allocates and sizes every array the partitioning code
        // indexes.
        SetUpData(ref G, ref inputData);
        Init2WayPartition(ref ctrl, ref G, ref inputData);
        where[0] =
            G.NumberOfVertices; // to enable 1 based array upon return to caller
    }

    public int[] Where => where;

    /// <summary>
    /// MinCut is the cut weight and NbNd the boundary count. Compute2WayPartitionParams writes
    /// both, and the balancing passes update them.
    /// </summary>
    private int MinCut { get; set; }
    private int NbNd { get; set; }

    private void Init2WayPartition(ref ControlData ctrl,
        ref AdjacencyStructure graph,
        ref MultiLevelNestedDissectionData inputData)
    {
        if (ctrl.IType == Defaults.IPART_GGPKL)
        {
            GrowBisection(ref ctrl, ref graph,
                ref inputData);
        }
        else
        {
            RandomBisection(ref ctrl, ref graph,
                ref inputData);
        }
    }

    private void GrowBisection(ref ControlData ctrl,
        ref AdjacencyStructure graph,
        ref MultiLevelNestedDissectionData inputData)
    {
        int[] vMin = new int[2];
        int[] vMax = new int[2];

        // vMin is the target scaled up by UBFactor and vMax the target scaled down. Example: 100
        // unit-weight vertices give targets 50 and 50, so vMin[1] is about 52 and vMax[1] about
        // 48.
        vMin[0] =
            Convert.ToInt32(ctrl.UBFactor *
                Convert.ToSingle(tpwgts[0]));
        vMin[1] =
            Convert.ToInt32(ctrl.UBFactor *
                Convert.ToSingle(tpwgts[1]));

        vMax[0] = Convert.ToInt32(1.0 / ctrl.UBFactor *
                                  Convert.ToSingle(
                                      tpwgts[0]));
        vMax[1] = Convert.ToInt32(1.0 / ctrl.UBFactor *
                                  Convert.ToSingle(
                                      tpwgts[1]));

        // ------- Finding the partition ----------
        int nCuts = graph.NumberOfVertices <=
                    ctrl.CoarsenTo
            ? Defaults.SMALLNIPARTS
            : Defaults.LARGENIPARTS;

        SumEntriesOfArray(ref adjwgtsum,
            graph.NumberOfVertices);

        int[] queue = new int[graph.NumberOfVertices + 1];
        int[] touched = new int[graph.NumberOfVertices + 1];
        // perm[1..N] is a shuffled vertex order. start walks through it to pick seeds, and the
        // order is reshuffled once all N entries have been used.
        int[] perm = new int[graph.NumberOfVertices + 1];
        int start = 0;

        RandomPermute(graph.NumberOfVertices, ref perm, 1);

        // Each pass resets where and the part weights, so only the partition built by the last
        // pass reaches Compute2WayPartitionParams.
        while (nCuts > 0)
        {
            nCuts--;

            // ---------- Now Divide -----
            InitializeArray(ref touched,
                graph.NumberOfVertices, 0);
            InitializeArray(ref where,
                graph.NumberOfVertices, 2);

            // Every vertex starts in part 2, and part 1 grows from a seed in breadth-first order.
            pwgts[2] = tpwgts[0] + tpwgts[1];
            pwgts[1] = 0;

            if (start == graph.NumberOfVertices)
            {
                RandomPermute(graph.NumberOfVertices,
                    ref perm);
                start = 0;
            }

            queue[0] = perm[++start];
            touched[queue[0]] = 1;
            int first = 0;
            int last = 1;
            int nleft = graph.NumberOfVertices - 1;
            int drain = 0;

            while (true)
            {
                // The queue is empty. The loop stops if every vertex has been reached or a vertex
                // was just skipped for balance; otherwise the graph is disconnected and a new root
                // is chosen.
                if (first == last)
                {
                    if (nleft == 0 || drain > 0)
                    {
                        break;
                    }

                    // disconnected graph,
                    // randomly select unappeared node as root
                    if (start == graph.NumberOfVertices)
                    {
                        RandomPermute(
                            graph.NumberOfVertices,
                            ref perm);
                        start = 0;
                    }

                    // Picks the k-th untouched vertex in index order. Example: with nleft 5 and a
                    // perm value of 12, k is 2 and the third untouched vertex becomes the root.
                    int k = perm[++start] % nleft;
                    int i;
                    for (i = 1;
                         i <= graph.NumberOfVertices;
                         i++)
                    {
                        if (touched[i] != 0)
                        {
                            continue;
                        }

                        if (k == 0)
                        {
                            break;
                        }

                        k--;
                    }

                    queue[0] = i;
                    touched[i] = 1;
                    first = 0;
                    last = 1;
                    nleft--;
                }

                int v = queue[first++];
                // Moving v would leave part 2 below vMax[1], so v stays in part 2. drain makes the
                // loop stop rather than reseed if the queue then runs dry.
                if (pwgts[2] - inputData.weights[v] <
                    vMax[1])
                {
                    drain = 1;
                    continue;
                }

                where[v] = 1;
                Inc_Dec(ref pwgts[1], ref pwgts[2],
                    inputData.weights[v]);

                // Part 2 is now at or under its upper bound, so growth stops.
                if (pwgts[2] <= vMin[1])
                {
                    break;
                }

                drain = 0;
                foreach (int n in
                         graph.GetListOfNeighbours(v))
                {
                    if (touched[n] == 0)
                    {
                        queue[last++] = n;
                        touched[n] = 1;
                        nleft--;
                    }
                }
            }
        }

        // Both calls need the finished where array: the first derives part weights, degrees and
        // the boundary from it, and the second moves vertices using them.
        Compute2WayPartitionParams(ref ctrl,
            ref graph, ref inputData);

        Balance2Way(ref ctrl, ref graph,
            ref inputData);
    }

    private void RandomBisection(ref ControlData ctrl,
        ref AdjacencyStructure graph,
        ref MultiLevelNestedDissectionData inputData)
    {
    }

    /// <summary>
    /// Splits the total weight into two targets with the first rounded down, so 7 gives 3 and 4.
    /// Sets every adjwgt to 1 and allocates the boundary, degree and part arrays with one spare
    /// slot so vertices can be indexed from 1.
    /// </summary>
    private void SetUpData(ref AdjacencyStructure graph,
        ref MultiLevelNestedDissectionData inputData)
    {
        int weightSum = inputData.TotalWeight;
        tpwgts = new int[2];
        tpwgts[0] = weightSum / 2;
        tpwgts[1] = weightSum - tpwgts[0];

        adjwgt = new int[graph.NumberOfVertices + 1];
        InitializeArray(ref adjwgt,
            graph.NumberOfVertices, 1);

        adjwgtsum = new int[graph.NumberOfVertices + 1];
        for (int i = 1; i <= graph.NumberOfVertices; i++)
        {
            adjwgtsum[i] = 0;
            foreach (int k in graph.GetListOfNeighbours(i))
            {
                adjwgtsum[i] += adjwgt[k];
            }
        }

        bndind = new int[graph.NumberOfVertices + 1];
        bndptr = new int[graph.NumberOfVertices + 1];
        ed = new int[graph.NumberOfVertices + 1];
        id = new int[graph.NumberOfVertices + 1];
        pwgts = new int[3];
        where = new int[graph.NumberOfVertices + 1];

        random = new Random(0);
    }

    private void Compute2WayPartitionParams(
        ref ControlData ctrl,
        ref AdjacencyStructure graph,
        ref MultiLevelNestedDissectionData inputData)
    {
        // Resets pwgts[1] and pwgts[2]; index 0 is not touched.
        InitializeArray(ref pwgts, 2, 0);
        InitializeArray(ref id,
            graph.NumberOfVertices, 0);
        InitializeArray(ref ed,
            graph.NumberOfVertices, 0);
        // bndind is not cleared; only its entries 1..nbnd are meaningful.
        InitializeArray(ref bndptr,
            graph.NumberOfVertices, -1);

        int nbnd = 0;
        int mincut = 0;
        for (int i = 1;
             i <= graph.NumberOfVertices;
             i++)
        {
            int w = where[i];
            pwgts[w] += inputData.weights[i];
            foreach (int k in graph.GetListOfNeighbours(
                         i))
            {
                if (w == where[k])
                {
                    id[i] += adjwgt[k];
                }
                else
                {
                    ed[i] += adjwgt[k];
                }
            }

            // Isolated vertices join the boundary too, although they add nothing to the cut.
            if (ed[i] > 0 ||
                graph.GetListOfNeighbours(i).Count == 0)
            {
                // includes isolated nodes
                mincut += ed[i];
                bndptr[i] = ++nbnd;
                bndind[nbnd] = i;
            }
        }

        // Each cut edge is counted once from each end, hence the halving. One edge between
        // vertices 1 and 2 in different parts gives ed[1] = ed[2] = 1 and a cut of 1.
        MinCut = mincut / 2;
        NbNd = nbnd;
    }

    /// <summary>
    /// Returns without moving anything when part 1 is already close to its target, or when either
    /// part exceeds its target by less than UBFactor. Otherwise it moves vertices, working from the
    /// boundary list when that list is not empty.
    /// </summary>
    private void Balance2Way(ref ControlData ctrl,
        ref AdjacencyStructure graph,
        ref MultiLevelNestedDissectionData inputData)
    {
        // The tolerance is three times the average vertex weight. With 100 unit-weight vertices it
        // is 3, so a part 1 within 2 of its target is accepted.
        if (Math.Abs(tpwgts[0] - pwgts[1]) <
            3 * (pwgts[1] + pwgts[2]) /
            graph.NumberOfVertices)
        {
            return;
        }

        if (pwgts[1] > tpwgts[0] &&
            pwgts[1] < Convert.ToInt32(ctrl.UBFactor *
                Convert.ToSingle(tpwgts[0])))
        {
            return;
        }

        if (pwgts[2] > tpwgts[1] &&
            pwgts[2] < Convert.ToInt32(ctrl.UBFactor *
                Convert.ToSingle(tpwgts[1])))
        {
            return;
        }

        if (NbNd > 0)
        {
            Bnd2WayBalance(ref ctrl, ref graph,
                ref inputData);
        }
        else
        {
            General2WayBalance(ref ctrl, ref graph,
                ref inputData);
        }
    }

    /// <summary>
    /// Moves boundary vertices from the heavier part to the lighter one in the order the queue
    /// returns them, keyed by gain ed - id. It stops when the queue is empty, when a move would
    /// push the receiving part over its target, or after N moves. Only vertices whose weight does
    /// not exceed the current imbalance are candidates, and swapped keeps a moved vertex from being
    /// queued again.
    /// </summary>
    private void Bnd2WayBalance(ref ControlData ctrl,
        ref AdjacencyStructure graph,
        ref MultiLevelNestedDissectionData inputData)
    {
        // the 'swap'ed boolean array version from METIS: nodegain->swapped replaced with a standard array
        int[] swapped = new int[graph.NumberOfVertices + 1];
        InitializeArray(ref swapped,
            graph.NumberOfVertices, -1);

        int[] perm = new int[graph.NumberOfVertices + 1];

        int ntolerance = SetMinDiff();
        int from, to;
        SetFromTo(out from, out to);

        int maxdeg =
            adjwgtsum[
                idxamax(graph.NumberOfVertices,
                    ref adjwgtsum)];

        PriorityQueue queues = new PriorityQueue();

        int nbnd = NbNd;
        // Shuffles positions 1..nbnd of bndind so the candidates are queued in random order.
        RandomPermute(nbnd, ref perm, 1);

        for (int ii = 1; ii <= nbnd; ii++)
        {
            int i = perm[ii];
            if (where[bndind[i]] == from &&
                inputData.weights[bndind[i]] <=
                ntolerance)
            {
                queues.Enqueue(
                    new ComparablePair<int>(
                        ed[bndind[i]] - id[bndind[i]],
                        bndind[i]));
            }
        }

        int mincut = MinCut;
        for (int nswaps = 0;
             nswaps < graph.NumberOfVertices;
             nswaps++)
        {
            if (queues.Count <= 0)
            {
                break;
            }

            ComparablePair<int> nodePair =
                queues.Dequeue();
            int higain = nodePair.Y;

            // to - 1 maps part number 1 or 2 to target index 0 or 1.
            if (pwgts[to] + inputData.weights[higain] >
                tpwgts[to - 1])
            {
                break;
            }

            // Example: a vertex with ed 3 and id 1 lowers the cut by 2.
            mincut -= ed[higain] - id[higain];

            Inc_Dec(ref pwgts[to], ref pwgts[from],
                inputData.weights[higain]);

            where[higain] = to;
            swapped[higain] = nswaps;
            // After the move, its neighbours across the cut are on its own side and the reverse,
            // so its internal and external degrees trade places.
            Swap(ref id[higain], ref ed[higain]);

            if (ed[higain] == 0 &&
                graph.GetDegreeOfNode(higain) > 0)
            {
                BNDDelete(ref nbnd, ref bndind,
                    ref bndptr, higain);
            }

            foreach (int k in graph.GetListOfNeighbours(
                         higain))
            {
                // kdegree is k's gain before this update; the queue entry is removed by that old
                // pair.
                int kdegree = ed[k] - id[k];
                // If k is in the receiving part, the moved vertex is now on k's side, so id[k]
                // rises and ed[k] falls by the edge weight; otherwise the reverse. Example: id 2,
                // ed 1 becomes id 3, ed 0.
                int tmp = to == where[k]
                    ? adjwgt[k]
                    : -adjwgt[k];

                Inc_Dec(ref id[k], ref ed[k], tmp);

                if (bndptr[k] != -1)
                {
                    // the node is either in boundary or queue
                    if (ed[k] == 0)
                    {
                        BNDDelete(ref nbnd, ref bndind,
                            ref bndptr, k);
                        if (swapped[k] == -1 &&
                            where[k] == from &&
                            inputData.weights[k] <=
                            ntolerance)
                        {
                            queues.Remove(
                                new ComparablePair<int>(
                                    kdegree, k));
                        }
                    }
                    else
                    {
                        if (swapped[k] == -1 &&
                            where[k] == from &&
                            inputData.weights[k] <=
                            ntolerance)
                        {
                            queues.Remove(
                                new ComparablePair<int>(
                                    kdegree, k));
                            queues.Enqueue(
                                new ComparablePair<int>(
                                    ed[k] - id[k], k));
                        }
                    }
                }
                else
                {
                    if (ed[k] > 0)
                    {
                        BNDInsert(ref nbnd, ref bndind,
                            ref bndptr, k);

                        if (swapped[k] == -1 &&
                            where[k] == from &&
                            inputData.weights[k] <=
                            ntolerance)
                        {
                            queues.Enqueue(
                                new ComparablePair<int>(
                                    ed[k] - id[k], k));
                        }
                    }
                }
            }
        }

        MinCut = mincut;
        NbNd = nbnd;
    }

    /// <summary>
    /// Uses the same move loop as Bnd2WayBalance but seeds the queue with every eligible vertex of
    /// the heavier part, on the boundary or not. Because such vertices can move, the moved vertex
    /// and each neighbour are inserted into or deleted from the boundary list as their ed requires.
    /// </summary>
    private void General2WayBalance(
        ref ControlData ctrl,
        ref AdjacencyStructure graph,
        ref MultiLevelNestedDissectionData inputData)
    {
        // the 'swap'ed boolean array version from METIS: nodegain->swapped replaced with a standard array
        int[] swapped = new int[graph.NumberOfVertices + 1];
        InitializeArray(ref swapped,
            graph.NumberOfVertices, -1);

        int[] perm = new int[graph.NumberOfVertices + 1];

        int ntolerance = SetMinDiff();
        int from, to;
        SetFromTo(out from, out to);

        int maxdeg =
            adjwgtsum[
                idxamax(graph.NumberOfVertices,
                    ref adjwgtsum)];

        PriorityQueue queues = new PriorityQueue();

        RandomPermute(graph.NumberOfVertices, ref perm, 1);

        for (int ii = 1; ii <= graph.NumberOfVertices;
             ii++)
        {
            int i = perm[ii];
            if (where[i] == from &&
                inputData.weights[i] <= ntolerance)
            {
                queues.Enqueue(new ComparablePair<int>(
                    ed[i] - id[i], i));
            }
        }

        int mincut = MinCut;
        int nbnd = NbNd;
        for (int nswaps = 0;
             nswaps < graph.NumberOfVertices;
             nswaps++)
        {
            if (queues.Count <= 0)
            {
                break;
            }

            ComparablePair<int> nodePair =
                queues.Dequeue();
            int higain = nodePair.Y;

            if (pwgts[to] + inputData.weights[higain] >
                tpwgts[to - 1])
            {
                break;
            }

            mincut -= ed[higain] - id[higain];

            Inc_Dec(ref pwgts[to], ref pwgts[from],
                inputData.weights[higain]);

            where[higain] = to;
            swapped[higain] = nswaps;
            Swap(ref id[higain], ref ed[higain]);

            if (ed[higain] == 0 &&
                bndptr[higain] != -1 &&
                graph.GetDegreeOfNode(higain) > 0)
            {
                BNDDelete(ref nbnd, ref bndind,
                    ref bndptr, higain);
            }

            if (ed[higain] > 0 && bndptr[higain] == -1)
            {
                BNDInsert(ref nbnd, ref bndind,
                    ref bndptr, higain);
            }

            foreach (int k in graph.GetListOfNeighbours(
                         higain))
            {
                int kdegree = ed[k] - id[k];
                int tmp = to == where[k]
                    ? adjwgt[k]
                    : -adjwgt[k];
                Inc_Dec(ref id[k], ref ed[k], tmp);

                if (swapped[k] == -1 &&
                    where[k] == from &&
                    inputData.weights[k] <= ntolerance)
                {
                    // Requeued with the new gain whether or not k is on the boundary.
                    queues.Remove(new ComparablePair<int>(
                        kdegree, k));
                    queues.Enqueue(
                        new ComparablePair<int>(
                            ed[k] - id[k], k));
                }

                if (ed[k] == 0 && bndptr[k] != -1)
                {
                    BNDDelete(ref nbnd, ref bndind,
                        ref bndptr, k);
                }
                else if (ed[k] > 0 && bndptr[k] == -1)
                {
                    BNDInsert(ref nbnd, ref bndind,
                        ref bndptr, k);
                }
            }
        }

        MinCut = mincut;
        NbNd = nbnd;
    }

    /// <summary>
    /// With flag 1, first fills arr[0..n] with 0..n. Then, for i2 from n - 1 down to 1, it swaps
    /// arr[i2] with arr[j] for a random j in 1..n, since Next excludes its upper bound; arr[0] is
    /// never moved. Example: n = 3 gives two swaps, at positions 2 and 1.
    /// </summary>
    private void RandomPermute(int n, ref int[] arr,
        int flag = 0)
    {
        if (flag == 1)
        {
            for (int i = 0; i <= n; i++)
            {
                arr[i] = i; /* mimic a 1 based array input */
            }
        }

        // from 'n' down to 1
        int i2 = n;
        while (i2 > 1)
        {
            i2--;
            int j = random.Next(1, (n + 1));
            int tmp = arr[j];
            arr[j] = arr[i2];
            arr[i2] = tmp;
        }
    }

    private int amin(int a, int b) => (a < b) ? a : b;
    private int amax(int a, int b) => (a < b) ? b : a;

    /* return max index */
    private int idxamax(int n, ref int[] arr)
    {
        int max;
        int imax;

        // Scans indices 0 to n - 1 and keeps the first index holding the largest value, since only
        // a strictly greater entry replaces it.
        for (imax = 0, max = 1; max < n; max++)
        {
            imax = (arr[max] > arr[imax]) ? max : imax;
        }

        return imax;
    }

    /// <summary>
    /// Fills indices 1..arrLength; index 0 keeps its value.
    /// </summary>
    private void InitializeArray(ref int[] arr,
        int arrLength, int arrValue)
    {
        for (int i = 1; i <= arrLength; i++)
        {
            arr[i] = arrValue;
        }
    }

    private int SumEntriesOfArray(ref int[] arr,
        int arrLength)
    {
        int sum = 0;
        for (int i = 1; i <= arrLength; i++)
        {
            sum += arr[i];
        }

        return sum;
    }

    /// <summary>
    /// Adds val to a and subtracts it from b, as when a vertex's weight moves between two part
    /// totals.
    /// </summary>
    private void Inc_Dec(ref int a, ref int b, int val)
    {
        a = a + val;
        b = b - val;
    }

    private void Swap(ref int a, ref int b)
    {
        int tmp = a;
        a = b;
        b = tmp;
    }

    /// <summary>
    /// Appends at index nbnd + 1. Compute2WayPartitionParams fills the list from index 1,
    /// and this keeps the list 1 based.
    /// </summary>
    private void BNDInsert(ref int nbnd, ref int[] bndind,
        ref int[] bndptr, int vtx)
    {
        bndptr[vtx] = ++nbnd;
        bndind[nbnd] = vtx;
    }

    /// <summary>
    /// Fills vtx's slot with the last list entry, points that entry at the slot, and shrinks the
    /// list. Example: bndind 4, 7, 9 with vtx 4 becomes 9, 7, with bndptr[9] = 1 and bndptr[4] =
    /// -1. vtx must be on the boundary, since a pointer of -1 would index bndind[-1].
    /// </summary>
    private void BNDDelete(ref int nbnd, ref int[] bndind,
        ref int[] bndptr, int vtx)
    {
        bndind[bndptr[vtx]] =
            bndind[nbnd]; // not the most efficient swap, but works fine
        bndptr[bndind[nbnd--]] = bndptr[vtx];
        bndptr[vtx] = -1;
    }

    /// <summary>
    /// The distance of part 1 from its target; the balancing passes use it as the largest vertex
    /// weight allowed to move.
    /// </summary>
    private int SetMinDiff()
    {
        return Math.Abs(tpwgts[0] - pwgts[1]);
    }

    /// <summary>
    /// from is the heavier side: with part 1 at 40 and a target of 50, from is 2 and to is 1.
    /// </summary>
    private void SetFromTo(out int from, out int to)
    {
        from = pwgts[1] < tpwgts[0] ? 2 : 1;
        to = 1;
        if (from == 1)
        {
            to = 2;
        }
    }
}

/// <summary>
/// Holds per-vertex weights indexed from 1, all set to 1, so TotalWeight equals the vertex count.
/// </summary>
public class MultiLevelNestedDissectionData
{
    public int[] weights;

    public MultiLevelNestedDissectionData(
        int numberOfNodes)
    {
        NumberOfNodes = numberOfNodes;
        weights = new int[NumberOfNodes + 1];
        SetUnitWeights();
    }

    public void SetUnitWeights()
    {
        for (int i = 1; i <= NumberOfNodes; i++)
        {
            weights[i] = 1;
        }

        TotalWeight = NumberOfNodes; // 1 x NoOfNodes
    }

    public int TotalWeight { get; private set; }
    public int NumberOfNodes { get; private set; }
}

/// <summary>
/// Groups values into lists under pair keys, kept in the key order of the SortedDictionary.
/// </summary>
public class MultiMap<TV>
{
    private readonly SortedDictionary<ComparablePair<int>, List<TV>>
        dictionary =
            new SortedDictionary<ComparablePair<int>, List<TV>>();

    public void Add(ComparablePair<int> key, TV value)
    {
        List<TV> storedValue;
        if (dictionary.TryGetValue(key, out storedValue))
        {
            storedValue.Add(value);
        }
        else
        {
            storedValue = new List<TV>() { value };
            dictionary[key] = storedValue;
        }
    }

    public IEnumerable<ComparablePair<int>> Keys =>
        dictionary.Keys;

    /// <summary>
    /// A missing key yields a new empty list that is not stored, so adding to it does not change
    /// the map.
    /// </summary>
    public List<TV> this[ComparablePair<int> key]
    {
        get
        {
            List<TV> returnValue;
            if (dictionary.TryGetValue(key, out returnValue))
            {
                return returnValue;
            }

            return new List<TV>();
        }
    }

    /// <summary>
    /// Lets foreach walk the value lists in key order.
    /// </summary>
    public IEnumerator<List<TV>> GetEnumerator()
    {
        return dictionary
            .Select(kvp => kvp.Value)
            .GetEnumerator();
    }

    /// <summary>
    /// Counts distinct keys, not values.
    /// </summary>
    public int Count => dictionary.Count;
}
