using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.Decoder;

/// <summary>
/// Chooses the bucket type: fixed values, a bucket being filled, or a one-index bucket.
/// </summary>
public static class SifBucketDefinitionFactory
{
    public static ISifBucketDefinition Create(long startPositionAtFile,
                                              int maximalNumberOfEntriesInBucket, int currentNumberOfEntriesInBucket,
                                              int currentNumberOfBytesInBucket,
                                              ISifIndex firstIndexInBucket, ISifIndex lastIndexInBucket, bool hasRepeatedIndex = false)
    {
        return new SifBucketDefinition(startPositionAtFile, maximalNumberOfEntriesInBucket, currentNumberOfEntriesInBucket, currentNumberOfBytesInBucket, firstIndexInBucket, lastIndexInBucket, hasRepeatedIndex);
    }

    public static ISifBucketDefinition Create(long startPositionAtFile, ISifIndex firstLastIndex)
    {
        return new SifBucketData(startPositionAtFile, firstLastIndex);
    }

    public static ISifBucketDefinition Create(ISifIndex firstIndexInBucket)
    {
        // Creates a one-index bucket with a maximum of -1 and no file position.
        return new SifBucketDefinition(0,-1,0,0,firstIndexInBucket, firstIndexInBucket, false);        
    }
}
