/*
 * Disposable collection keyed by long with lookup, membership test, count and clear, enumerated
 * through the non-generic IEnumerator.
 */
using System;
using System.Collections;

namespace MELVENIX.Sesam.SifApi.AnalysisModel
{
    public interface IFiniteElementCollection : IDisposable
    {
        IEnumerator GetEnumerator();
        bool TryGetValue(long key, out long value);
        bool ContainsKey(long key);
        long Count { get; }
        void Clear();
    }
}
