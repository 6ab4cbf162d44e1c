/*
 * Disposable backing storage dictionary keyed by int that builds its result cases from an
 * ISifDataReader.
 */
using System;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.SifApi.AnalysisModel
{
    public interface IFiniteElementResultCollection : IBackingStorageDictionary<int>, IDisposable
    {
        void BuildResultCases(ISifDataReader model);
    }
}
