/*
 * Declares one static method that takes an adjacency structure and returns null.
 */
using MELVENIX.Sesam.SifApi.Graph;

namespace MELVENIX.Sesam.Sif.Graph;

internal class MinimumFillOrdering
{
    public static Ordering ComputeAMinimumFillOrdering(ref AdjacencyStructure aFullGraph)
    {
        return null;
    }
}
