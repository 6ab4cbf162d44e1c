/*
 * Opens a SIF data reader for a file and builds its core model. It then reads every record whose
 * identity matches the card type T and sorts them with InterpreterConverter. The reader is
 * disposed whether Read returns or throws.
 */
using System;
using System.Collections.Generic;
using MELVENIX.Sesam.Sif.Decoder;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;

namespace MELVENIX.Sesam.Sif.ResultInterpreter
{
    /// <summary>
    /// basic utility to read data by Fileinfo
    /// </summary>
    public class ReaderStandard
    {
        /// <summary>
        /// Read sif data by fileinfo 
        /// </summary>
        /// <param name="fileInfo"></param>
        /// <param name="userFolder"></param>
        /// <param name="processSelectedDataTypes"></param>
        /// <returns></returns>
        public static SortedDictionary<ISifIndex, T> Read<T>(System.IO.FileInfo fileInfo, string userFolder, bool processSelectedDataTypes) where T : Card, new()
        {
            using (var model = SifDataReaderFactory.Create(userFolder, fileInfo, processSelectedDataTypes))
            {
                var ret = model.CreateModel();
                // Only a zero result from CreateModel goes on to read data; any other value
                // throws.
                if (ret == 0)
                {
                    return Reader<T>(model);
                }
                else
                {
                    throw new ApplicationException($"ReaderStandard.Read - Cannot create core model.");
                }
            }
        }

        private static SortedDictionary<ISifIndex, T> Reader<T>(ISifDataReader model) where T : Card, new()
        {
            var type = new T();
            var identity = type.Name.Trim();
            var count = model.GetCount(identity);

            model.SetFirstTimeReadAll(identity);
            // The count is taken before SetFirstTimeReadAll and converted to int for ReadAll, and
            // the conversion throws if the value does not fit. The discarded out value is not used
            // here.
            return InterpreterConverter.ToSortedList<T>(model.ReadAll(identity, Convert.ToInt32(count), out var _));
        }
    }
}
