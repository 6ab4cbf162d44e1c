/*
 * Represents the IEND record that closes the header area. For writing, GetHeaderData emits a fixed
 * record with NFIELD 5 followed by four zero words. For reading, Create decodes NFIELD and, when
 * it exceeds 1, four further integer words.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.Decoder
{
    public class IendHeader : BaseHeader, IIendHeader
    {
        /// <summary>
        /// readWrite 0 builds a reader with SizeOfWrittenData 0; any other value builds a writer
        /// reporting 32 bytes.
        /// </summary>
        public IendHeader(int readWrite = 0) : base("IEND    ")
        {
            NFIELD = 5;
            SizeOfWrittenData = readWrite == 0 ? 0 : 32;     // Only used when writing
            Address = 0;        // Not used
        }

        /// <summary>
        /// After the start bytes come 8 name bytes, 4 bytes for NFIELD and 16 zero bytes; NFIELD 5
        /// counts the NFIELD word plus the four zero words.
        /// </summary>
        public List<byte> GetHeaderData()
        {
            List<byte> listOfData = [];
            List<byte> startBytes = StaticHelper.GetStartBytes();
            listOfData.AddRange(startBytes);
            listOfData.AddRange(Encoding.ASCII.GetBytes(Name.PadRight(8)));
            List<byte> nfieldList = [.. BitConverter.GetBytes(NFIELD)];
            List<byte> intList = [.. BitConverter.GetBytes(0)];
            listOfData.AddRange(nfieldList);
            listOfData.AddRange(intList);
            listOfData.AddRange(intList);
            listOfData.AddRange(intList);
            listOfData.AddRange(intList);
            return listOfData;
        }

        public long NotUsed1 { get; private set; }
        public long NotUsed2 { get; private set; }
        public long NotUsed3 { get; private set; }
        public long NotUsed4 { get; private set; }
        public int NumberOfBytesDecoded { get; private set; }
        public int SizeOfWrittenData { get; }       // Only used when writing
        public long Address { get; }

        /// <summary>
        /// Four words are read whenever NFIELD exceeds 1, whatever its actual value, so
        /// NumberOfBytesDecoded is 12 for NFIELD 0 or 1 and 28 otherwise. The 32-bit values are
        /// widened into long properties.
        /// </summary>
        public override void Create(ref byte[] headerAreaBytes, int start)
        {
            int index = start + 8;

            NFIELD = BitConverter.ToInt32(headerAreaBytes, index);
            index += 4;

            if (NFIELD > 1)
            {
                NotUsed1 = BitConverter.ToInt32(headerAreaBytes, index);
                index += 4;
                NotUsed2 = BitConverter.ToInt32(headerAreaBytes, index);
                index += 4;
                NotUsed3 = BitConverter.ToInt32(headerAreaBytes, index);
                index += 4;
                NotUsed4 = BitConverter.ToInt32(headerAreaBytes, index);
                index += 4;
            }

            NumberOfBytesDecoded = index - start;
        }

        /// <summary>
        /// Prints the four extra words only under the same NFIELD &gt; 1 condition that Create
        /// uses.
        /// </summary>
        public void Write(StreamWriter sw)
        {
            sw.WriteLine("    Name=" + Name);
            sw.WriteLine("    1   NFIELD=" + NFIELD.ToString(CultureInfo.InvariantCulture));
            if (NFIELD > 1)
            {
                sw.WriteLine("    2   NotUsed1=" + NotUsed1.ToString(CultureInfo.InvariantCulture));
                sw.WriteLine("    3   NotUsed2=" + NotUsed2.ToString(CultureInfo.InvariantCulture));
                sw.WriteLine("    4   NotUsed3=" + NotUsed3.ToString(CultureInfo.InvariantCulture));
                sw.WriteLine("    5   NotUsed4=" + NotUsed4.ToString(CultureInfo.InvariantCulture));
            }
        }
    }
}
