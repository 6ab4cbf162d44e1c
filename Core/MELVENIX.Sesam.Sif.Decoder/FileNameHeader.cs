/*
 * Represents the FILENAME header record for both reading and writing. The parameterless
 * constructor prepares an instance for Create, which decodes the record from header bytes. The
 * other constructor pads a name to whole 4-byte words so that GetHeaderData can serialize it.
 * NFIELD counts the NFIELD word itself, a 4-byte CHARWORD and the name words, which is why 2 is
 * added to or subtracted from the name's word count.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.Decoder
{
    public class FileNameHeader : BaseHeader, IFileNameHeader
    {
        public FileNameHeader() : base("FILENAME")
        {
            SizeOfWrittenData = 0;                      // Only used when writing
        }
        public FileNameHeader(long nextPositionAtSinFile, string fileName) : base("FILENAME")
        {
            // Pads to a multiple of 4: a 5-character name gets remainder 3 and becomes 8
            // characters, giving NFIELD 4 and SizeOfWrittenData 28; an 8-character name gets
            // remainder 0.
            int remainder = (4 - fileName.Length % 4) % 4;
            FileNameString = fileName.PadRight(fileName.Length + remainder);
            NFIELD = 2 + (FileNameString.Length / 4);   // Length of the block data in 4 bytes convention.
            SizeOfWrittenData = (NFIELD + 3) * 4;       // "+ 3" covers the words written ahead of the counted block data
        }

        public string CHARWORD { get; private set; }
        public int[] FILENAME { get; private set; }
        public string FileNameString { get; private set; }
        public int NumberOfBytesDecoded { get; private set; }
        public int SizeOfWrittenData { get; }
        public long Address { get; set; }

        /// <summary>
        /// Byte order is start bytes, the 8-byte name, NFIELD, the CHARWORD slot and then the
        /// padded name, matching the layout Create reads back.
        /// </summary>
        public List<byte> GetHeaderData()
        {
            List<byte> data = [];
            List<byte> start = StaticHelper.GetStartBytes();
            data.AddRange(start);
            data.AddRange(Encoding.ASCII.GetBytes(Name.PadRight(8)));
            data.AddRange(BitConverter.GetBytes(NFIELD));
            // The CHARWORD slot is written as four ASCII spaces.
            data.AddRange(Encoding.ASCII.GetBytes(string.Empty.PadRight(4)));
            List<byte> fileNameList = [];
            // Each character becomes one byte; Convert.ToByte throws OverflowException for a
            // character above 255.
            foreach (char c in FileNameString)
                fileNameList.Add(Convert.ToByte(c));
            data.AddRange(fileNameList);
            return data;
        }
        public override void Create(ref byte[] headerAreaBytes, int start)
        {
            int index = start + 8;
            NFIELD = BitConverter.ToInt32(headerAreaBytes, index);
            index += 4;

            if (NFIELD > 0)
            {
                CHARWORD = CoreDefinitions.GetStringFromByteArray(headerAreaBytes, index, 4);
                index += 4;

                // The name text and the integer array cover the same (NFIELD - 2) * 4 bytes. Only
                // the integer read receives index by ref, so that call is the one that can move
                // index past the name for NumberOfBytesDecoded.
                FileNameString = CoreDefinitions.GetStringFromByteArray(headerAreaBytes, index, (NFIELD - 2) * 4);
                FILENAME = CoreDefinitions.GetIntegerArrayFromBytes(NFIELD - 2, ref headerAreaBytes, ref index);
            }

            NumberOfBytesDecoded = index - start;
        }
        /// <summary>
        /// Prints CHARWORD and the name only when NFIELD is positive, the same condition under
        /// which Create sets them.
        /// </summary>
        public void Write(StreamWriter sw)
        {
            sw.WriteLine("    Name=" + Name);
            sw.WriteLine("    1   NFIELD=" + NFIELD.ToString(CultureInfo.InvariantCulture));
            if (NFIELD > 0)
            {
                sw.WriteLine("    2   CHARWORD=" + CHARWORD.ToString(CultureInfo.InvariantCulture));
                sw.WriteLine("    3   FileNameString=" + FileNameString.ToString(CultureInfo.InvariantCulture));
                sw.WriteLine("        NumberOfBytesDecoded=" + NumberOfBytesDecoded.ToString(CultureInfo.InvariantCulture));
            }
        }
    }
}
