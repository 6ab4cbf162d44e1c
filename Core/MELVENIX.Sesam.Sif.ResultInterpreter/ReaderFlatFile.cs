/*
 * Reads a flat buffer of doubles from a stream, splits it into length-prefixed records and turns
 * each record into a card of type T. Each card is keyed by the first three index values that
 * CoreDefinitions.GetIndexInfo finds for T's identity. Read only forwards to the private Reader,
 * which walks the buffer one record at a time.
 */
using System;
using System.Collections.Generic;
using MELVENIX.Sesam.Sif.Storage.Fatigue;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;

namespace MELVENIX.Sesam.Sif.ResultInterpreter
{
    /// <summary>
    /// flat readin file
    /// </summary>
    public static class ReaderFlatFile
    {
        /// <summary>
        /// Read data from SCore Flat buffer
        /// </summary>
        /// <param name="readInStream"></param>
        /// <returns></returns>
        public static SortedDictionary<ISifIndex, T> Read<T>(System.IO.Stream readInStream) where T : Card, new()
        {
            return Reader<T>(readInStream);
        }

        /// <summary>
        /// read data from flat readin file in to list 
        /// </summary>
        private static SortedDictionary<ISifIndex, T> Reader<T>(System.IO.Stream readInStream) where T : Card, new()
        {
            var buffer = SCoreFlatFile.Read(readInStream);
            var count = buffer.Length;

            var type = new T();
            var identity = type.Name.Trim();

            var sortedList = new SortedDictionary<ISifIndex, T>();


            var index = 0;
            while (index < count)
            {
                var recordLength = buffer[index];
                // Each record starts with its own length, and that length counts the length value
                // itself. For example, the buffer [3, a, b, 2, c] gives the records [3, a, b] and
                // [2, c]. A length below 1, or one that runs past the buffer end, throws, so a
                // corrupt length can neither stall the loop nor overrun the buffer.
                if (!(recordLength >= 1 && recordLength <= count - index))
                {
                    throw new System.IO.InvalidDataException($"ReaderFlatFile.Read - Invalid record length {recordLength} at position {index}.");
                }

                var len = (int)recordLength;
                var dataArray = new double[len];
                Array.Copy(buffer, index, dataArray, 0, len);

                var one = new int[4];
                CoreDefinitions.GetIndexInfo(identity, dataArray, out one);

                var item = new T();
                item.Initialize(dataArray);

                // SortedDictionary.Add throws on a key already present, so two records with the
                // same first three index values end the read with an exception.
                sortedList.Add(SifIndexFactory.Create(one[0], one[1], one[2]), item);

                index += len;
            }

            return sortedList;
        }
    }
}
