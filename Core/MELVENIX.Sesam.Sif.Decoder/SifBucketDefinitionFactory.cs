/*
 * Builds bucket definitions: a fixed SifBucketDefinition from stored values, a mutable
 * SifBucketData seeded with its first entry, or a placeholder over a single index.
 */
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.Decoder;

public static class SifBucketDefinitionFactory
{
    /// <summary>
    /// isSpread is passed on as the definition's hasRepeatedIndex flag.
    /// </summary>
    public static ISifBucketDefinition Create(long filePositionInBucketStructure,
                                              int maximalNumberOfEntriesInBucket, int currentNumberOfEntriesInBucket,
                                              int sizeOfBucket,
                                              ISifIndex firstIndex, ISifIndex lastIndex, bool isSpread = false)
    {
        return new SifBucketDefinition(filePositionInBucketStructure, maximalNumberOfEntriesInBucket, currentNumberOfEntriesInBucket, sizeOfBucket, firstIndex, lastIndex, isSpread);
    }

    public static ISifBucketDefinition Create(long filePositionInBucketStructure, ISifIndex firstEntry)
    {
        return new SifBucketData(filePositionInBucketStructure, firstEntry);
    }

    public static ISifBucketDefinition Create(ISifIndex firstIndexInBucket)
    {
        // Placeholder with position 0, maximum -1 and zero entries and bytes, whose range covers
        // only the given index.
        return new SifBucketDefinition(0,-1,0,0,firstIndexInBucket, firstIndexInBucket, false);        
    }
}
