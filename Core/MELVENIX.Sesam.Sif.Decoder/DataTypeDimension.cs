using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.Decoder
{
    /// <summary>
    /// Represents a dimension-information object for a data type and allows registration
    /// and tracking of index values used for the data type.
    /// </summary>
    public class DataTypeDimension : ISifDataTypeDimension
    {
        /// <summary>
        /// Internal flag indicating that in-memory lists are maintained for indexed data.
        /// </summary>
        private readonly bool _inMemoryListOnIndex;

        /// <summary>
        /// Protected dictionary which holds in-memory lists keyed by index for quick access.
        /// </summary>
        protected readonly Dictionary<ISifIndex, long[]> ListOnIndex = [];

        /// <summary>
        /// Initializes a new instance of the <see cref="DataTypeDimension"/> class.
        /// </summary>
        /// <param name="name">The name of the data type.</param>
        /// <param name="contextId">The context identifier for the data type.</param>
        /// <param name="sifIndexType">The index type for the data type.</param>
        /// <param name="startPositionAtFile">
        /// Optional start position within the SIF file; defaults to -1 if not specified.
        /// </param>
        public DataTypeDimension(string name, int contextId, SifIndexType sifIndexType, long startPositionAtFile = -1)
        {
            // This flag is always true here, so GetListOnIndex never throws for this class.
            _inMemoryListOnIndex = true;
            Name = name;
            ContextId = contextId;
            IndexType = sifIndexType;
            InitializeDataTypeDimension(startPositionAtFile);
        }

        /// <summary>
        /// Gets the name of the data type.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Gets the context identifier for the data type.
        /// </summary>
        public int ContextId { get; }

        /// <summary>
        /// Gets or sets the current position at file.
        /// </summary>
        public long Position { get; set; }

        /// <summary>
        /// Updates the supplied array with the number of set positions on this index
        /// and the setPosition for the index.
        /// </summary>
        /// <param name="arr">Array to update with values.</param>
        public void UpdateArr(long[] arr)
        {
            // The array layout is [count of sets, last position]. Each call counts one more set
            // and records the current Position as the position of the latest set.
            arr[0]++;
            arr[1] = Position;
        }

        /// <summary>
        /// Gets the current SIF index type for the data type.
        /// </summary>
        public SifIndexType IndexType { get; }

        /// <summary>
        /// Gets the dictionary of index positions stored in memory for this data type dimension.
        /// </summary>
        /// <exception cref="NotImplementedException">Thrown when in-memory lists are not supported.</exception>
        public Dictionary<ISifIndex, long[]> GetListOnIndex
        {
            // The live dictionary is returned, not a copy, so a caller's changes affect this
            // instance.
            get
            {
                if (_inMemoryListOnIndex)
                {
                    return ListOnIndex;
                }
                throw new NotImplementedException("DataTypeDimension.GetListOnIndex -- Backing Storage Container does not support this functionality.");
            }
        }

        /// <summary>
        /// Clears any in-memory lists held by this dimension instance.
        /// </summary>
        public void ClearLists()
        {
            // Only the lists are cleared. The ranges, NumberOfIndices and IndexRepeatCode keep
            // their values.
            ListOnIndex.Clear();
        }

        /// <summary>
        /// Clears resources / lists held by this instance.
        /// </summary>
        public void Close()
        {
            ListOnIndex.Clear();
        }

        /// <summary>
        /// Gets the number of indices registered for this dimension.
        /// </summary>
        public int NumberOfIndices { get; private set; }

        /// <summary>
        /// Gets the maximum first index observed.
        /// </summary>
        public int MaxFirstIndex { get; protected set; }

        /// <summary>
        /// Gets the minimum first index observed.
        /// </summary>
        public int MinFirstIndex { get; protected set; }

        /// <summary>
        /// Gets the maximum second index observed.
        /// </summary>
        public int MaxSecndIndex { get; protected set; }

        /// <summary>
        /// Gets the minimum second index observed.
        /// </summary>
        public int MinSecndIndex { get; protected set; }

        /// <summary>
        /// Gets the maximum third index observed.
        /// </summary>
        public int MaxThirdIndex { get; protected set; }

        /// <summary>
        /// Gets the minimum third index observed.
        /// </summary>
        public int MinThirdIndex { get; protected set; }

        /// <summary>
        /// Gets the index repeat code classification (e.g. unknown, repeated, not repeated).
        /// </summary>
        public SifIndexRepeatCode IndexRepeatCode { get; private set; }

        /// <summary>
        /// Registers a known index by incrementing the number of indices only (no in-memory list action).
        /// </summary>
        public void AddIndex()
        {
            // This overload only counts. The dictionary, the min/max ranges and the repeat code
            // are left unchanged.
            NumberOfIndices++;
        }

        /// <summary>
        /// Adds a known index to the in-memory list and increments the count.
        /// </summary>
        /// <param name="id">Index to add.</param>
        public void AddIndex(ISifIndex id)
        {
            AddIndex(id, out _);
        }

        /// <summary>
        /// Adds a known index to the in-memory list and increments the count.
        /// </summary>
        /// <param name="id">Index to add.</param>
        /// <param name="arr">Outputs the array representing [count, position].</param>
        public void AddIndex(ISifIndex id, out long[] arr)
        {
            // NumberOfIndices counts every call, including repeated indices, so it can exceed the
            // number of dictionary entries.
            AddIndexInMemory(id, out arr);
            NumberOfIndices++;
        }

        /// <summary>
        /// Adds an index to the in-memory dictionary, updating max /min ranges.
        /// </summary>
        /// <param name="id">Index to add.</param>
        /// <param name="arr">Outputs the resulting [count, position] array.</param>
        private void AddIndexInMemory(ISifIndex id, out long[] arr)
        {
            // The key comparison depends on how ISifIndex implements equality and hashing.
            if (ListOnIndex.TryGetValue(id, out arr!) == false)
            {
                // A new index starts with a count of 0 and position -1, meaning no set recorded
                // yet. The same array instance is stored and handed back, so later UpdateArr calls
                // on it change the stored entry.
                arr = [0, -1];
                ListOnIndex.Add(id, arr);
                // Ranges are updated only the first time an index is seen; repeated indices cannot
                // change the bounds.
                UpdateMaxMinIndices(id);
            }
            else
            {
                // Seeing an index a second time marks the type as having repeated indices.
                UpdateIndexRepeatCode();
            }
        }

        /// <summary>
        /// Updates the max and min index trackers for the supplied index.
        /// </summary>
        /// <param name="id">Index to update from.</param>
        protected void UpdateMaxMinIndices(ISifIndex id)
        {
            // All trackers start at -1. How the first real value replaces -1, especially for the
            // minimum, depends on StaticHelper.SetMax and SetMin.
            MaxFirstIndex = StaticHelper.SetMax(id.FirstIndex, MaxFirstIndex);
            MinFirstIndex = StaticHelper.SetMin(id.FirstIndex, MinFirstIndex);
            MaxSecndIndex = StaticHelper.SetMax(id.SecndIndex, MaxSecndIndex);
            MinSecndIndex = StaticHelper.SetMin(id.SecndIndex, MinSecndIndex);
            MaxThirdIndex = StaticHelper.SetMax(id.ThirdIndex, MaxThirdIndex);
            MinThirdIndex = StaticHelper.SetMin(id.ThirdIndex, MinThirdIndex);
        }

        /// <summary>
        /// Updates the index repeat code to indicate repeated indexes if previously unknown.
        /// </summary>
        private void UpdateIndexRepeatCode()
        {
            // The repeat code only moves from Unknown to Repeated here; any other value is left as
            // is.
            if (IndexRepeatCode == SifIndexRepeatCode.IndexRepeatCodeUnknown)
            {
                IndexRepeatCode = SifIndexRepeatCode.IndexRepeatCodeKnownAndIndicesAreRepeated;
            }
        }

        /// <summary>
        /// Adding an index with name and position is not supported by this class; a derived class provides it.
        /// </summary>
        /// <exception cref="NotImplementedException">Always thrown; override in derived class.</exception>
        public virtual void AddIndex(string name, ISifIndex sifIndex, long position)
        {
            throw new NotImplementedException("DataTypeDimension.AddIndex -- Use class DataTypeDimensionSin.");
        }

        /// <summary>
        /// Extracts the index integer for the supplied dictionary entry.
        /// </summary>
        /// <param name="index">Dictionary entry keyed by ComparableTriplet.</param>
        /// <returns>The integer index value.</returns>
        public static int GetIndexInt(KeyValuePair<ComparableTriplet<int>, long[]> index)
        {
            // Only X is used, so Y and Z of the triplet are ignored for single-index types.
            return index.Key.X;
        }

        /// <summary>
        /// Extracts the index pair for the supplied dictionary entry.
        /// </summary>
        /// <param name="index">Dictionary entry keyed by ComparableTriplet.</param>
        /// <returns>The index pair as ComparablePair.</returns>
        public static ComparablePair<int> GetIndexPair(KeyValuePair<ComparableTriplet<int>, long[]> index)
        {
            return new ComparablePair<int>(index.Key.X, index.Key.Y);
        }

        /// <summary>
        /// Extracts the index triple for the supplied dictionary entry.
        /// </summary>
        /// <param name="index">Dictionary entry keyed by ComparableTriplet.</param>
        /// <returns>The index triple as ComparableTriplet.</returns>
        public static ComparableTriplet<int> GetIndexTriple(KeyValuePair<ComparableTriplet<int>, long[]> index)
        {
            return index.Key;
        }

        /// <summary>
        /// Gets the position value from the dictionary entry (second element of value array).
        /// </summary>
        /// <param name="index">Dictionary entry.</param>
        /// <returns>The position value.</returns>
        public static long GetPosition(KeyValuePair<ComparableTriplet<int>, long[]> index)
        {
            // Element 1 of the value array holds the position; element 0 holds the set count.
            return index.Value[1];
        }

        /// <summary>
        /// Gets the position value from the dictionary entry (second element of value array).
        /// </summary>
        /// <param name="index">Dictionary entry.</param>
        /// <returns>The position value.</returns>
        public static long GetPosition(KeyValuePair<ISifIndex, long[]> index)
        {
            return index.Value[1];
        }

        /// <summary>
        /// Gets the number of sets recorded in the supplied array (first element).
        /// </summary>
        /// <param name="arr">Array containing [count, position].</param>
        /// <returns>The number of sets.</returns>
        public static long GetNumberOfSetsLeft(long[] arr)
        {
            return arr[0];
        }

        /// <summary>
        /// Gets the position to the previous set recorded in the supplied array (second element).
        /// </summary>
        /// <param name="arr">Array containing [count, position].</param>
        /// <returns>The previous set position.</returns>
        public static long GetPositionToPreviousSet(long[] arr)
        {
            return arr[1];
        }

        /// <summary>
        /// Initializes internal state for index counts, ranges and repeat code classification.
        /// </summary>
        /// <param name="startPositionAtFile">Start position in the file to record.</param>
        private void InitializeDataTypeDimension(long startPositionAtFile)
        {
            MaxFirstIndex = -1;
            MinFirstIndex = -1;
            MaxSecndIndex = -1;
            MinSecndIndex = -1;
            MaxThirdIndex = -1;
            MinThirdIndex = -1;
            NumberOfIndices = 0;
            IndexRepeatCode = SifIndexRepeatCode.IndexRepeatCodeUnknown;
            Position = startPositionAtFile;
        }
    }

    /// <summary>
    /// Factory methods for creating <see cref="ISifDataTypeDimension"/> instances.
    /// </summary>
    public static class DataTypeDimensionFactory
    {
        /// <summary>
        /// Creates an <see cref="ISifDataTypeDimension"/> implementation suitable
        /// for the supplied index type.
        /// </summary>
        /// <param name="name">Name of the data type.</param>
        /// <param name="contextId">Context id for the data type.</param>
        /// <param name="sifIndexType">Index type (single, double, triple...).</param>
        /// <param name="startPositionAtFile">Optional start position in file.</param>
        /// <returns>An instance of an ISifDataTypeDimension implementation.</returns>
        public static ISifDataTypeDimension Create(string name, int contextId, SifIndexType sifIndexType, long startPositionAtFile = -1)
        {
            // Every index type currently gets the same implementation.
            return new DataTypeDimension(name, contextId, sifIndexType, startPositionAtFile);
        }
    }
}
