using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.Decoder;

/// <summary>
/// This class holds in-memory data sorted by index. Unlike the administrator core, it has no bucket
/// definitions and no entry limit per bucket.
/// </summary>
public class SifBucketFileCore<TU, TV>
{
    /// <summary>
    ///     The file is complete, all is written
    /// </summary>
    public bool IsComplete { get; protected set; }

    #region public Properties

    /// <summary>
    ///     The Data in memory as SortedDictionary.
    /// </summary>
    public SortedDictionary<ISifIndex, TU> GetDataInMemory => DataInMemory.Value;

    #endregion

    /// <summary>
    ///     First position
    /// </summary>
    protected long FirstPosition;

    /// <summary>
    ///     The number of items in the bucket structure
    /// </summary>
    protected int NumberOfEntriesInBucket;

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
    protected readonly Lazy<SortedDictionary<ISifIndex, TU>> DataInMemory = new();

    /// <summary>
    ///     Key value holder.
    /// </summary>
    protected readonly Lazy<SortedDictionary<ISifIndex, List<TV>>> DataInMemoryList = new();

    /// <summary>
    ///     Open managed bucket file
    /// </summary>
    public SifBucketFileCore(int maximalDataSizeInMemory)
    {
        IsComplete = false;
        NumberOfEntriesInBucket = 0;
        // counts the number of data records
        MaximalDataSizeInMemory = maximalDataSizeInMemory;
        TotalNumberOfEntries = 0;
    }
}
