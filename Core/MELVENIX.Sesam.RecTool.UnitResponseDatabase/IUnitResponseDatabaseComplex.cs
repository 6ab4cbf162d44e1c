using System;
using System.Collections.Generic;

namespace MELVENIX.Sesam.RecTool.UnitResponseDatabase
{
    /// <summary>
    /// Complex unit response database, i.e. with imaginary response values.
    /// </summary>
    public interface IUnitResponseDatabaseComplex : IUnitResponseDatabaseProperties, IStaticDatabase
    {
        /// <summary>
        /// Read complex nodal displacement for at node for result case (0..3) and heading (0..n)
        /// </summary>
        /// <remarks>
        /// This is an optimized method using cached buffer allocations to prevent garbage collection during post-processing.
        /// The underlying dbu data access layer does not perform a new allocation for the buffer, so
        /// in order to have a performant execution of a statistical run, it is important that re-use of allocations is done. 
        /// </remarks>
        ReadOnlySpan<double> ReadDisplacementComplex(int resultCase, int nodeNumberInternal);

        /// <summary>
        /// Get frequency values
        /// </summary>
        IEnumerable<double> GetFrequenciesHz();

        /// <summary>
        /// Get values of all wave direction
        /// </summary>
        /// <returns></returns>
        IEnumerable<double> GetWaveDirections();

        /// <summary>
        /// The number of different wave frequencies.
        /// </summary>
        int NumberOfFrequencies { get; }

        /// <summary>
        /// The number of different wave eadings/directions.
        /// </summary>
        int NumberOfWaveDirections { get; }

        /// <summary>
        /// Returns a buffer with <i>unit response curves</i> for the current node index. 
        /// Each array formatted like a Sesam Curve:
        /// (where n specifies the value array, with two values each, one real and one imaginary for each frequency):
        /// [frequencies][1, n, 0.0, frq0_real, frq0_imag, frq1_real, frq1_imag, ...]
        /// </summary>
        System.Numerics.Complex[][] GetCachedUnitResponse();

        /// <summary>
        /// Returns buffer with <i>unit reaction curves</i> for the given node index. 
        /// Each array formatted like a ReadDisplacementComplex curve:
        /// (where n specifies the value array, with two values each, one real and one imaginary for each frequency):
        /// [frequencies][1, n, 0.0, frq0_real, frq0_imag, frq1_real, frq1_imag, ...]
        /// </summary>
        System.Numerics.Complex[][] GetCachedUnitReactions();

        /// <summary>
        /// Fills the buffer with generated data from the unit displacements - response - for the given node index.
        /// </summary>
        /// <remarks>
        /// This is an optimized method using cached buffer allocations to prevent garbage collection during post-processing.
        /// The underlying dbu data access layer does not perform a new allocation for the buffer, so
        /// in order to have a performant execution of a statistical run, it is important that re-use of allocations is done.
        /// </remarks>
        /// <param name="nodeIndex"></param>
        /// <param name="buffer"></param>
        void FillUnitDisplacementsForNodeIndex(int nodeIndex, System.Numerics.Complex[][] buffer);

        /// <summary>
        /// Fills the buffer with generated data from the unit reaction forces - separating for each incidence angle - for the given node index.
        /// </summary>
        /// <remarks>
        /// This is an optimized method using cached buffer allocations to prevent garbage collection during post-processing.
        /// The underlying dbu data access layer does not perform a new allocation for the buffer, so
        /// in order to have a performant execution of a statistical run, it is important that re-use of allocations is done. 
        /// </remarks>
        void FillUnitReactionsForNodeIndex(int nodeIndex, System.Numerics.Complex[][] buffer);

        /// <summary>
        /// Returns a buffer with <i>unit load sum curves</i> ready to be set as the LoadSum part of a RecLoadProvider.
        /// </summary>
        System.Numerics.Complex[][] GetCachedUnitLoadSum();

        /// <summary>
        /// Allows consumers to specify a specific set of indices of the wave headings they are interested in.
        /// This is an optimization to avoid unnecessary reads from data storage, which is often an expensive/slow operation.
        /// Optional operation, but should be used, and is about 50% faster.
        /// </summary>
        void SetRelevantHeadingIndices(IEnumerable<int> indices);


        /// <summary>
        /// Fill buffer with nodal unit reactions for the given node index and <b>for all wave directions separately</b>.
        /// This buffer should be set to the RecCurvesForNode part of the RecLoadProvider.
        /// </summary>
        /// <remarks>
        /// This is an optimized method using cached buffer allocations to prevent garbage collection during post-processing.
        /// The underlying dbu data access layer does not perform a new allocation for the buffer, so
        /// in order to have a performant execution of a statistical run, it is important that re-use of allocations is done. 
        /// </remarks>
        void FillUnitReactionsForAllWaveDirections(int nodeIndex, System.Numerics.Complex[][][] buffer);
    
        /// <summary>
        /// Fill buffer with unit response curves for the given node index and <b>for all wave directions separately</b>.
        /// This buffer should be set to the RecCurvesForNode part of the RecLoadProvider.
        /// </summary>
        void FillUnitDisplacementsForAllWaveDirections(int nodeIndex, System.Numerics.Complex[][][] buffer);

        /// <summary>
        /// Returns a buffer with <i>unit load sum curves</i> for all wave directions ready to be set as the LoadSum part of a RecLoadProvider.
        /// </summary>
        System.Numerics.Complex[][][] GetCachedUnitLoadSumForAllWaveDirections();
    }
}
