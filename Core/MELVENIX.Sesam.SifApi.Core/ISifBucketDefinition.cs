/*
 * One disposable bucket: its first and last index, a repeated-index flag, its start position in
 * the file, and its maximal and current entry and byte counts. The entry count can be incremented
 * with or without an index. A separate method updates the minimum and maximum index from a given
 * index.
 */
using System;

namespace MELVENIX.Sesam.SifApi.Core;

public interface ISifBucketDefinition : IDisposable
{
    ISifBucketDefinitionIndex Index { get; }
    bool HasRepeatedIndex { get; }
    long StartPositionAtFile { get; }

    int MaximalNumberOfEntriesInBucket { get; set; }
    int CurrentNumberOfEntriesInBucket { get; set; }
    int CurrentNumberOfBytesInBucket { get; set; }
    void IncrementCurrentNumberOfEntriesInBucket();
    void IncrementCurrentNumberOfEntriesInBucket(ISifIndex sifIndex);
    void UpdateMinMaxIndexIfNeeded(ISifIndex sifIndex);
    void Close();
}
