using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.Decoder;

/// <summary>
/// Groups indexed records into buckets of at most MaximalNumberOfEntriesInABucket entries and
/// records each bucket's file position, size and first and last index in the bucket definition
/// manager.
/// </summary>
public class SifBucketFileAdmCore<TU, TV> : IDisposable
{
    #region Public Properties

    /// <summary>
    ///     The file is complete, all is written
    /// </summary>
    public bool IsComplete { get; protected set; }

    /// <summary>
    ///     Position at file where the bucket structure starts.
    /// </summary>
    public long FirstFilePositionInBucketStructure { get; private set; }
    
    /// <summary>
    ///     TotalNumberOfIndices in the bucket structure.
    /// </summary>
    public int TotalNumberOfEntriesInBucketStructure => TotalNumberOfEntries;
    
    #endregion

    #region Protected Properties

    /// <summary>
    ///     The first id
    /// </summary>
    protected ISifIndex FirstId;

    /// <summary>
    ///     The last id
    /// </summary>
    protected ISifIndex LastId;

    /// <summary>
    ///     First position
    /// </summary>
    protected long FirstPosition;

    /// <summary>
    ///     The number of items in the bucket structure
    /// </summary>
    protected int NumberOfEntriesInBucket;

    /// <summary>
    ///     The maximal number of entries in a bucket
    /// </summary>
    protected readonly int MaximalNumberOfEntriesInABucket;

    /// <summary>
    ///     The maximal data size in memory.
    /// </summary>
    protected readonly int MaximalDataSizeInMemory;

    /// <summary>
    ///     The total number of entries.
    /// </summary>
    protected int TotalNumberOfEntries;

    /// <summary>
    ///     Key value holder.
    /// </summary>
    protected readonly Lazy<PriorityQueue<ISifIndex>> DataInMemoryLruQueue = new();

    /// <summary>
    ///     Key value holder.
    /// </summary>
    protected readonly Lazy<Dictionary<ISifIndex, TU>> DataInMemory = new();

    /// <summary>
    ///     Key value holder.
    /// </summary>
    protected readonly Lazy<Dictionary<ISifIndex, List<TV>>> DataInMemoryList = new();

    /// <summary>
    ///     The SIF bucket definitions
    /// </summary>
    protected readonly ISifBucketDefinitionManager SifBucketDefinitions;
    #endregion


    #region Ctor

    /// <summary>
    ///     Open managed bucket file
    /// </summary>
    public SifBucketFileAdmCore(string tempFolder, int maximalNumberOfEntriesInABucket, int maximalDataSizeInMemory)
    {
        IsComplete = false;
        NumberOfEntriesInBucket = 0;
        // counts the number of data records
        MaximalNumberOfEntriesInABucket = maximalNumberOfEntriesInABucket;
        MaximalDataSizeInMemory = maximalDataSizeInMemory;
        TotalNumberOfEntries = 0;
        SifBucketDefinitions = SifBucketDefinitionManagerFactory.CreateFromGlobalConfiguration(tempFolder);
        FirstFilePositionInBucketStructure = 0;
    }

    #endregion

    #region Virtual Methods

    /// <summary>
    /// Create a bucket
    /// </summary>
    /// <param name="first">The first index in the bucket.</param>
    /// <param name="last">The last index in the bucket.</param>
    /// <param name="numberOfEntries">The number of entries in the bucket.</param>
    public virtual void CreateBucket(ISifIndex first, ISifIndex last, int numberOfEntries)
    {
        // The bucket size is the entry count times the package size of the last index, so every
        // entry is taken to have the same package size as the last one.
        var sizeOfBucket = numberOfEntries * last.SizeOfIndexPackage();
        ISifBucketDefinition singleBucket = SifBucketDefinitionFactory.Create(
            filePositionInBucketStructure: FirstFilePositionInBucketStructure,
            maximalNumberOfEntriesInBucket: numberOfEntries,
            currentNumberOfEntriesInBucket: numberOfEntries,
            sizeOfBucket: (int)sizeOfBucket,
            firstIndex: first,
            lastIndex: last,
            isSpread: false);
        SifBucketDefinitions.AddBucket(sifBucket: singleBucket);
        // Buckets added through this method are laid end to end, so the next one starts where this
        // one ends.
        FirstFilePositionInBucketStructure += sizeOfBucket;
        TotalNumberOfEntries += numberOfEntries;
    }

