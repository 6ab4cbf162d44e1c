/*
 * Manages bucketed data stores. SifBucketFileAdm<TX> keeps one administrator per data-type name in
 * a lazily created sorted dictionary and builds each through virtual factory methods whose base
 * versions throw. SifBucketFileAdmBase writes ids and data to a bucket file, tracking the current
 * bucket's first and last id and entry counts, and closes a bucket at the entry limit or on
 * Complete. Reads find the id's bucket through SifBucketDefinitions, turn its start position and
 * entry count into a file position with GetPosition, and read from BucketFileOne, optionally
 * caching results under an LRU queue.
 */
using System;
using System.Collections.Generic;
using System.IO;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.Decoder
{
    // This class is not thread safe.
    public class SifBucketFileAdm<TX>
    {
        /// <summary>
        /// The dictionary is built on first access; IsModelDataCreated lets callers check for it
        /// without creating it.
        /// </summary>
        private readonly Lazy<CachedKeyValueSortedDictionary<string, TX>> _modelData = new();

        public CachedKeyValueSortedDictionary<string, TX> ModelData => _modelData.Value;
        public bool IsModelDataCreated => _modelData.IsValueCreated;

        public bool ContainsKey(string localDataTypeName)
        {
            return _modelData.Value.ContainsKey(localDataTypeName);
        }

        /// <summary>
        /// The factory hooks and the data hook below throw NotImplementedException here, so the
        /// New... and Add... methods that call them work only in a type that overrides them.
        /// </summary>
        protected virtual TX GetBucketFileAdministrator(string userPath, string name, int fileNumber,
            int maximalNumberOfEntriesInABucket, int maximalDataSizeInMemory, int maxNumberOfSetsInBuffer)
        {
            throw new NotImplementedException("SifBucketFileAdm.GetBucketFileAdministrator");
        }

        protected virtual TX GetBucketFileAdministrator(string userPath, string name, int fileNumber,
            Stream sinFileStream,
            int maximalNumberOfEntriesInABucket, int maximalDataSizeInMemory)
        {
            throw new NotImplementedException("SifBucketFileAdm.GetBucketFileAdministrator");
        }

        protected virtual long AddNonStructuredDataAndGetBucketFileAdmIntPosition(TX bucketFileAdm,
            double[] data, long numberOfSetsLeft, long positionToPreviousSet)
        {
            throw new NotImplementedException("SifBucketFileAdm.AddNonStructuredDataAndGetBucketFileAdmIntPosition");
        }

        public void NewBucketFileAdm(string name, string userFolder, int fileNumber,
            Stream sinFileStream, int maximalNumberOfEntriesInABucket, int maximalDataSizeInMemory)
        {
            var bafi = GetBucketFileAdministrator(userFolder, name, fileNumber, sinFileStream,
                maximalNumberOfEntriesInABucket, maximalDataSizeInMemory);
            _modelData.Value.Add(name, bafi);
        }

        public long NewBucketFileAdmAndAddNonStructuredData(string name, string userFolder, int hierarchyRef,
            int sizeOfBuckets, int numberOfDataInMemory, double[] data, long numberOfSetsLeft,
            long positionToPreviousSet, int maxNumberOfSetsInBuffer)
        {
            // The first data goes in before the administrator is stored, so if the hook throws,
            // nothing is registered under name.
            var bfa = GetBucketFileAdministrator(userFolder, name, hierarchyRef, sizeOfBuckets, numberOfDataInMemory,
                maxNumberOfSetsInBuffer);
            var pos = AddNonStructuredDataAndGetBucketFileAdmIntPosition(bfa, data, numberOfSetsLeft,
                positionToPreviousSet);
            _modelData.Value.Add(name, bfa);
            return pos;
        }

        public long AddNonStructuredData(string localDataTypeName, double[] data, long numberOfSetsLeft,
            long positionToPreviousSet)
        {
            // An unknown name ends in an ArgumentNullException, not a silent skip.
            if (_modelData.Value.TryGetValue(localDataTypeName, out var bafi))
            {
                return AddNonStructuredDataAndGetBucketFileAdmIntPosition(bafi, data, numberOfSetsLeft,
                    positionToPreviousSet);
            }

            throw new ArgumentNullException("SifBucketFileAdm.AddNonStructuredData_modelData");
        }
    }

    /// <inheritdoc cref="SifBucketFileAdmCore{TX,TY}"/>
    public class SifBucketFileAdmBase : SifBucketFileAdmCore<double[], ISifData>
    {
        // This class is not thread safe.
        private bool _isFirstTimeGetNext;
        /// <summary>
        /// Counts the entries of the first bucket already returned by GetNextDataCard.
        /// </summary>
        private int _currentGetNextIndexNumber;

        protected string Name;
        /// <summary>
        /// Assigned in the SIN constructor and in the other constructor only when allDataInMemory
        /// is false; otherwise it stays null, which Dispose allows for.
        /// </summary>
        protected readonly IBucketFile BucketFileOne;
        public bool AllDataInMemory { get; }
        private bool _isNotClosed;

        public SifBucketFileAdmBase(string userPath, string name, int fileNumber,
            int maximalNumberOfEntriesInABucket, int maximalDataSizeInMemory, int maxNumberOfSetsInBuffer,
            bool allDataInMemory = false)
            : base(userPath, maximalNumberOfEntriesInABucket, maximalDataSizeInMemory)
        {
            _isNotClosed = true;
            // Names are trimmed and upper-cased; GetNextDataCard and GetAllDataCardInBucket
            // normalize their name arguments the same way.
            Name = name.Trim().ToUpperInvariant();
            _isFirstTimeGetNext = true;
            // With all data in memory no files are created, and Add(id, data) stores straight into
            // DataInMemory.
            if (allDataInMemory == false)
            {
                var baseFileName = BucketFileStaticMethods.GetUniqueFileNameForBucketFiles(userPath, name,
                    fileNumber);
                var backingStorageFileName = BucketFileStaticMethods.GetUniqueFileNameForBackingStorageFiles(userPath,
                    name, fileNumber);
                BucketFileOne = new BucketFileOne(baseFileName, backingStorageFileName, maxNumberOfSetsInBuffer);
            }

            AllDataInMemory = allDataInMemory;
        }

        // SIN
        public SifBucketFileAdmBase(string userPath, string name, int fileNumber, Stream sinFileStream,
            int maximalNumberOfEntriesInABucket, int maximalDataSizeInMemory)
            : base(userPath, maximalNumberOfEntriesInABucket, maximalDataSizeInMemory)
        {
            _isNotClosed = true;
            Name = name.Trim().ToUpperInvariant();
            _isFirstTimeGetNext = true;
            // The SIN constructor starts the total entry count at zero.
            TotalNumberOfEntries = 0;
            var baseFileName = BucketFileStaticMethods.GetUniqueFileNameForSinBucketFiles(userPath, name, fileNumber);
            BucketFileOne = new BucketFileOneSin(baseFileName, sinFileStream);
            AllDataInMemory = false;
        }

        public void StoreBucketInformation(ISifIndex id, long position)
        {
            BucketFileOne.WriteId(id, position);
        }

        /// <summary>
        /// Writes the pair's key together with the position that DataTypeDimension.GetPosition
        /// picks from its value.
        /// </summary>
        protected override void StoreBucketInformation(KeyValuePair<ISifIndex, long[]> kvp)
        {
            BucketFileOne.WriteId(kvp.Key, DataTypeDimension.GetPosition(kvp));
        }

        public void FlushBuffer()
        {
            BucketFileOne.FlushBuffer();
        }
       
        /// <summary>
        /// UpdateBeforeAdd runs first because, for the first id of a bucket, it records
        /// FirstPosition from GetNextFilePosition before WriteId moves the file position on.
        /// </summary>
        public void Add(ISifIndex id, long position)
        {
            UpdateBeforeAdd(id);
            BucketFileOne.WriteId(id, position);
        }

        /// <summary>
        /// Closes a partly filled last bucket and marks the structure complete.
        /// </summary>
        public void CompleteSinBucketStructure()
        {
            Complete();
        }

        public long AddData(double[] data, long numberOfSetsLeft, long positionToPreviousSet)
        {
            return BucketFileOne.AddDataOnlyNonStruct(data, numberOfSetsLeft, positionToPreviousSet);
        }

        public List<long> CreateSetInsertionOrderOfNonZeroPositions(SifIndexType sifIndexType, long numberOfDataSetsToRead, bool onFirstDim = true)
        {
            // Passes the whole structure's entry total and first file position from the base type
            // along with the caller's arguments.
            return BucketFileOne.CreateSetInsertionOrderOfNonZeroPositions(sifIndexType, TotalNumberOfEntriesInBucketStructure, FirstFilePositionInBucketStructure, numberOfDataSetsToRead, onFirstDim);    
        }

        public void SetFirstTimeReadAll()
        {
            BucketFileOne.FirstTimeRead = true;
        }

        public List<ISifData> GetAllFromListOfPositions(string name, IEnumerable<long> listOfPositions, long sizeToRead,
            bool addChainedData = false)
        {

            return BucketFileOne.GetAllFromListOfPositions(name, listOfPositions, sizeToRead, addChainedData);
        }



        /// <inheritdoc/>
        public List<ISifData> GetDataCard(ISifIndex id, IDataGroupTable dataGroupTable, bool fillDataInMemory, out bool dataFound)
        {
            // dataFound is set true only when the id was cached or its bucket was found, so an
            // empty list with dataFound false means the id lies in no bucket.
            dataFound = false;
            if (fillDataInMemory)
            {
                if (DataInMemoryList.Value.TryGetValue(id, out var localDa) is false)
                {
                    // Eviction runs before the new entry is added, so the cache is checked against
                    // its limit on each miss.
                    GarbageCollectionList();
                    if (SifBucketDefinitions.TryGetBucket(id, out var bd))
                    {
                        // GetPosition finds the id's record inside the bucket, using the bucket's
                        // start position and entry count.
                        localDa = BucketFileOne.Get(dataGroupTable,
                            BucketFileOne.GetPosition(bd!.StartPositionAtFile, bd.CurrentNumberOfEntriesInBucket, id),
                            true);

                        // Empty results are not cached, so a later call for the same id reads the
                        // file again.
                        if (localDa!.Count > 0)
                        {
                            DataInMemoryLruQueue.Value.Enqueue(id);
                            DataInMemoryList.Value.Add(id, localDa);
                        }
                    }
                    else
                    {
                        return new List<ISifData>();
                    }
                }
                else
                {
                    // This is not thread-safe. The decoder is not run in parallel, but neither a check for this is done later on or a work around implementation - for the cases where this is run in parallel.
                    if (SinDecoderLibOperation.UpdatePriorityQueue)
                    {
                        // On a cache hit the id's place in the LRU queue is updated only while
                        // SinDecoderLibOperation.UpdatePriorityQueue is set.
                        DataInMemoryLruQueue.Value.UpdateAndEnqueue(id);
                    }
                }

                dataFound = true;
                return localDa!;
            }

            // Without fillDataInMemory each call reads the file and nothing is cached.
            if (SifBucketDefinitions.TryGetBucket(id, out var b))
            {
                dataFound = true;
                return BucketFileOne.Get(dataGroupTable,
                    BucketFileOne.GetPosition(b!.StartPositionAtFile, b.CurrentNumberOfEntriesInBucket, id), true);
            }

            return new List<ISifData>();
        }

        /// <summary>
        /// Follows the same path as the overload above but reads by name, and it caches the result
        /// even when it is empty.
        /// </summary>
        public List<ISifData> GetDataCard(ISifIndex id, string name, bool fillDataInMemory, out bool dataFound)
        {
            dataFound = false;
            if (fillDataInMemory)
            {
                if (DataInMemoryList.Value.TryGetValue(id, out var localDa) is false)
                {
                    GarbageCollectionList();
                    if (SifBucketDefinitions.TryGetBucket(id, out var bd))
                    {
                        localDa = BucketFileOne.Get(name,
                            BucketFileOne.GetPosition(bd!.StartPositionAtFile, bd.CurrentNumberOfEntriesInBucket, id),
                            true);

                        DataInMemoryLruQueue.Value.Enqueue(id);
                        DataInMemoryList.Value.Add(id, localDa);

                    }
                    else
                    {
                        return new List<ISifData>();
                    }
                }
                else
                {
                    // This is not thread-safe. The decoder is not run in parallel, but neither a check for this is done later on or a work around implementation - for the cases where this is run in parallel.
                    if (SinDecoderLibOperation.UpdatePriorityQueue)
                    {
                        DataInMemoryLruQueue.Value.UpdateAndEnqueue(id);
                    }
                }

                dataFound = true;
                return localDa!;
            }

            if (SifBucketDefinitions.TryGetBucket(id, out var b))
            {
                dataFound = true;
                return BucketFileOne.Get(name,
                    BucketFileOne.GetPosition(b!.StartPositionAtFile, b.CurrentNumberOfEntriesInBucket, id), true);
            }

            return new List<ISifData>();
        }

        /// <summary>
        /// Converts the read cards to a flat array. For an id in no bucket, without
        /// alwaysThrowWhenIndexIsMissing, the caching path returns null while the direct path
        /// returns an empty array.
        /// </summary>
        public double[] GetData(ISifIndex id, IDataGroupTable dataGroupTable, bool fillDataInMemory, bool alwaysThrowWhenIndexIsMissing = false)
        {
            if (fillDataInMemory)
            {
                if (DataInMemory.Value.TryGetValue(id, out var localDa) is false)
                {
                    GarbageCollection();
                    if (SifBucketDefinitions.TryGetBucket(id, out var bd))
                    {
                        localDa = StaticHelper.ConvertToArray(BucketFileOne.Get(dataGroupTable,
                                BucketFileOne.GetPosition(bd!.StartPositionAtFile, bd.CurrentNumberOfEntriesInBucket, id),
                                true));
                        // Null or empty arrays are not cached.
                        if (localDa != null && localDa.Length > 0)
                        {
                            DataInMemoryLruQueue.Value.Enqueue(id);
                            DataInMemory.Value.Add(id, localDa);
                        }
                    }
                    else
                    {
                        if (alwaysThrowWhenIndexIsMissing)
                        {
                            throw new ApplicationException("BucketFileAdmInt.GetData -- For " + Name + "-index (" +
                                id +
                                ") no data was found.");
                        }
                        else
                        {
                            return null!;
                        }
                    }
                }
                else
                {
                    // This is not thread-safe. The decoder is not run in parallel, but neither a check for this is done later on or a work around implementation - for the cases where this is run in parallel.
                    if (SinDecoderLibOperation.UpdatePriorityQueue)
                    {
                        DataInMemoryLruQueue.Value.UpdateAndEnqueue(id);
                    }
                }

                return localDa!;
            }

            if (SifBucketDefinitions.TryGetBucket(id, out var bd2))
            {
                return StaticHelper.ConvertToArray(BucketFileOne.Get(dataGroupTable,
                    BucketFileOne.GetPosition(bd2!.StartPositionAtFile, bd2.CurrentNumberOfEntriesInBucket, id), true));
            }

            if (alwaysThrowWhenIndexIsMissing)
            {
                throw new ApplicationException("BucketFileAdmInt.GetData -- For " + Name + "-index (" + id +
                                               ") no data was found.");
            }
            else
            {
                return Array.Empty<double>();
            }
        }

        /// <summary>
        /// Reads unstructured data with GetNonStruct; here a missing id gives an empty array in
        /// both paths, and every read result is cached.
        /// </summary>
        public double[] GetData(ISifIndex id, bool fillDataInMemory, bool alwaysThrowWhenIndexIsMissing = false)
        {
            if (fillDataInMemory)
            {
                if (DataInMemory.Value.TryGetValue(id, out var localDa) is false)
                {
                    GarbageCollection();
                    if (SifBucketDefinitions.TryGetBucket(id, out var bd))
                    {
                        localDa = BucketFileOne.GetNonStruct(
                            BucketFileOne.GetPosition(bd!.StartPositionAtFile, bd.CurrentNumberOfEntriesInBucket, id));
                        DataInMemoryLruQueue.Value.Enqueue(id);
                        DataInMemory.Value.Add(id, localDa);
                    }
                    else
                    {
                        if (alwaysThrowWhenIndexIsMissing)
                        {
                            throw new ApplicationException("BucketFileAdmInt.GetData -- For " + Name + "-index (" +
                                                           id +
                                                           ") no data was found.");
                        }
                        else
                        {
                            return Array.Empty<double>();
                        }
                    }
                }
                else
                {
                    // This is not thread-safe. The decoder is not run in parallel, but neither a check for this is done later on or a work around implementation - for the cases where this is run in parallel.
                    if (SinDecoderLibOperation.UpdatePriorityQueue)
                    {
                        DataInMemoryLruQueue.Value.UpdateAndEnqueue(id);
                    }
                }

                return localDa!;
            }

            if (SifBucketDefinitions.TryGetBucket(id, out var bd2))
            {
                return BucketFileOne.GetNonStruct(
                    BucketFileOne.GetPosition(bd2!.StartPositionAtFile, bd2.CurrentNumberOfEntriesInBucket, id));
            }

            if (alwaysThrowWhenIndexIsMissing)
            {
                throw new ApplicationException("BucketFileAdmInt.GetData -- For " + Name + "-index (" + id +
                                               ") no data was found.");
            }
            else
            {
                return Array.Empty<double>();
            }
        }

        /// <summary>
        /// Close and Dispose do the same work; the flag in Dispose makes calling both harmless.
        /// </summary>
        public void Close()
        {
            Dispose();
        }

        /// <summary>
        /// Treats all data as a single bucket: the first and last ids are tracked as a minimum and
        /// maximum, so ids may arrive in any order and no new bucket is started.
        /// </summary>
        public void AddForOneBucketOnly(ISifIndex id, double[] data)
        {
            UpdateBeforeAddForOneBucketOnly(id);
            BucketFileOne.Add(id, data, 0, -1);
        }

        public void AddDataForWhichRepeatedIndexIsLegal(ISifIndex id, double[] data, bool firstTime)
        {
            if (firstTime)
            {
                UpdateBeforeAddForOneBucketOnly(id);
                BucketFileOne.Add(id, data, 0, -1);
            }
            else
            {
                // A position of -1 means the id has no entry yet; otherwise previousPosition
                // receives the position that UpdatePositionForLinkedDataWithRepeatedIndex rewrites
                // below.
                var position = BucketFileOne.GetPositionForLinkedDataWithRepeatedIndex(FirstPosition, NumberOfEntriesInBucket, id, out var previousPosition);

                // New, never added before
                if (position == -1)
                {
                    UpdateBeforeAddForOneBucketOnly(id);
                    BucketFileOne.Add(id, data, 0, -1);
                }
                else
                {
                    // We have got a previous position - so we do not need to increase the number of entries in bucket and so on.
                    var numberOfSetsLeft = BucketFileOne.GetNumberOfSetsLeft(position);
                    numberOfSetsLeft++; // Since we here read forward (do not add the data at once).
                    
                    // The new sets are appended, linked to the id's existing entry, and the
                    // returned count is then written back at previousPosition. The entry counts
                    // are left unchanged, because the id is already counted.
                    var newNumberOfSetsLeft = BucketFileOne.AddLinkedDataWithRepeatedIndex(data, numberOfSetsLeft, position);

                    BucketFileOne.UpdatePositionForLinkedDataWithRepeatedIndex(previousPosition, newNumberOfSetsLeft);
                }
            }
        }

        /// <summary>
        /// Ids are compared with CompareTwoIndices, so FirstId and LastId end up as the smallest
        /// and largest ids seen. FirstPosition is taken only for the first entry.
        /// </summary>
        private void UpdateBeforeAddForOneBucketOnly(ISifIndex id)
        {
            if (NumberOfEntriesInBucket == 0)
            {
                FirstId = id;
                LastId = id;
                FirstPosition = BucketFileOne.GetNextFilePosition();
            }
            else
            {
                if (id.CompareTwoIndices(FirstId) < 0)
                {
                    FirstId = id;
                }
                if (id.CompareTwoIndices(LastId) > 0)
                {
                    LastId = id;
                }
            }

            NumberOfEntriesInBucket++;
            TotalNumberOfEntries++;
        }

        public void Add(ISifIndex id, double[] data)
        {
            if (AllDataInMemory)
            {
                DataInMemory.Value.Add(id, data);
            }
            else
            {
                UpdateBeforeAdd(id);
                BucketFileOne.Add(id, data, 0, -1);
            }
        }

        public List<ISifData> GetAllDataCardInBucket(string name, ISifBucketDefinition sifBucketDefinition, SifIndexType sifIndexType)
        {
            return BucketFileOne.GetAllDataCardInBucket(name.Trim().ToUpperInvariant(), sifBucketDefinition.StartPositionAtFile, sifBucketDefinition.CurrentNumberOfEntriesInBucket, sifIndexType);
        }

        /// <inheritdoc/>
        public List<ISifData> GetNextDataCard(string name, SifIndexType sifIndexType)
        {
            // Only SifIndexType.IndexOneLessMetadataAtEachLevel is handled, and only the entries
            // of the first bucket are walked. Example: with 3 entries, calls 1 to 3 return one
            // card each, and every later call returns an empty list.
            if (sifIndexType == SifIndexType.IndexOneLessMetadataAtEachLevel)
            {
                var definition = SifBucketDefinitions.First();
                long pos = -1;
                if (_isFirstTimeGetNext)
                {
                    _currentGetNextIndexNumber = 0;
                    _isFirstTimeGetNext = false;
                    if (_currentGetNextIndexNumber < definition!.CurrentNumberOfEntriesInBucket)
                    {
                        // The first call anchors the walk at the bucket's start position; later
                        // calls pass -1 instead of a position.
                        pos = BucketFileOne.GetNextPositionInBucket(definition.StartPositionAtFile, sifIndexType);
                    }
                    else
                    {
                        return new List<ISifData>();
                    }
                }
                else
                {
                    if (_currentGetNextIndexNumber < definition!.CurrentNumberOfEntriesInBucket)
                    {
                        pos = BucketFileOne.GetNextPositionInBucket(-1, sifIndexType);
                    }
                    else
                    {
                        return new List<ISifData>();
                    }
                }

                _currentGetNextIndexNumber++;
                return BucketFileOne.Get(name.Trim().ToUpperInvariant(), pos, true);
            }
            else
            {
                throw new NotImplementedException("NotImplementedException -- SifBucketFileAdmBase.GetNextDataCard - only 1, to 3 index types implemented - this is an app error");
            }
        }

        /// <summary>
        /// LastId is overwritten on every add, so ids must arrive in ascending order. Example: with
        /// MaximalNumberOfEntriesInABucket 1000, the 1000th add calls StartNewBucket.
        /// </summary>
        public void UpdateBeforeAdd(ISifIndex id)
        {
            if (NumberOfEntriesInBucket == 0)
            {
                FirstId = id;
                FirstPosition = BucketFileOne.GetNextFilePosition();
            }
            LastId = id;
            NumberOfEntriesInBucket++;
            TotalNumberOfEntries++;
            if (NumberOfEntriesInBucket == MaximalNumberOfEntriesInABucket)
            {
                StartNewBucket();
            }
        }

        public void Complete()
        {
            // An empty current bucket is not closed, so Complete adds no empty bucket.
            if (NumberOfEntriesInBucket > 0)
            {
                StartNewBucket();
            }
            IsComplete = true;
        }

        /// <summary>
        /// Example: with MaximalDataSizeInMemory 500, the queue reaching 500 ids removes the 100
        /// oldest. GarbageCollectionList dequeues from the same DataInMemoryLruQueue but removes
        /// from DataInMemoryList.
        /// </summary>
        protected void GarbageCollection()
        {
            if (DataInMemoryLruQueue.Value.Count >= MaximalDataSizeInMemory)
            {
                var numberOfItemsToRemove =
                     Convert.ToInt64(Convert.ToDouble(MaximalDataSizeInMemory) * 0.2);
                for (var i = 0; i < numberOfItemsToRemove; i++)
                {
                    DataInMemory.Value.Remove(DataInMemoryLruQueue.Value.Dequeue());
                }
            }
        }

        protected void GarbageCollectionList()
        {
            if (DataInMemoryLruQueue.Value.Count >= MaximalDataSizeInMemory)
            {
                var numberOfItemsToRemove =
                    Convert.ToInt64(Convert.ToDouble(MaximalDataSizeInMemory) * 0.2);
                for (var i = 0; i < numberOfItemsToRemove; i++)
                {
                    DataInMemoryList.Value.Remove(DataInMemoryLruQueue.Value.Dequeue());
                }
            }
        }

        /// <summary>
        /// The lock and the _isNotClosed flag make the base disposal and the file close run once,
        /// however often Dispose or Close is called.
        /// </summary>
        public override void Dispose()
        {
            lock (this)
            {
                if (_isNotClosed)
                {
                    _isNotClosed = false;
                    base.Dispose();

                    BucketFileOne?.Close();
                }
            }
        }
    }
}
