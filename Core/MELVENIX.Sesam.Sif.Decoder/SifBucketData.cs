/*
 * Mutable bucket that records, while entries arrive, how many there are, the lowest and highest
 * index seen and how often each distinct index occurs. It starts with one entry over a
 * single-index range. Callers report each later entry through an
 * IncrementCurrentNumberOfEntriesInBucket overload and must widen the range separately through
 * UpdateMinMaxIndexIfNeeded.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.Decoder;

public class SifBucketData : ISifBucketDefinition
{
    /// <summary>
    /// Each distinct index maps to a one-element counter array, so a repeat is counted in place
    /// without writing the dictionary again.
    /// </summary>
    private readonly SortedDictionary<ISifIndex, int[]> _indexCollection;

    public SifBucketData(long startPositionAtFile, ISifIndex firstLastIndex )
    {
        StartPositionAtFile = startPositionAtFile;
        Index = SifBucketDefinitionIndexFactory.Create(firstLastIndex, firstLastIndex); //firstLastIndex are the same
        HasRepeatedIndex = false;
        CurrentNumberOfEntriesInBucket = 1;
        _indexCollection = new SortedDictionary<ISifIndex, int[]>
        {
            { firstLastIndex, [1] } //1 is the counter
        };
    }

    public ISifBucketDefinitionIndex Index { get; private set; }
    public bool HasRepeatedIndex { get; private set; }
    public long StartPositionAtFile { get; }
    /// <summary>
    /// The constructor does not set this, so it stays zero until assigned. While zero, the first
    /// new distinct index added through the index overload throws.
    /// </summary>
    public int MaximalNumberOfEntriesInBucket { get; set; }
    public int CurrentNumberOfEntriesInBucket { get; set; }
    public int CurrentNumberOfBytesInBucket { get; set; }

    /// <summary>
    /// Recomputes HasRepeatedIndex from the count on every call, overwriting a flag set by the
    /// other overload.
    /// </summary>
    public void IncrementCurrentNumberOfEntriesInBucket()
    {
        CurrentNumberOfEntriesInBucket++;
        HasRepeatedIndex = CurrentNumberOfEntriesInBucket > MaximalNumberOfEntriesInBucket;
    }

    /// <summary>
    /// CurrentNumberOfEntriesInBucket counts every call, repeats included, while the collection
    /// counts distinct indexes.
    /// </summary>
    public void IncrementCurrentNumberOfEntriesInBucket(ISifIndex sifIndex)
    {
        CurrentNumberOfEntriesInBucket++;
        UpdateInMemoryIndexCollection(sifIndex);
    }

    /// <summary>
    /// Example with a maximum of 2 and first index A: adding B gives two distinct indexes. Adding A
    /// again raises A's counter to 2 and sets HasRepeatedIndex. Adding C gives three and throws
    /// ApplicationException, with C already stored.
    /// </summary>
    private void UpdateInMemoryIndexCollection(ISifIndex sifIndex)
    {
        if (_indexCollection.TryGetValue(sifIndex, out var eee))
        {
            HasRepeatedIndex = true;
            eee[0]++;
            return;
        }
        _indexCollection.Add(sifIndex, [1]);

        if (_indexCollection.Count > MaximalNumberOfEntriesInBucket)
        {
            throw new ApplicationException("SifBucketData.IncrementCurrentNumberOfEntriesInBucket.UpdateInMemoryIndexCollection - Number of index sets has exceeded max possible size"                                           
                                           + Environment.NewLine + ". The max possible size - MaximalNumberOfEntriesInBucket = " + MaximalNumberOfEntriesInBucket.ToString(CultureInfo.InvariantCulture)                                           
                                           + Environment.NewLine + "Number of index sets = " + _indexCollection.Count.ToString(CultureInfo.InvariantCulture)                                           
                                           + Environment.NewLine
                                           + "The index set to add next is (" + sifIndex.FirstIndex.ToString(CultureInfo.InvariantCulture) + "," + sifIndex.SecndIndex.ToString(CultureInfo.InvariantCulture) + "," +
                                           sifIndex.ThirdIndex.ToString(CultureInfo.InvariantCulture) + ")"
                                           + Environment.NewLine
                                           + " The current first index in the bucket is (" + Index.FirstIndexInBucket.FirstIndex.ToString(CultureInfo.InvariantCulture) + "," +
                                           Index.FirstIndexInBucket.SecndIndex.ToString(CultureInfo.InvariantCulture) + "," + Index.FirstIndexInBucket.ThirdIndex.ToString(CultureInfo.InvariantCulture) + ")"
                                           + Environment.NewLine
                                           + "  The current last index in the bucket is (" + Index.LastIndexInBucket.FirstIndex.ToString(CultureInfo.InvariantCulture) + "," +
                                           Index.LastIndexInBucket.SecndIndex.ToString(CultureInfo.InvariantCulture) + "," + Index.LastIndexInBucket.ThirdIndex.ToString(CultureInfo.InvariantCulture) + ")");
        }
    }

    /// <summary>
    /// Replaces Index with a new range only when sifIndex lies after the last or before the first
    /// index; an index inside the range changes nothing.
    /// </summary>
    public void UpdateMinMaxIndexIfNeeded(ISifIndex sifIndex)
    {
        if (Index.LastIndexInBucket.CompareTo(sifIndex) < 0) //less than
        {            
            Index = SifBucketDefinitionIndexFactory.Create(Index.FirstIndexInBucket,sifIndex);            
        }
        else if (Index.FirstIndexInBucket.CompareTo(sifIndex) > 0) //greater than
        {            
            Index = SifBucketDefinitionIndexFactory.Create(sifIndex,Index.LastIndexInBucket);                    
        }
    }

    //We do nothing here since SifBucketDefinition cannot close until SestraData takes ownership of it
    //It then takes ownership of it the information is transfered to new instance of SifBucketDefinitionReadonly in a dictionary
    public void Close()
    {

    }

    public void Dispose()
    {
        Close();
    }
}
