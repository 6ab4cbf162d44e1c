/*
 * Holds, without setters, the first and last index of a bucket, the range key that
 * SifBucketDefinitionComparer orders.
 */
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.Decoder;

public class SifBucketDefinitionIndex : ISifBucketDefinitionIndex
{
    public SifBucketDefinitionIndex(ISifIndex firstIndexInBucket, ISifIndex lastIndexInBucket)
    {
        FirstIndexInBucket = firstIndexInBucket;
        LastIndexInBucket = lastIndexInBucket;
    }

    public ISifIndex FirstIndexInBucket { get; }

    public ISifIndex LastIndexInBucket { get; }
}
