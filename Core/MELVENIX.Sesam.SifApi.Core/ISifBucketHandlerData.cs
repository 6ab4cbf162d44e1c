/*
 * Buckets sorted by their ISifIndex key, together with a settable file position.
 */
using System.Collections.Generic;

namespace MELVENIX.Sesam.SifApi.Core;

public interface ISifBucketHandlerData
{
    SortedDictionary<ISifIndex, ISifBucketDefinition> SortedBucketData { get; }
    long PositionAtFile { get; set; }
}
