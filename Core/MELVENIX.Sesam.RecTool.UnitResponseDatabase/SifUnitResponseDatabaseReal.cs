/*
 * Keeps a real-valued unit response database fully in memory, reading every displacement and
 * reaction from the data source when it is built. Both caches are node-major: each node has one
 * contiguous block of numberOfResultCases × dofs values, with result cases in order inside it. The
 * Fill methods copy one node's block into a caller's buffer, and the GetCached methods return the
 * whole arrays. The constructor rejects a source whose nodal block size is not dofs times result
 * cases, which it takes as a sign of complex data.
 */
using MELVENIX.Sesam.RecTool.UnitResponseDatabase;
using System;
using System.Linq;
using System.Numerics;

namespace MELVENIX.Sesam.RecTool.UnitResponseDatabase
{
    public class SifUnitResponseDatabaseReal:SifUnitResponseDatabaseBase,IUnitResponseDatabase
    {
        
        public SifUnitResponseDatabaseReal(IDataSource dataSource):base(dataSource)
        {
            // Must be set before CacheUnitResponse, which uses this field to compute cache
            // offsets.
            numberOfResultCases = dataSource.NumberOfResultCases;
            CacheUnitLoadSumsReal();
            CacheUnitResponse();
            // Set after caching; the caching step uses its own local copy of the dof count.
            numberOfDofsPerNode = NumberOfDofsPerNode;

            NodalDataBlockSize=dataSource.NodalDataBlockSize;
            // This check runs after the caches are filled, so a mismatched source is read in full
            // before it is rejected.
            if (dataSource.NumberOfDofsPerNode*dataSource.NumberOfResultCases != NodalDataBlockSize)
            {
                throw new InvalidOperationException($"Inconsistent nodal data block size. Expected {dataSource.NumberOfDofsPerNode*dataSource.NumberOfResultCases}, but got {NodalDataBlockSize}. The data source should be real valued, but this indicates it is complex valued.");
            }
        }
        public int NodalDataBlockSize { get; private set; }

        public double[] ReadDisplacement(int resultCase, int nodeNumber)
        {
            return ReadDisplacementReal(resultCase, nodeNumber);
        }
        public void FillUnitDisplacementsForNodeIndex(int nodeIndex, double[] buffer)
        {
            // The copied span is dofs × result cases long, which the constructor checked equals
            // NodalDataBlockSize.
            if (buffer.Length < NodalDataBlockSize)
            {
                throw new ArgumentException($"Buffer length {buffer.Length} is less than required nodal data block size {NodalDataBlockSize}.", nameof(buffer));
            }
            GetSpanForNodeIndex(nodeIndex, cachedUnitResponse!).CopyTo(buffer);
        }
        public void FillUnitReactionsForNodeIndex(int nodeIndex, double[] buffer)
        {
            if (buffer.Length < NodalDataBlockSize)
            {
                throw new ArgumentException($"Buffer length {buffer.Length} is less than required nodal data block size {NodalDataBlockSize}.", nameof(buffer));
            }
            GetSpanForNodeIndex(nodeIndex, cachedReactions!).CopyTo(buffer);
        }

        public ReadOnlySpan<double> GetCachedUnitLoadSum()
        {
            return GetCachedUnitLoadSumReal();
        }
        

        private double[]? cachedUnitResponse;
        private double[]? cachedReactions;
        private readonly int numberOfDofsPerNode;

        private void CacheUnitResponse()
        {
            var nNodes = NumberOfNodes;
            var numberOfDofsPerNode = NumberOfDofsPerNode;
            // Sizes are computed as long, so the product cannot overflow int before it reaches
            // GetArrayWithBoundCheck.
            var bufferSize = (long)GetNumberOfResultCases() * nNodes * numberOfDofsPerNode;
            var reactionBufferSize = (long)GetNumberOfResultCases() * GetNumberOfNodesWithReactionForces() * numberOfDofsPerNode;
            cachedUnitResponse = GetArrayWithBoundCheck<double>(bufferSize,CacheTypeForErrorMessage.Displacement);
            cachedReactions = GetArrayWithBoundCheck<double>(reactionBufferSize, CacheTypeForErrorMessage.Reactionforce);
            for (var i = 0; i < GetNumberOfResultCases(); i++)
            {
                for (var j = 0; j < nNodes; j++)
                {
                    // Result cases and nodes are read 1-based but stored 0-based at
                    // numberOfResultCases*dofs*j + i*dofs. For example, with 3 cases and 6 dofs,
                    // node index 1 and case index 2 start at 18+12=30.
                    Array.ConstrainedCopy(ReadDisplacement(i + 1, j+1), 0, cachedUnitResponse, this.numberOfResultCases * numberOfDofsPerNode * j+ i* numberOfDofsPerNode, numberOfDofsPerNode);
                }
            }
            var nodesWithReactionForces = GetNodesInternalWithReactionForces();
            var nNodesWithReactionForces = nodesWithReactionForces.Count();
            for (var m = 0; m < nNodesWithReactionForces; m++)
            {
                var nodeInternal = nodesWithReactionForces.ElementAt(m);
                for (int i = 0; i < GetNumberOfResultCases(); i++)
                {
                    // Reaction blocks are placed by position m in the reaction-node list, not by
                    // node number.
                    Array.ConstrainedCopy(ReadReaction(i + 1, nodeInternal, false), 0, cachedReactions, this.numberOfResultCases * numberOfDofsPerNode * m + i * numberOfDofsPerNode,
                        numberOfDofsPerNode);
                }
            }
        }

        public double[] GetCachedUnitReactions()
        {
            return cachedReactions!;
        }

        public double[] GetCachedUnitResponse()
        {
            return cachedUnitResponse!;
        }

        private ReadOnlySpan<double> GetSpanForNodeIndex(int nodeIndex, double[] dataArray)
        {
            // Returns the block for the zero-based nodeIndex: all result cases for that node, with
            // no copy made.
            return new ReadOnlySpan<double>(dataArray, numberOfResultCases*numberOfDofsPerNode * nodeIndex,numberOfDofsPerNode*numberOfResultCases);
        }

    }
}
