/*
 * A disposable dictionary keyed by ISifIndex. TryGetValueAll and TryGetValueDequeue return lists
 * and the enumerator yields lists, so one key may hold several values.
 */
using System;
using System.Collections.Generic;

namespace MELVENIX.Sesam.SifApi.Core;

public interface IBackingStorageDictionary<TValue> : IDisposable
{
    void Add(ISifIndex key, TValue value);
    bool TryGetValue(ISifIndex key, out TValue value);
    bool TryGetValueAll(ISifIndex key, out List<TValue> value);
    bool TryGetValueDequeue(ISifIndex key, out List<TValue> value);
    IEnumerator<List<TValue>> GetEnumerator();
    void Clear();
    long Count { get; }
    bool ContainsKey(ISifIndex key);
    bool Remove(ISifIndex key);
    void Close();
}
