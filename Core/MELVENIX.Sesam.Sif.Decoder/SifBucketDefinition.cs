/*
 * Fixed bucket description built from stored values: file position, maximum and current entry
 * counts through the base class, byte count, index range and repeat flag. Only the byte count can
 * change afterwards. Both update methods throw NotImplementedException, so incremental building
 * goes through SifBucketData instead.
 */
using System;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.Decoder;

public class SifBucketDefinition : BucketDefinitionBase, ISifBucketDefinition
{
    public SifBucketDefinition(long startPositionAtFile,
                                int maximalNumberOfEntriesInBucket, int currentNumberOfEntriesInBucket,
                                int currentNumberOfBytesInBucket,
                                ISifIndex firstIndexInBucket, ISifIndex lastIndexInBucket,bool hasRepeatedIndex = false) : base(startPositionAtFile, maximalNumberOfEntriesInBucket,currentNumberOfEntriesInBucket)
    {
        CurrentNumberOfBytesInBucket = currentNumberOfBytesInBucket;
        Index = SifBucketDefinitionIndexFactory.Create(firstIndexInBucket, lastIndexInBucket);
        HasRepeatedIndex = hasRepeatedIndex;
    }

    public ISifBucketDefinitionIndex Index { get; }
    public bool HasRepeatedIndex { get; }

    public int CurrentNumberOfBytesInBucket { get; set; }

    public void IncrementCurrentNumberOfEntriesInBucket(ISifIndex sifIndex)
    {
        throw new NotImplementedException("SifBucketDefinition.IncrementCurrentNumberOfEntriesInBucket");
    }

    public void UpdateMinMaxIndexIfNeeded(ISifIndex sifIndex)
    {
        throw new NotImplementedException("SifBucketDefinition.UpdateMinMaxIndexIfNeeded");
    }
    

    /// <summary>
    /// Holds no resources; Dispose only forwards here.
    /// </summary>
    public void Close()
    {
    }

    public void Dispose()
    {
        Close();
    }
}
