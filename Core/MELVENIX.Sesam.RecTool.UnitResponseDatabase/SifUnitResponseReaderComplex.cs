/*
 * Serves complex unit responses one node at a time. Each call reads every result case of that node
 * from the data source into a per-thread scratch buffer, then unpacks the real and imaginary pairs
 * into Complex arrays. The base constructor builds the heading, frequency and case maps, and this
 * constructor copies the reaction nodes, the motion heading's cases and the sorted case ids into
 * arrays. The all-heading fills send each case to [heading][dof][unit] through those maps and skip
 * irrelevant headings, so SetRelevantHeadingIndices must run first, either through the constructor
 * flag or by the caller. The single-node fills write [dof][frequency] from the motion heading's
 * cases only.
 */
using MELVENIX.Sesam.RecTool.Core;
using MELVENIX.Sesam.RecTool.UnitResponseDatabase;
using System.Linq;
using MELVENIX.Sesam.RecTool.Commons;
using System.Collections.Generic;
using System;
using System.Numerics;

namespace MELVENIX.Sesam.RecTool.UnitResponseDatabase
{
    /// <summary>
    /// Complex database that reads each node from the source on demand into a per-thread scratch
    /// buffer.
    /// </summary>
    public class SifUnitResponseReaderComplex : SifUnitResponseDatabaseComplexBase, IUnitResponseDatabaseComplex
    {
        /// <summary>
        /// When setAllHeadingIndicesAsRelevant is false, IsRelevantHeading stays null until the
        /// caller invokes SetRelevantHeadingIndices, and any all-heading fill made before that
        /// throws.
        /// </summary>
        public SifUnitResponseReaderComplex(IDataSource dataSource,bool setAllHeadingIndicesAsRelevant):base(dataSource)
        {

            // Taken once, so each reaction fill maps a reaction-list position to an internal node
            // number by a plain array index.
            this.nodesWithReactionForces=GetNodesInternalWithReactionForces().ToArray();
            // Single-heading methods only use the cases of the first external id, which are in
            // frequency order.
            this.motionResultCasesArray=ExternalIdToResultCases[MotionResponseExternalId].ToArray();
            if (setAllHeadingIndicesAsRelevant)
            {
                SetRelevantHeadingIndices(Enumerable.Range(0, NumberOfWaveDirections));
            }
            // The base constructor has finished sorting and deduplicating ResultCasesSorted, so
            // this copy holds ascending internal case ids.
            this.resultCasesSortedArray=ResultCasesSorted.ToArray();
            
            // Each dof takes two doubles, one real and one imaginary part.
            this.numberOfDoublesPerNodeAndResultCase=dataSource.NumberOfDofsPerNode*2;
        }
        private readonly int[] nodesWithReactionForces;
        private readonly int[] motionResultCasesArray;
        private readonly int[] resultCasesSortedArray;
        /// <summary>
        /// With the 6 dofs the fill loops unpack, this is 12 doubles per result case.
        /// </summary>
        private readonly int numberOfDoublesPerNodeAndResultCase;

        /// <summary>
        /// The buffer is per thread, so parallel callers do not overwrite each other's data; spans
        /// over it are valid only until the next call on that thread.
        /// </summary>
        [ThreadStatic]
        private static double[]? t_dataSourceBuffer;
        
        /// <summary>
        /// buffer is indexed as [heading][dof][frequency]. Headings that are not relevant are left
        /// untouched.
        /// </summary>
        public void FillUnitDisplacementsForAllWaveDirections(int nodeIndex, Complex[][][] buffer)
        {
            
            // The scratch buffer is sized by the source's nodal block size, so one read brings in
            // every result case of the node.
            ArrayExtensions.EnsureArrayAtLeast(ref t_dataSourceBuffer, dataSource.NodalDataBlockSize);
            // Node numbers are 1-based, so nodeIndex 0 reads node 1.
            if (!dataSource.TryGetNodalDisplacementAllResultCases(nodeIndex + 1, t_dataSourceBuffer!))
            {
                throw new InvalidOperationException($"Failed to get nodal displacements for node {nodeIndex + 1}.");
            }
            // The case's position in the block comes from its id, while its place in the output
            // comes from the base maps. The two are independent, so the visiting order does not
            // change the result.
            for (int j = 0; j < resultCasesSortedArray.Length; j++)
            {
                int resultCase = resultCasesSortedArray[j];
                // unit is the case's position within its heading in ascending frequency, so unit 0
                // is the lowest frequency.
                var (externalId, unit) = ResultCaseIdToExternalIdAndUnit[resultCase];
                var heading = ExternalIdToHeadingIndex[externalId];
                
                // The null-forgiving dereference throws NullReferenceException if no relevant
                // headings were ever set.
                if (!IsRelevantHeading![heading])
                {
                    continue;
                }
                // Result case ids are 1-based; case 3 with 6 dofs reads doubles 24..35.
                var buf = t_dataSourceBuffer.AsSpan((resultCase - 1) * numberOfDoublesPerNodeAndResultCase, numberOfDoublesPerNodeAndResultCase);

                for (int i = 0; i < 6; i++)
                {
                    // The buffer must already be allocated as at least
                    // [NumberOfWaveDirections][6][NumberOfFrequencies]. A heading index past its
                    // outer length throws.
                    buffer[heading][i][unit] = new Complex(buf[i * 2], buf[i * 2 + 1]);
                }
            }
        }
        public Complex[][] GetCachedUnitReactions()
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// nodeIndex is a position in the reaction-node list and is mapped to the internal node
        /// number here.
        /// </summary>
        public void FillUnitReactionsForNodeIndex(int nodeIndex, Complex[][] buffer)
        {
            
            
            ArrayExtensions.EnsureArrayAtLeast(ref t_dataSourceBuffer, dataSource.NodalDataBlockSize);
            // An out-of-range nodeIndex throws IndexOutOfRangeException here, before the source is
            // read.
            var nodeInternal = nodesWithReactionForces[nodeIndex];
            if (!dataSource.TryGetNodalReactionForceAllResultCases(nodeInternal, t_dataSourceBuffer!))
            {
                throw new InvalidOperationException($"Failed to get nodal reaction forces for node index {nodeIndex}.");
            }
            // Only the motion heading's cases are read, so results for other headings in the
            // scratch block are ignored.
            for (int j = 0; j < this.motionResultCasesArray.Length; j++)
            {
                int i = motionResultCasesArray[j];
                {
                    var buf = t_dataSourceBuffer.AsSpan((i-1) * numberOfDoublesPerNodeAndResultCase, numberOfDoublesPerNodeAndResultCase);

                    for (int k = 0; k < 6; k++)
                    {
                        // Column j is the frequency index within the motion heading.
                        buffer[k][j] = new Complex(buf[k * 2], buf[k * 2 + 1]);
                    }
                }
            }
        }

