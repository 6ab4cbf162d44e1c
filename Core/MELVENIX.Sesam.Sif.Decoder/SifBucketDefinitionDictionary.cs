/*
 * Keeps read-only bucket snapshots in a SortedDictionary ordered by SifBucketDefinitionComparer,
 * so looking up one index lands on the bucket whose range contains it.
 */
using System.Linq;
using MELVENIX.Sesam.SifApi.Core;
using System.Collections.Generic;

namespace MELVENIX.Sesam.Sif.Decoder;

public class SifBucketDefinitionDictionary : ISifBucketDefinitionManager
{
    private readonly SortedDictionary<ISifBucketDefinitionIndex, SifBucketDefinitionReadonly> _data;

    public SifBucketDefinitionDictionary()
    {
        _data = new SortedDictionary<ISifBucketDefinitionIndex, SifBucketDefinitionReadonly>(new SifBucketDefinitionComparer());
    }

    /// <summary>
    /// Stores only start position and entry count. A range the comparer finds equal to a stored one
    /// makes Add throw, and a partial overlap makes the comparer throw.
    /// </summary>
    public void AddBucket(ISifBucketDefinition bucketDefinition)
    {
        var instance = new SifBucketDefinitionReadonly(bucketDefinition.StartPositionAtFile, bucketDefinition.CurrentNumberOfEntriesInBucket);
        _data.Add(bucketDefinition.Index, instance);
    }

    public void Dispose()
    {
        _data.Clear();
    }

    public void FinalizeBuckets()
    {
    }

    public SifBucketDefinitionReadonly First()
    {
        // Lowest range's bucket, or null when empty.
        return _data.Count > 0 ? _data.First().Value : null;
    }

    public bool TryGetBucket(ISifIndex index, out SifBucketDefinitionReadonly bucketDefinition)
    {
        // A one-index range compares equal to any stored range containing it.
        var x = SifBucketDefinitionIndexFactory.Create(index, index);
        return _data.TryGetValue(x,out bucketDefinition);
    }
}
