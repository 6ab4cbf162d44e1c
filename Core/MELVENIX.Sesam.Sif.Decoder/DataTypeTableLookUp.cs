using System.Globalization;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.Decoder
{
    /// <summary>
    /// Factory methods for creating <see cref="IDataTypeTableLookUp{T}"/> instances.
    /// </summary>
    public static class DataTypeTableLookUpFactory
    {
        /// <summary>
        /// Creates a <see cref="IDataTypeTableLookUp{T}"/> for the supplied data type.
        /// </summary>
        /// <typeparam name="T">Element type of the table.</typeparam>
        /// <param name="name">Name of the data type.</param>
        /// <param name="count">Total count of elements.</param>
        /// <param name="firstIndex">Initial first index ceiling.</param>
        /// <param name="secndIndex">Initial second index ceiling.</param>
        /// <param name="thirdIndex">Initial third index ceiling.</param>
        /// <returns>A new <see cref="IDataTypeTableLookUp{T}"/> instance.</returns>
        public static IDataTypeTableLookUp<T> Create<T>(string name, long count, int firstIndex, int secndIndex, int thirdIndex)
        {
            return new DataTypeTableLookUp<T>(name, count, firstIndex, secndIndex, thirdIndex);
        }

        /// <summary>
        /// Creates a <see cref="IDataTypeTableLookUp{T}"/> with explicit index type and repeat code.
        /// </summary>
        /// <typeparam name="T">Element type.</typeparam>
        /// <param name="name">Data type name.</param>
        /// <param name="count">Total element count.</param>
        /// <param name="firstIndex">Initial first index ceiling.</param>
        /// <param name="secndIndex">Initial second index ceiling.</param>
        /// <param name="thirdIndex">Initial third index ceiling.</param>
        /// <param name="indexType">Index arity.</param>
        /// <param name="indexRepeatCode">Index repeat classification.</param>
        /// <returns>A new <see cref="IDataTypeTableLookUp{T}"/> instance.</returns>
        public static IDataTypeTableLookUp<T> Create<T>(string name, long count, int firstIndex, int secndIndex, int thirdIndex, SifIndexType indexType, SifIndexRepeatCode indexRepeatCode)
        {
            return new DataTypeTableLookUp<T>(name, count, firstIndex, secndIndex, thirdIndex, indexType, indexRepeatCode);
        }
    }

    /// <summary>
    /// Represents a structure that keeps track of array element ceilings for a data type and
    /// supports merging, comparison and incremental index tracking used while decoding/merging files.
    /// </summary>
    /// <typeparam name="T">Element type of the associated data array.</typeparam>
    public class DataTypeTableLookUp<T> : IDataTypeTableLookUp<T>, ITableOfContents<T>, IDataTypeTableLookUpExchange
    {
        /// <summary>
        /// Internal storage for the first index increments recorded during merges.
        /// </summary>
        private List<int> _firstIndexIncrements = [];

        /// <summary>
        /// Internal storage for second index increments recorded during merges.
        /// </summary>
        private List<int> _secndIndexIncrements = [];

        /// <summary>
        /// Internal storage for third index increments recorded during merges.
        /// </summary>
        private List<int> _thirdIndexIncrements = [];

        /// <summary>
        /// Initializes a new instance of the <see cref="DataTypeTableLookUp{T}"/> class.
        /// </summary>
        /// <param name="name">Data type name.</param>
        /// <param name="count">Total number of records for the data type.</param>
        /// <param name="firstIndex">Initial first index ceiling.</param>
        /// <param name="secndIndex">Initial second index ceiling.</param>
        /// <param name="thirdIndex">Initial third index ceiling.</param>
        public DataTypeTableLookUp(string name, long count, int firstIndex, int secndIndex, int thirdIndex)
        {
            MergeFileNumbers = [];
            // Each increment list starts with a baseline 0 at position 0. ExtendIndexIncrement
            // skips that slot when it sums, and MergeFirst reads it.
            _firstIndexIncrements.Add(0);
            _secndIndexIncrements.Add(0);
            _thirdIndexIncrements.Add(0);
            Name = name.ToString(CultureInfo.InvariantCulture);
            Count = count;
            AssignedCount = 0;
            FirstIndex = firstIndex;
            SecndIndex = secndIndex;
            ThirdIndex = thirdIndex;
            AllIndices = [firstIndex, secndIndex, thirdIndex];
            // The index arity comes from the data type name. Any value outside 0 to 3 becomes
            // Undefined.
            var indexInfo = CoreDefinitions.GetInfoAboutIndexInfo(name);
            switch (indexInfo)
            {
                case 0:
                    IndexType = SifIndexType.IndexTypeNoIndex;
                    break;
                case 1:
                    IndexType = SifIndexType.IndexTypeSingleIndex;
                    break;
                case 2:
                    IndexType = SifIndexType.IndexTypeDoubleIndex;
                    break;
                case 3:
                    IndexType = SifIndexType.IndexTypeTripleIndex;
                    break;
                default:
                    IndexType = SifIndexType.IndexTypeUndefined;
                    break;
            }

            // This conversion depends on the numeric values of the SifIndexType enum.
            DataTypeDefinitionCode = CoreDefinitions.GetSinDataIndexType((long)IndexType);
            switch (CoreDefinitions.GetSinDataTypeDefinitionCode(name))
            {
                // These two data types are always marked as having repeated indices; all other
                // types start as Unknown.
                case CoreDefinitions.SinDataIndexType.SifDataTypeTableOfContextIndexes:
                case CoreDefinitions.SinDataIndexType.SifDataTypeConnectionMasterConnectionElements:
                    IndexRepeatCode = SifIndexRepeatCode.IndexRepeatCodeKnownAndIndicesAreRepeated;
                    break;
                default:
                    IndexRepeatCode = SifIndexRepeatCode.IndexRepeatCodeUnknown;
                    break;
            }
        }

        /// <summary>
        /// Gets the list of file numbers which contributed entries to this table (used during merges).
        /// </summary>
        public List<int> MergeFileNumbers { get; } = [];

        /// <summary>
        /// Initializes a new instance with explicit index type and repeat code classification.
        /// </summary>
        /// <param name="name">Data type name.</param>
        /// <param name="count">Total record count.</param>
        /// <param name="firstIndex">Initial first index ceiling.</param>
        /// <param name="secndIndex">Initial second index ceiling.</param>
        /// <param name="thirdIndex">Initial third index ceiling.</param>
        /// <param name="indexType">Index arity.</param>
        /// <param name="indexRepeatCode">Index repeat classification.</param>
        public DataTypeTableLookUp(string name, long count, int firstIndex, int secndIndex, int thirdIndex, SifIndexType indexType, SifIndexRepeatCode indexRepeatCode)
        {
            // This constructor neither clears nor adds to MergeFileNumbers, unlike the first one,
            // and it takes the arity and repeat code as given instead of deriving them from the
            // name.
            _firstIndexIncrements.Add(0);
            _secndIndexIncrements.Add(0);
            _thirdIndexIncrements.Add(0);
            Name = name.ToString(CultureInfo.InvariantCulture);
            Count = count;
            AssignedCount = 0;
            FirstIndex = firstIndex;
            SecndIndex = secndIndex;
            ThirdIndex = thirdIndex;
            IndexType = indexType;
            IndexRepeatCode = indexRepeatCode;
            // The definition code is fixed to Undefined because it is not derived from the name
            // here.
            DataTypeDefinitionCode = CoreDefinitions.SinDataIndexType.SifIndexDefinitionUndefined;
            AllIndices = [firstIndex, secndIndex, thirdIndex];
        }

        /// <summary>
        /// Gets the cumulative increments applied to the first index during merges.
        /// </summary>
        public List<int> FirstIndexIncrements => _firstIndexIncrements;

        /// <summary>
        /// Gets the cumulative increments applied to the second index during merges.
        /// </summary>
        public List<int> SecndIndexIncrements => _secndIndexIncrements;

        /// <summary>
        /// Gets the cumulative increments applied to the third index during merges.
        /// </summary>
        public List<int> ThirdIndexIncrements => _thirdIndexIncrements;

        /// <summary>
        /// Gets the data type name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets the total count of elements for the table.
        /// </summary>
        public long Count { get; private set; }

        /// <summary>
        /// Gets the total element count referenced in the table of contents.
        /// </summary>
        public int AssignedCount { get; private set; }

        /// <summary>
        /// Gets the current first index ceiling.
        /// </summary>
        public int FirstIndex { get; private set; }

        /// <summary>
        /// Gets the current second index ceiling.
        /// </summary>
        public int SecndIndex { get; private set; }

        /// <summary>
        /// Gets the current third index ceiling.
        /// </summary>
        public int ThirdIndex { get; private set; }

        /// <summary>
        /// Gets an array containing the current (first, second, third) index ceilings.
        /// </summary>
        public int[] AllIndices { get; private set; }

        /// <summary>
        /// Gets the index arity (none / single / double / triple).
        /// </summary>
        public SifIndexType IndexType { get; }

        /// <summary>
        /// Gets the repeat classification for indices.
        /// </summary>
        public SifIndexRepeatCode IndexRepeatCode { get; }

        /// <summary>
        /// Gets the SIN data type definition code (used for constructing SIF file parts).
        /// </summary>
        public CoreDefinitions.SinDataIndexType DataTypeDefinitionCode { get; }

        /// <summary>
        /// Updates the second index ceiling if a greater value is observed.
        /// </summary>
        /// <param name="secondIndex">Second index value encountered.</param>
        public void UpdateSecondIndex(int secondIndex)
        {
            if (secondIndex > SecndIndex)
            {
                SecndIndex = secondIndex;
            }
        }

        /// <summary>
        /// Updates the assigned (active) element count for this table.
        /// </summary>
        /// <param name="increment">Number to add to the assigned count.</param>
        public void UpdateAssignedCount(int increment)
        {
            AssignedCount += increment;
        }

        /// <summary>
        /// Updates both assigned count and first index ceiling.
        /// </summary>
        /// <param name="increment">Assigned count increment.</param>
        /// <param name="maxIndex">Candidate first index maximum.</param>
        public void UpdateAssignedCountAndMaxFirstIndex(int increment, int maxIndex)
        {
            AssignedCount += increment;
            // The ceiling only grows here, while AssignedCount accepts any increment, including
            // negative ones.
            FirstIndex = Math.Max(FirstIndex, maxIndex);
        }

        /// <summary>
        /// Sets (records) the merge file number from which this signature set originated.
        /// </summary>
        /// <param name="mergeFileNumber">Merge file number.</param>
        public void SetMergeFileNumber(int mergeFileNumber)
        {
            MergeFileNumbers.Add(mergeFileNumber);
        }

        /// <summary>
        /// Determines whether the supplied merge file number has already contributed to this table.
        /// </summary>
        /// <param name="mergeFileNumber">Merge file number to test.</param>
        /// <returns>True if present; otherwise false.</returns>
        public bool HasThisMergeFileNumber(int mergeFileNumber)
        {
            return MergeFileNumbers.Any(number => number == mergeFileNumber);
        }

        /// <summary>
        /// Replaces counts, index ceilings and, where available, increment history with those of another table.
        /// </summary>
        /// <param name="toAdd">Source table supplying counts and index ceilings.</param>
        public void Add(IDataTypeTableLookUp<T> toAdd)
        {
            // Add overwrites the values instead of summing them. The increment lists are shared by
            // reference with the source table when it supports the exchange interface.
            Count = toAdd.Count;
            AssignedCount = toAdd.AssignedCount;
            if (toAdd is IDataTypeTableLookUpExchange exchange)
            {
                _firstIndexIncrements = exchange.FirstIndexIncrements;
                _secndIndexIncrements = exchange.SecndIndexIncrements;
                _thirdIndexIncrements = exchange.ThirdIndexIncrements;
            }
            FirstIndex = toAdd.FirstIndex;
            SecndIndex = toAdd.SecndIndex;
            ThirdIndex = toAdd.ThirdIndex;
            UpdateAllIndices();
        }

        /// <summary>
        /// Compares this table with another by merging it in (same as Merge).
        /// </summary>
        /// <param name="toCompare">Table to compare.</param>
        /// <param name="numberOfSignificantIndices">Number of index dimensions considered significant.</param>
        public void Compare(IDataTypeTableLookUp<T> toCompare, int numberOfSignificantIndices)
        {
            Merge(toCompare, numberOfSignificantIndices);
        }

        /// <summary>
        /// Merges counts and index ceilings from another table, updating increment history.
        /// </summary>
        /// <param name="toMerge">Table to merge in.</param>
        /// <param name="numberOfSignificantIndices">Number of significant indices to consider (1..3).</param>
        public void Merge(IDataTypeTableLookUp<T> toMerge, int numberOfSignificantIndices)
        {
            // Counts add up. Each index ceiling grows by the incoming ceiling, so the incoming
            // file's indices are shifted past the current ones.
            Count += toMerge.Count;
            AssignedCount += toMerge.AssignedCount;
            if (numberOfSignificantIndices >= 1)
            {
                // The increment is recorded from the ceiling before it is extended; this order is
                // what makes the stored offsets point to where the merged file's indices start.
                ExtendIndexIncrement(FirstIndex, _firstIndexIncrements);
                FirstIndex = ExtendIndex(FirstIndex, toMerge.FirstIndex);
            }
            if (numberOfSignificantIndices >= 2)
            {
                ExtendIndexIncrement(SecndIndex, _secndIndexIncrements);
                SecndIndex = ExtendIndex(SecndIndex, toMerge.SecndIndex);
            }
            if (numberOfSignificantIndices >= 3)
            {
                ExtendIndexIncrement(ThirdIndex, _thirdIndexIncrements);
                ThirdIndex = ExtendIndex(ThirdIndex, toMerge.ThirdIndex);
            }
            UpdateAllIndices();
        }

        /// <summary>
        /// Performs an initial merge treating the current state as a baseline (used when beginning a merge sequence).
        /// </summary>
        /// <param name="numberOfSignificantIndices">Number of significant index dimensions (1..3).</param>
        public void MergeFirst(int numberOfSignificantIndices)
        {
            if (numberOfSignificantIndices >= 1)
            {
                ExtendIndexIncrement(FirstIndex, _firstIndexIncrements);
                // Merging the baseline slot adds 0 when that slot is still 0, so only the
                // increment history grows and the ceilings stay the same.
                FirstIndex = ExtendIndex(FirstIndex, _firstIndexIncrements[0]);
            }
            if (numberOfSignificantIndices >= 2)
            {
                ExtendIndexIncrement(SecndIndex, _secndIndexIncrements);
                SecndIndex = ExtendIndex(SecndIndex, _secndIndexIncrements[0]);
            }
            if (numberOfSignificantIndices >= 3)
            {
                ExtendIndexIncrement(ThirdIndex, _thirdIndexIncrements);
                ThirdIndex = ExtendIndex(ThirdIndex, _thirdIndexIncrements[0]);
            }
            UpdateAllIndices();
        }

        /// <summary>
        /// Gets the previous first index increment associated with the supplied merge file number.
        /// </summary>
        public int GetFirstIndexIncrement(int mergeFileNumber)
        {
            return GetPreviousIndexIncrement(mergeFileNumber, _firstIndexIncrements);
        }

        /// <summary>
        /// Gets the previous second index increment associated with the supplied merge file number.
        /// </summary>
        public int GetSecndIndexIncrement(int mergeFileNumber)
        {
            return GetPreviousIndexIncrement(mergeFileNumber, _secndIndexIncrements);
        }

        /// <summary>
        /// Gets the previous third index increment associated with the supplied merge file number.
        /// </summary>
        public int GetThirdIndexIncrement(int mergeFileNumber)
        {
            return GetPreviousIndexIncrement(mergeFileNumber, _thirdIndexIncrements);
        }

        /// <summary>
        /// Sets the first index increment at the specified logical position.
        /// </summary>
        /// <param name="toIndex">Logical position (1-based) to set.</param>
        /// <param name="indexIncrement">Increment value.</param>
        public void SetFirstIndexIncrement(int toIndex, int indexIncrement)
        {
            SetIndexIncrement(toIndex, indexIncrement, _firstIndexIncrements);
        }

        /// <summary>
        /// Sets the second index increment at the specified logical position.
        /// </summary>
        /// <param name="toIndex">Logical position (1-based) to set.</param>
        /// <param name="indexIncrement">Increment value.</param>
        public void SetSecndIndexIncrement(int toIndex, int indexIncrement)
        {
            SetIndexIncrement(toIndex, indexIncrement, _secndIndexIncrements);
        }

        /// <summary>
        /// Sets the third index increment at the specified logical position.
        /// </summary>
        /// <param name="toIndex">Logical position (1-based) to set.</param>
        /// <param name="indexIncrement">Increment value.</param>
        public void SetThirdIndexIncrement(int toIndex, int indexIncrement)
        {
            SetIndexIncrement(toIndex, indexIncrement, _thirdIndexIncrements);
        }

        /// <summary>
        /// Builds a concise string representation used during comparisons.
        /// </summary>
        /// <returns>Comparison summary string.</returns>
        public string ToStringCompare()
        {
            string text = Name;
            text = text + ", Count - " + Count;
            text = text + ", AssignedCount - " + AssignedCount.ToString(CultureInfo.InvariantCulture);
            text = text + ", MaxFirstIndex - " + FirstIndex.ToString(CultureInfo.InvariantCulture);
            text = text + ", MaxSecndIndex - " + SecndIndex.ToString(CultureInfo.InvariantCulture);
            return text + ", MaxThirdIndex - " + ThirdIndex.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Performs a case-insensitive ordinal comparison with another table's comparison string.
        /// </summary>
        /// <param name="other">Other table instance.</param>
        /// <returns>True if equal; otherwise false.</returns>
        public bool CompareTo(IDataTypeTableLookUp<T> other)
        {
            string a = ToStringCompare().ToUpperInvariant();
            string b = other.ToStringCompare().ToUpperInvariant();
            return string.Compare(a, b, StringComparison.Ordinal) == 0;
        }

        /// <summary>
        /// Retrieves the recorded increment for the supplied merge file number from the provided increments list.
        /// </summary>
        /// <param name="mergeFileNumber">Merge file number to search for.</param>
        /// <param name="previousIndexIncrements">List of cumulative increments.</param>
        /// <returns>Increment value (0 if not positive) or -1 if not found.</returns>
        private int GetPreviousIndexIncrement(int mergeFileNumber, IReadOnlyList<int> previousIndexIncrements)
        {
            // The position in MergeFileNumbers is used directly as the position in the increment
            // list, which assumes that list has at least as many entries. A file that was never
            // recorded gives -1, and a negative stored increment gives 0.
            if (HasThisMergeFileNumber(mergeFileNumber))
            {
                int pos = GetPreviousIndex(mergeFileNumber);
                if (pos > -1)
                {
                    int increment = previousIndexIncrements[pos];
                    return increment > 0 ? increment : 0;
                }
            }
            return -1;
        }

        /// <summary>
        /// Locates the internal index position for the supplied merge file number.
        /// </summary>
        /// <param name="mergeFileNumber">Merge file number.</param>
        /// <returns>Zero-based index or -1 if absent.</returns>
        private int GetPreviousIndex(int mergeFileNumber)
        {
            int index = 0;
            foreach (int number in MergeFileNumbers)
            {
                if (number == mergeFileNumber)
                {
                    return index;
                }
                index++;
            }
            return -1;
        }

        /// <summary>
        /// Stores an increment at a logical 1-based position in the supplied increments list.
        /// </summary>
        /// <param name="toIndex">1-based target position.</param>
        /// <param name="indexIncrement">Increment value to store.</param>
        /// <param name="previousIndexIncrements">Target increments list.</param>
        private static void SetIndexIncrement(int toIndex, int indexIncrement, IList<int> previousIndexIncrements)
        {
            // toIndex is 1-based. Passing 0 indexes -1 and throws.
            previousIndexIncrements[--toIndex] = indexIncrement;
        }

        /// <summary>
        /// Extends the cumulative increment list with a new cumulative value derived from the supplied index.
        /// </summary>
        /// <param name="thisIndex">The newly observed index ceiling (may be 0 for no increment).</param>
        /// <param name="previousIndexIncrements">List storing cumulative increments.</param>
        private static void ExtendIndexIncrement(int thisIndex, IList<int> previousIndexIncrements)
        {
            if (thisIndex > 0)
            {
                int sum = 0;
                // The sum starts at element 1, skipping the baseline at element 0. The ceiling is
                // already cumulative, so it is recorded as is. Example: list [0, 10] with
                // thisIndex 15 appends 15, giving [0, 10, 15].
                if (previousIndexIncrements.Count > 1)
                {
                    for (int index = 1; index < previousIndexIncrements.Count; index++)
                    {
                        sum += previousIndexIncrements[index];
                    }
                }
                previousIndexIncrements.Add(thisIndex);
            }
            else
            {
                // A zero or negative ceiling still adds an entry so that the list positions stay
                // aligned with merge order.
                previousIndexIncrements.Add(0);
            }
        }

        /// <summary>
        /// Combines a current index ceiling with an incoming value (additive merge semantics).
        /// </summary>
        /// <param name="thisIndex">Current ceiling.</param>
        /// <param name="otherIndex">Incoming ceiling.</param>
        /// <returns>The combined ceiling.</returns>
        private static int ExtendIndex(int thisIndex, int otherIndex)
        {
            if (otherIndex > 0)
            {
                // A ceiling of zero or below counts as "unset": example (0, 7) gives 7, (4, 7)
                // gives 11, and (4, 0) stays 4.
                return thisIndex > 0 ? thisIndex + otherIndex : otherIndex;
            }
            return thisIndex;
        }

        /// <summary>
        /// Returns a detailed string summarizing counts, ceilings and merge provenance.
        /// </summary>
        /// <returns>Formatted string description.</returns>
        public override string ToString()
        {
            string text = string.Empty;
            text += Name;
            text = text + ", Count - " + Count;
            text = text + ", AssignedCount - " + AssignedCount.ToString(CultureInfo.InvariantCulture);
            text = text + ", MaxFirstIndex - " + FirstIndex.ToString(CultureInfo.InvariantCulture);
            text = text + ", MaxSecndIndex - " + SecndIndex.ToString(CultureInfo.InvariantCulture);
            text = text + ", MaxThirdIndex - " + ThirdIndex.ToString(CultureInfo.InvariantCulture);
            if (MergeFileNumbers.Count > 0)
            {
                text += Environment.NewLine;
                text += MergeFileNumbers.Count > 1 ? CoreDefinitions.GetString("Toc merged from files:", MergeFileNumbers) : CoreDefinitions.GetString("Toc merged from file:", MergeFileNumbers);
                if (_firstIndexIncrements.Count > 0)
                {
                    text += CoreDefinitions.GetString("1. index increments: ", _firstIndexIncrements);
                }
                if (_secndIndexIncrements.Count > 0)
                {
                    text += CoreDefinitions.GetString("2. index increments: ", _secndIndexIncrements);
                }
                if (_thirdIndexIncrements.Count > 0)
                {
                    text += CoreDefinitions.GetString("3. index increments: ", _thirdIndexIncrements);
                }
            }
            return text;
        }

        /// <summary>
        /// Throws an <see cref="ApplicationException"/> describing missing or invalid SIN index configuration.
        /// </summary>
        private void ThrowErrorMessage()
        {
            if (DataTypeDefinitionCode == CoreDefinitions.SinDataIndexType.SifIndexDefinitionUndefined || DataTypeDefinitionCode == CoreDefinitions.SinDataIndexType.SifIndexDefinitionMustBeDefined)
            {
                string message = string.Empty;
                if (DataTypeDefinitionCode == CoreDefinitions.SinDataIndexType.SifIndexDefinitionMustBeDefined)
                {
                    message += "SIN Index Must Be Defined";
                }
                else
                {
                    message += "No SIN Index Type Defined";
                }
                throw new ApplicationException("DataTypeTableLookUp.DataTypeTableLookUp -- For Data Type " + Name + " -- Message: " + message);
            }
        }

        /// <summary>
        /// Synchronizes the <see cref="AllIndices"/> array with current first / second /third ceilings.
        /// </summary>
        private void UpdateAllIndices()
        {
            // The array instance is reused, so a caller holding AllIndices sees the updated
            // values.
            AllIndices[0] = FirstIndex;
            AllIndices[1] = SecndIndex;
            AllIndices[2] = ThirdIndex;
        }
    }
}
