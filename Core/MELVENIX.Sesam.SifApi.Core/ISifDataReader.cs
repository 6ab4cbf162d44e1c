namespace MELVENIX.Sesam.SifApi.Core
{
    using System;
    using System.Collections.Generic;
    using System.IO;

    /// <summary>
    /// Reads the cards of one model or result file by card name: counts, table dimensions,
    /// single cards by index, text cards and all cards block by block.
    /// </summary>
    public interface ISifDataReader : IDisposable
    {
        /// <summary>
        /// Decodes the file; 0 means success.
        /// </summary>
        int CreateModel();
        long GetCount(string cardName);
        long[] GetTabDimensions(string cardName);
        bool ReadText(string cardName, long[] id, out string text);
        List<ISifData> ReadText(string cardName, long[] id);

        /// <summary>
        /// Restarts the block reading of ReadAll for this card.
        /// </summary>
        void SetFirstTimeReadAll(string cardName);
        List<ISifData> ReadAll(string cardName, long blockSize, out bool noMoreData);
        List<ISifData> ReadAll(string name, long blockSize = 10000);
        List<ISifData> ReadAllBlock(string name, long blocksize);
        List<double[]> ReadAllAsDoubleArrayBlock(string name, long blocksize);
        List<ISifData> ReadData(string cardName, params long[] id);
        double[] ReadExt(string cardName, long[] id);
        SortedDictionary<string, ITableOfContents<int>> GetToc();
        void WriteToc(StreamWriter logFile);
        void Close();
    }
}
