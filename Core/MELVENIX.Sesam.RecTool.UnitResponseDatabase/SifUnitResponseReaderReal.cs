/*
 * Serves a real-valued unit response database straight from the data source instead of caching it.
 * Only the unit load sums and the list of reaction nodes are prepared at construction. Each Fill
 * call fetches one node's values for all result cases, and the whole-array getters throw
 * NotImplementedException.
 */
using MELVENIX.Sesam.RecTool.Core;
using MELVENIX.Sesam.RecTool.UnitResponseDatabase;
using System.Linq;
using System;
using System.Numerics;

namespace MELVENIX.Sesam.RecTool.UnitResponseDatabase
{
    public class SifUnitResponseReaderReal : SifUnitResponseDatabaseBase, IUnitResponseDatabase
    {
        public SifUnitResponseReaderReal(IDataSource dataSource):base(dataSource)
        {
            numberOfResultCases = dataSource.NumberOfResultCases;
            CacheUnitLoadSumsReal();
            // Stored as an array, so a reaction position can be turned into an internal node
            // number by indexing.
            this.nodesInternalWithReactionForces=GetNodesInternalWithReactionForces().ToArray();
            NodalDataBlockSize=dataSource.NodalDataBlockSize;
        }

        public void FillUnitDisplacementsForNodeIndex(int nodeIndex, double[] buffer)
        {
            // The zero-based node index is passed to the source as the 1-based internal node
            // number.
            if (!dataSource.TryGetNodalDisplacementAllResultCases(nodeIndex+1,buffer))
            {
                throw new InvalidOperationException($"Could not get nodal displacement for node (internal) {nodeIndex+1}");
            }
        }

        public void FillUnitReactionsForNodeIndex(int nodeIndex, double[] buffer)
        {
            // nodeIndex is a position in the reaction-node list, and it is mapped to that node's
            // internal number before the read.
            if (!dataSource.TryGetNodalReactionForceAllResultCases(nodesInternalWithReactionForces[nodeIndex],buffer))
            {
                throw new InvalidOperationException($"Could not get nodal displacement for node (internal) {nodesInternalWithReactionForces[nodeIndex]}");
            }
        }

        private readonly int[] nodesInternalWithReactionForces;

        public ReadOnlySpan<double> GetCachedUnitLoadSum()
        {
            return GetCachedUnitLoadSumReal();
        }

        public double[] GetCachedUnitReactions()
        {
            throw new NotImplementedException();
        }

        public double[] GetCachedUnitResponse()
        {
            throw new NotImplementedException();
        }

        public int NodalDataBlockSize { get; private set; }
    }
}
