/*
 * The read-only first and last index of a bucket.
 */
namespace MELVENIX.Sesam.SifApi.Core;

public interface ISifBucketDefinitionIndex
{
    ISifIndex FirstIndexInBucket { get; }
    ISifIndex LastIndexInBucket { get; }
}
