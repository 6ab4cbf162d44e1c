/*
 * A disposable handler that registers an index under a data type name and can be closed.
 */
using System;

namespace MELVENIX.Sesam.SifApi.Core;

public interface ISifBucketHandler : IDisposable
{
    void Add(string dataTypeName, ISifIndex sifIndex);
    void Close();
}
