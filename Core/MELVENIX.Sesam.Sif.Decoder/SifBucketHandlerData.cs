/*
 * Mutable holder pairing one data type's bucket map with its next free file position, which
 * SifBucketHandler advances as buckets are added.
 */
using MELVENIX.Sesam.SifApi.Core;
using System.Collections.Generic;

namespace MELVENIX.Sesam.Sif.Decoder;

public class SifBucketHandlerData : ISifBucketHandlerData
{
    public SifBucketHandlerData(SortedDictionary<ISifIndex, ISifBucketDefinition> sortedBucketData, long initialPositionAtFile = 0)
    {
        PositionAtFile = initialPositionAtFile;
        SortedBucketData = sortedBucketData;
    }

    public long PositionAtFile { get; set; }

    public SortedDictionary<ISifIndex, ISifBucketDefinition> SortedBucketData { get; }
}
