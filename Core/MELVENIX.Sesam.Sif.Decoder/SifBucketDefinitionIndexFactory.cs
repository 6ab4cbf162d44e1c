/*
 * Creates a SifBucketDefinitionIndex from a first and last index without checking their order.
 */
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.Decoder;

public static class SifBucketDefinitionIndexFactory
{
    public static ISifBucketDefinitionIndex Create(ISifIndex firstIndexInBucket, ISifIndex lastIndexInBucket)
    {
        return new SifBucketDefinitionIndex(firstIndexInBucket, lastIndexInBucket);
    }
}