        /// <summary>
        /// nodeIndex is a position in the reaction-node list. The buffer layout and heading
        /// filtering match FillUnitDisplacementsForAllWaveDirections.
        /// </summary>
        public void FillUnitReactionsForAllWaveDirections(int nodeIndex, Complex[][][] buffer)
        {

            ArrayExtensions.EnsureArrayAtLeast(ref t_dataSourceBuffer, dataSource.NodalDataBlockSize);
            // Reactions are looked up by internal node number, not by nodeIndex + 1.
            if (!dataSource.TryGetNodalReactionForceAllResultCases(nodesWithReactionForces[nodeIndex], t_dataSourceBuffer!))
            {
                throw new InvalidOperationException($"Failed to get nodal reaction forces for node index {nodeIndex}.");
            }
            for (int j = 0; j < resultCasesSortedArray.Length; j++)
            {
                int resultCase = resultCasesSortedArray[j];
                var (externalId, unit) = ResultCaseIdToExternalIdAndUnit[resultCase];
                var heading = ExternalIdToHeadingIndex[externalId];
                
                if (!IsRelevantHeading![heading])
                {
                    continue;
                }
                {
                    var buf = t_dataSourceBuffer.AsSpan((resultCase - 1) * numberOfDoublesPerNodeAndResultCase, numberOfDoublesPerNodeAndResultCase);

                    for (int i = 0; i < 6; i++)
                    {
                        buffer[heading][i][unit] = new Complex(buf[i * 2], buf[i * 2 + 1]);
                    }
                }
            }
        }

        public Complex[][] GetCachedUnitResponse()
        {
            throw new System.NotImplementedException();
        }

        public void FillUnitDisplacementsForNodeIndex(int nodeIndex, Complex[][] buffer)
        {
            ArrayExtensions.EnsureArrayAtLeast(ref t_dataSourceBuffer, dataSource.NodalDataBlockSize);
            // Unlike the reaction fills, the node number here is derived by adding one rather than
            // through the reaction-node list.
            if (!dataSource.TryGetNodalDisplacementAllResultCases(nodeIndex + 1, t_dataSourceBuffer!))
            {
                throw new InvalidOperationException($"Failed to get nodal displacements for node {nodeIndex + 1}.");
            }
            for (int j = 0; j < motionResultCasesArray.Length; j++)
            {
                // motionResultCasesArray is in ascending frequency order, so j is the frequency
                // column for case i.
                int i = motionResultCasesArray[j];
                {
                    var buf = t_dataSourceBuffer.AsSpan((i-1) * numberOfDoublesPerNodeAndResultCase,
                        numberOfDoublesPerNodeAndResultCase);

                    for (int k = 0; k < 6; k++)
                    {
                        // buffer must have 6 rows, each at least NumberOfFrequencies long.
                        buffer[k][j] = new Complex(buf[k * 2], buf[k * 2 + 1]);
                    }
                }
            }
        }
        
        /// <summary>
        /// This and the following overrides forward unchanged, so their behavior is that of the
        /// base class.
        /// </summary>
        public override ReadOnlySpan<double> ReadDisplacementComplex(int resultCase, int nodeNumberInternal)
        {
            return base.ReadDisplacementComplex(resultCase, nodeNumberInternal);
        }
        public override IEnumerable<double> GetFrequenciesHz() => base.GetFrequenciesHz();
        public override IEnumerable<double> GetWaveDirections() => base.GetWaveDirections();
        public override int NumberOfFrequencies => base.NumberOfFrequencies;
        public override int NumberOfWaveDirections => base.NumberOfWaveDirections;
        public override Complex[][] GetCachedUnitLoadSum() => base.GetCachedUnitLoadSum();
        public override Complex[][][] GetCachedUnitLoadSumForAllWaveDirections() => base.GetCachedUnitLoadSumForAllWaveDirections();
        
        /// <summary>
        /// Each call rebuilds IsRelevantHeading and the cached load sums. The all-heading fills
        /// that follow use the new heading selection.
        /// </summary>
        public override void SetRelevantHeadingIndices(IEnumerable<int> indices) => base.SetRelevantHeadingIndices(indices);
        public override bool TryFillStaticResponseOnNodeIndex(int nodeIndex, double[] staticResponse) => base.TryFillStaticResponseOnNodeIndex(nodeIndex, staticResponse);
        public override bool TryFillStaticReactionsOnNodeIndex(int nodeIndex, double[] staticReaction) => base.TryFillStaticReactionsOnNodeIndex(nodeIndex, staticReaction);
        public override bool TryFillStaticResponseLoadSum(double[] staticReaction)=> base.TryFillStaticResponseLoadSum(staticReaction);

    }
}