    /// <summary>
    /// Entries are sorted by index before bucketing, so each bucket covers a contiguous index
    /// range. An empty dictionary creates no buckets and sets the total to zero.
    /// </summary>
    public virtual void CreateBuckets(Dictionary<ISifIndex, long[]> unorderedList)
    {
        // Sorting the dictionary.
        var orderedDictionary = new SortedList<ISifIndex, long[]>(unorderedList);
        long position = 0;
        // This is the entry count of the final partial bucket. For example, 25 entries with a
        // maximum of 10 give a remainder of 5, so the last bucket holds 5 entries.
        var remainder = orderedDictionary.Count % MaximalNumberOfEntriesInABucket;
        var isSpread = false;
        var counter = 0;
        ISifIndex firstIndex = null;
        var sizeOfBucket = 0;

        foreach (var pair in orderedDictionary)
        {
            // Write the first index position at file, etc., to the BucketDefinitionFile.
            StoreBucketInformation(kvp: pair);

            counter++;
            // A bucket is marked as spread when any of its entries has a first value above 1. The
            // flag is reset after each bucket is written.
            if (isSpread == false && pair.Value[0] > 1)
            {
                isSpread = true;
            }
            // A remainder of 1 marks the first entry of a new bucket. This only works for a
            // maximum above 1, because with a maximum of 1 the remainder is always 0 and
            // firstIndex stays null.
            if ((counter % MaximalNumberOfEntriesInABucket) == 1)
            {
                firstIndex = pair.Key;
                sizeOfBucket = 0;
            }
            sizeOfBucket += (int)pair.Key.SizeOfIndexPackage();

            // A bucket is closed when it is full or when the last entry has been reached, so a
            // trailing partial bucket is never lost.
            if (counter % MaximalNumberOfEntriesInABucket == 0 || counter == orderedDictionary.Count)
            {
                var lastIndex = pair.Key;
                var maximalNumberOfEntriesInBucket = MaximalNumberOfEntriesInABucket;
                if (remainder > 0 && counter == orderedDictionary.Count)
                {
                    maximalNumberOfEntriesInBucket = remainder;
                }
                ISifBucketDefinition singleBucket = SifBucketDefinitionFactory.Create(
                    filePositionInBucketStructure: position,
                    maximalNumberOfEntriesInBucket: maximalNumberOfEntriesInBucket,
                    currentNumberOfEntriesInBucket: maximalNumberOfEntriesInBucket,
                    sizeOfBucket: sizeOfBucket,
                    firstIndex: firstIndex,
                    lastIndex: lastIndex,
                    isSpread: isSpread);
                SifBucketDefinitions.AddBucket(sifBucket: singleBucket);
                // Positions here start at 0 and are independent of
                // FirstFilePositionInBucketStructure, which only CreateBucket advances.
                position += sizeOfBucket;
                isSpread = false;
            }
        }
        TotalNumberOfEntries = counter;
    }

    #region private Methods

    /// <summary>
    ///     Starts the new bucket.
    /// </summary>
    protected void StartNewBucket()
    {
        // The size of the bucket is set to its entry count, not to a byte size.
        ISifBucketDefinition singleBucket = SifBucketDefinitionFactory.Create(
            filePositionInBucketStructure: FirstPosition,
            maximalNumberOfEntriesInBucket: NumberOfEntriesInBucket,
            currentNumberOfEntriesInBucket: NumberOfEntriesInBucket,
            sizeOfBucket: NumberOfEntriesInBucket,
            firstIndex: FirstId,
            lastIndex: LastId,
            isSpread: false);
        SifBucketDefinitions.AddBucket(sifBucket: singleBucket);
        // Only the entry counter is reset. FirstId, LastId and FirstPosition remain for the caller
        // to set for the next bucket.
        NumberOfEntriesInBucket = 0;
    }

    #endregion

    protected virtual void StoreBucketInformation(KeyValuePair<ISifIndex, long[]> kvp)
    {
        throw new NotImplementedException("NotImplementedException -- SifBucketFileAdmCore.StoreBucketInformation");
    }

    #endregion

    #region public Methods

    /// <summary>
    ///     Closes this instance.
    /// </summary>
    public virtual void Dispose()
    {
        SifBucketDefinitions.Dispose();
    }

    #endregion
}
