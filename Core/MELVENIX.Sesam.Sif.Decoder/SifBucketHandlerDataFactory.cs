/*
 * Creates handler data around the given bucket map, always starting at file position zero.
 */
using MELVENIX.Sesam.SifApi.Core;
using System.Collections.Generic;

namespace MELVENIX.Sesam.Sif.Decoder;

public static class SifBucketHandlerDataFactory
{
    public static ISifBucketHandlerData Create(SortedDictionary<ISifIndex, ISifBucketDefinition> sortedBucketData)
    {
        return new SifBucketHandlerData(sortedBucketData: sortedBucketData);
    }
}
