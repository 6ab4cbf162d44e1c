/*
 * Accumulates header bytes in the order they are added and writes them to the start of a stream.
 */
using System.Collections.Generic;
using System.IO;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.Decoder
{
    public class HeaderWriter : IHeaderWriter
    {
        private readonly List<byte> _listOfHeaderData;
        public HeaderWriter()
        {
            _listOfHeaderData = [];
        }

        public int HeaderLength => _listOfHeaderData.Count;

        public void AddDataToHeader(List<byte> listOfHeaderData)
        {
            _listOfHeaderData.AddRange(listOfHeaderData);
        }
        /// <summary>
        /// Seeks to offset 0 first, so the header overwrites the beginning of the stream whatever
        /// its current position; the stream must be seekable.
        /// </summary>
        public void Write(Stream stream)
        {
            stream.Seek(0, SeekOrigin.Begin);
            stream.Write(_listOfHeaderData.ToArray(), 0, HeaderLength);
        }
    }
}
