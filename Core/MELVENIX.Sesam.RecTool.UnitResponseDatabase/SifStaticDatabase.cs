/*
 * Reads result case 1 of the data source once, in the constructor, into flat caches. These hold
 * the displacements for every node, the reactions for the nodes that have reaction forces, and the
 * load sum if one exists. The Try methods then copy one slice of a cache into a buffer the caller
 * provides. They clear that buffer first, so a false return leaves it zeroed.
 */
using System;
using System.Linq;
using System.Numerics;
using MELVENIX.Sesam.RecTool.Sif;

namespace MELVENIX.Sesam.RecTool.UnitResponseDatabase
{
    public class SifStaticDatabase : SifUnitResponseDatabaseBase, IStaticDatabase
    {
        private double[] cachedStaticDisplacements;
        private double[] cachedStaticReactions;
        private double[]? cachedStaticLoadSum;

        public SifStaticDatabase(IDataSource dataSource) : base(dataSource)
        {
            // This view always reports a single result case, even if the source holds more.
            numberOfResultCases = 1;
            if (this.dataSource.NumberOfResultCases < 1)
            {
                throw new ArgumentException("The database does not contain any result cases.");
            }

            int resultCase = 1;

            // This reads all displacements for the first and only relevant result case, and caches it.
            // If there are other results cases in the datasource they are not visible through this interface.

            int nrDofs = dataSource.NumberOfDofsPerNode;

            cachedStaticDisplacements = new double[NumberOfNodes * nrDofs];

            for (int i = 1; i <= NumberOfNodes; ++i)
            {
                // Node i (counted from 1) occupies the slots from (i - 1) * nrDofs onward. With 6
                // dofs, node 3 fills slots 12 to 17. A node that fails to read throws and aborts
                // construction.
                Array.ConstrainedCopy(ReadDisplacementReal(resultCase, i), 0, cachedStaticDisplacements, (i - 1) * nrDofs, nrDofs);
            }

            cachedStaticReactions = new double[GetNumberOfNodesWithReactionForces() * nrDofs];
            // The reaction cache is laid out by position in this list, not by node number.
            var nodes = GetNodesInternalWithReactionForces();
            for (int i = 0; i < GetNumberOfNodesWithReactionForces(); ++i )
            {
                // Reactions are read as real values, 6 per node, and only the first nrDofs values
                // are copied into the cache.
                Array.ConstrainedCopy(ReadReaction(resultCase, nodes.ElementAt(i), false), 0, cachedStaticReactions, i * nrDofs, nrDofs);
            }

            // A missing load sum is not an error; it leaves cachedStaticLoadSum null.
            if (TryReadLoadSum(resultCase, false, out var loadSum))
            {
                cachedStaticLoadSum = loadSum;
            }
        }

        public bool TryFillStaticResponseOnNodeIndex(int nodeIndex, double[] staticResponse)
        {
            Array.Clear(staticResponse, 0, staticResponse.Length);
            // nodeIndex counts from zero, so index 0 is internal node 1. An index at or past
            // NumberOfNodes returns false.
            if (nodeIndex < NumberOfNodes)
            {
                // The stride is the number of dofs per node, so the lookup matches the cache layout.
                int nrDofs = this.dataSource.NumberOfDofsPerNode;
                Array.ConstrainedCopy(cachedStaticDisplacements, nrDofs * nodeIndex, staticResponse, 0, nrDofs);
                return true;
            }

            return false;
        }

        public bool TryFillStaticReactionsOnNodeIndex(int nodeIndex, double[] staticReaction)
        {
            Array.Clear(staticReaction, 0, staticReaction.Length);
            // Here the index is a position in the reaction-node list, not an index over all nodes.
            if (nodeIndex < GetNumberOfNodesWithReactionForces())
            {
                int nrDofs = this.dataSource.NumberOfDofsPerNode;
                Array.ConstrainedCopy(cachedStaticReactions, nrDofs * nodeIndex, staticReaction, 0, nrDofs);
                return true;
            }

            return false;
        }

        public bool TryFillStaticResponseLoadSum(double[] staticLoadSum)
        {
            Array.Clear(staticLoadSum, 0, staticLoadSum.Length);
            // A null cache means the load sum could not be read during construction.
            if (cachedStaticLoadSum == null)
            {
                return false;
            }

            // Copies the whole cached load sum, 6 values, so the buffer must be at least that
            // long.
            Array.Copy(cachedStaticLoadSum, staticLoadSum, cachedStaticLoadSum.Length);
            return true;
        }
    }
}
