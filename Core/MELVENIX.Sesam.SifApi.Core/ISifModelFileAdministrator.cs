/*
 * Declares two contracts that build a model from an ISifModelReader. The builder is disposable and
 * also closes explicitly. The administrator reads records back by card name and long id arrays, as
 * numbers, as text or in blocks.
 */
namespace MELVENIX.Sesam.SifApi.Core
{
    using System;
    using System.Collections.Generic;

    public interface ISifModelBuilder : IDisposable
    {
        int CreateModel(ISifModelReader reader);
        void Close();
    }

    public interface ISifModelFileAdministrator
    {
        int CreateModel(ISifModelReader reader, bool oldPtab = false);

        double[] ReadExt(string cardName, long[] id, SifIndexType indexType);

        bool ReadText(string cardName, long[] id, SifIndexType indexType, out string text);
        List<ISifData> ReadText(string cardName, long[] id);

        void SetFirstTimeReadAll(string cardName);

        /// <summary>
        /// noMoreData is an out parameter, so it is always assigned when the call returns normally.
        /// </summary>
        List<ISifData> ReadAll(string cardName, SifIndexType indexType, long blockSize, out bool noMoreData);
        List<ISifData> ReadCard(string cardName, long[] id, SifIndexType indexType);

        void Close();
    }
}
