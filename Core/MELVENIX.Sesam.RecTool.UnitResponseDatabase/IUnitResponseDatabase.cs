using System;

namespace MELVENIX.Sesam.RecTool.UnitResponseDatabase
{
    /// <summary>
    /// Real unit response database, i.e. without imaginary response values.
    /// </summary>
    public interface IUnitResponseDatabase : IUnitResponseDatabaseProperties, IDisposable
    {
        /// <summary>
        /// The number of dofs per node.
        /// </summary>
        int NumberOfDofsPerNode { get; }

        /// <summary>
        /// Description how many doubles each provided buffer must at least contain.
        /// </summary>
        int NodalDataBlockSize { get; }

        /// <summary>
        ///  Fill the buffer with real data from the unit displacements at the given node index.
        /// </summary>
        /// <remarks>
        /// This is an optimized method using cached buffer allocations to prevent garbage collection during post-processing.
        /// The underlying dbu data access layer does not perform a new allocation for the buffer,
        /// so in order to have a performant execution of a statistical run, it is important that re-use of allocations is done. 
        /// </remarks>
        void FillUnitDisplacementsForNodeIndex(int nodeIndex, double[] buffer);

        /// <summary>
        ///  Fill the buffer with real data from the unit reaction forces at the given node index.
        /// </summary>
        /// <remarks>
        /// This is an optimized method using cached buffer allocations to prevent garbage collection during post-processing.
        /// The underlying dbu data access layer does not perform a new allocation for the buffer,
        /// so in order to have a performant execution of a statistical run, it is important that re-use of allocations is done. 
        /// </remarks>
        void FillUnitReactionsForNodeIndex(int nodeIndex, double[] buffer);

        /// <summary>
        /// Fill buffers with <i>unit load sum curves</i> for the given node index. Each buffer is
        /// ready to be set as the <i>LoadSum</i> part of a RecLoadProvider.
        /// </summary>
        ReadOnlySpan<double> GetCachedUnitLoadSum();

        /// <summary>
        /// Fill buffers with <i>unit reaction curves</i> for the given node index. 
        /// Each buffer is ready to be set as the <i>RecCurvesForNode</i> part of a RecLoadProvider.
        /// </summary>
        double[] GetCachedUnitReactions();

        /// <summary>
        /// Fill buffers with <i>unit response curves</i> for the given node index. 
        /// Each buffer is ready to be set as the <i>RecCurvesForNode</i> part of a RecLoadProvider.
        /// </summary>
        double[] GetCachedUnitResponse();
    }
}
