using System.Globalization;

namespace MELVENIX.Sesam.Sif.Decoder
{
    /// <summary>
    /// Provides helper methods for working with data group table dimensions and address calculations
    /// in SIF files, including address increment computation and word allocation.
    /// </summary>
    public static class DataGroupTableDimensionHelpers
    {
        /// <summary>
        /// Computes the address increment for a data group table dimension based on the number of indices and their values.
        /// </summary>
        /// <param name="numberOfIndices">The number of indices (1, 2, or 3).</param>
        /// <param name="reversed">Reverse indexing.</param>
        /// <param name="name">The name of the data item.</param>
        /// <param name="maxIndexInfo">The maximum possible indices.</param>
        /// <param name="indexInfo">The current indices.</param>
        /// <param name="wordSize">The word size in bytes.</param>
        /// <returns>The address increment in bytes.</returns>
        public static long GetAddressIncrement8BytesAddress(int numberOfIndices, bool reversed, string name, int[] maxIndexInfo, int[] indexInfo, long wordSize = 8)
        {
            switch (numberOfIndices)
            {
                case 1:
                    // Indices are 1-based, so index 1 maps to offset 0; with an 8-byte word, index
                    // 4 gives (4 - 1) * 8 = 24 bytes.
                    return (indexInfo[0] - 1) * wordSize;
                case 2:
                    // In reversed order the second index varies fastest; without reversal the
                    // first index varies fastest, as in column-major storage.
                    if (reversed)
                    {
                        // The cast to long happens before the multiply, so large tables do not
                        // overflow int. Example: indices (2, 3), max (5, 4), word 8 gives ((1 * 4)
                        // + 2) * 8 = 48.
                        return (((long)(indexInfo[0] - 1) * maxIndexInfo[1]) + indexInfo[1] - 1) * wordSize;
                    }
                    // Example: indices (2, 3), max (5, 4), word 8 gives ((2 * 5) + 1) * 8 = 88.
                    return ((long)(indexInfo[1] - 1) * maxIndexInfo[0] + indexInfo[0] - 1) * wordSize;
                case 3:
                    // For three indices the index order depends on the data type name and the
                    // reversal flag, so the maxima and the current indices are reordered in the
                    // same way before the offset is computed.
                    int[] maxOrder = SifApi.Core.CoreDefinitions.GetSifIndexSetOrder(reversed, name, maxIndexInfo, numberOfIndices);
                    int[] order = SifApi.Core.CoreDefinitions.GetSifIndexSetOrder(reversed, name, indexInfo, numberOfIndices);
                    // The cast to long happens before the multiply, so the product of the maxima
                    // does not overflow int.
                    return (((long)(order[0] - 1) * maxOrder[1] * maxOrder[2]) + (long)maxOrder[2] * (order[1] - 1) + order[2] - 1) * wordSize;
            }
            // Any arity other than 1, 2 or 3, including 0, is rejected here with the data type
            // name in the message.
            throw new ApplicationException("DataGroupTableDimensionHelpers.GetAddressIncrement8BytesAddress -- For data type = " + name + ": Not legal number of indices -- number of indices = " + numberOfIndices.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Gets the number of words to read based on the index values in a data group table.
        /// </summary>
        /// <param name="i">The first index value.</param>
        /// <param name="j">The second index value.</param>
        /// <param name="k">The third index value.</param>
        /// <returns>The dimension (word count) derived from the indices.</returns>
        public static long GetWordsToRead(long i, long j, long k)
        {
            // A table where every dimension is zero or negative holds no words.
            if (i <= 0 && j <= 0 && k <= 0)
            {
                return 0;
            }
            // A dimension that is zero or negative counts as 1, so unused trailing dimensions do
            // not zero the product. Example: (5, 0, 0) gives 5 and (5, 4, -1) gives 20.
            long ix = i > 0 ? i : 1;
            long jx = j > 0 ? j : 1;
            long kx = k > 0 ? k : 1;
            return ix * jx * kx;
        }

        /// <summary>
        /// Computes the dimension of a data group table, using the assigned dimension unless it exceeds the allocated dimension.
        /// </summary>
        /// <param name="dataGroupTable">The table to compute dimension for.</param>
        /// <param name="dimension">Outputs the computed word count/dimension.</param>
        /// <returns>The selected dimension object.</returns>
        public static SifApi.Core.IDataGroupTableDimension ComputeDimension(SifApi.Core.IDataGroupTable dataGroupTable, out long dimension)
        {
            // The word count is computed from the same dimension object that is returned, so the
            // caller sees the dimension and its size as one consistent pair.
            SifApi.Core.IDataGroupTableDimension dimensionFromFunction = ComputeDimension(dataGroupTable);
            dimension = GetWordsToRead(dimensionFromFunction.First, dimensionFromFunction.Second, dimensionFromFunction.Third);
            return dimensionFromFunction;
        }

        /// <summary>
        /// Computes the dimension of a data group table, using the assigned dimension unless it exceeds the allocated dimension.
        /// </summary>
        /// <param name="dataGroupTable">The data group table.</param>
        /// <returns>The selected dimension object.</returns>
        public static SifApi.Core.IDataGroupTableDimension ComputeDimension(SifApi.Core.IDataGroupTable dataGroupTable)
        {
            long allocatedDimension = GetWordsToRead(dataGroupTable.AllocatedDimension.First, dataGroupTable.AllocatedDimension.Second, dataGroupTable.AllocatedDimension.Third);
            long assignedDimension = GetWordsToRead(dataGroupTable.AssignedDimension.First, dataGroupTable.AssignedDimension.Second, dataGroupTable.AssignedDimension.Third);
            // The assigned dimension is capped by the allocated one, so reads never go past the
            // space that was reserved. On equal sizes the assigned dimension is returned.
            return assignedDimension > allocatedDimension ? dataGroupTable.AllocatedDimension : dataGroupTable.AssignedDimension;
        }
    }
}
