/*
 * Decodes an EXTEND record from the raw header bytes. After the 8-byte name it reads a word count
 * NFIELD and, when that is positive, five fixed words (KMAX, three unused words and a 4-character
 * CHARWORD) followed by NFIELD - 6 words that hold a file name. The file name bytes are read three
 * ways: as a character string, as 32-bit integers, and as characters rebuilt from those integers.
 * Create must run before Write, which prints only NFIELD and the four leading integer fields.
 */
using System;
using System.Globalization;
using System.IO;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.Decoder
{
    public class ExtendHeader : BaseHeader, IExtendHeader
    {
        public ExtendHeader() : base("EXTEND  ")
        {
        }

        public int KMAX { get; private set; }
        public int NotUsed1 { get; private set; }
        public int NotUsed2 { get; private set; }
        public int NotUsed3 { get; private set; }
        public string CHARWORD { get; private set; }
        public int[] FILENAME { get; private set; }
        public string FileNameString { get; private set; }
        private string FileNameAsStringFromInt { get; set; }
        public int NumberOfBytesDecoded { get; private set; }

        /// <summary>
        /// start is the byte offset of the record name inside headerAreaBytes, and
        /// NumberOfBytesDecoded reports how far decoding advanced. For NFIELD = 8 that is 8 name +
        /// 4 NFIELD + 16 for KMAX and the unused words + 4 CHARWORD + 8 file name = 40 bytes.
        /// </summary>
        public override void Create(ref byte[] headerAreaBytes, int start)
        {
            int index = start + 8;

            NFIELD = BitConverter.ToInt32(headerAreaBytes, index);
            index += 4;
            if (NFIELD > 0)
            {
                KMAX = BitConverter.ToInt32(headerAreaBytes, index);
                index += 4;
                NotUsed1 = BitConverter.ToInt32(headerAreaBytes, index);
                index += 4;
                NotUsed2 = BitConverter.ToInt32(headerAreaBytes, index);
                index += 4;
                NotUsed3 = BitConverter.ToInt32(headerAreaBytes, index);
                index += 4;

                CHARWORD = string.Empty;
                for (int i = index; i < index + 4; i++)
                    CHARWORD += Convert.ToChar(headerAreaBytes[i]);
                index += 4;

                // The bound is checked only after the five fixed words were read, so an NFIELD
                // from 1 to 5 still decodes those words before throwing. The long arithmetic keeps
                // a huge NFIELD from overflowing the byte-count comparison.
                if (NFIELD < 6 || ((long)NFIELD - 6) * 4 > headerAreaBytes.Length - (long)index)
                    throw new ArgumentException("ExtendHeader.Create -- Invalid NFIELD = " + NFIELD.ToString(CultureInfo.InvariantCulture));

                FileNameString = string.Empty;
                // index is not advanced here, so the integer loop below reads the same bytes
                // again.
                for (int i = index; i < index + (NFIELD - 6) * 4; i++)
                    FileNameString += Convert.ToChar(headerAreaBytes[i]);

                FILENAME = new int[NFIELD - 6];
                for (int i = 0; i < (NFIELD - 6); i++)
                {
                    FILENAME[i] = BitConverter.ToInt32(headerAreaBytes, index);
                    index += 4;
                }
                FileNameAsStringFromInt = string.Empty;
                foreach (int i in FILENAME)
                {
                    // BitConverter uses the machine byte order, so on little-endian hardware the
                    // rebuilt characters come out in the same order as FileNameString.
                    byte[] bytes = BitConverter.GetBytes(i);
                    foreach (byte b in bytes)
                        FileNameAsStringFromInt += Convert.ToChar(b);
                }
            }

            NumberOfBytesDecoded = index - start;
        }

        public void Write(StreamWriter sw)
        {
            sw.WriteLine("    Name=" + Name);
            sw.WriteLine("    1   NFIELD=" + NFIELD.ToString(CultureInfo.InvariantCulture));
            if (NFIELD > 0)
            {
                sw.WriteLine("    2   KMAX=" + KMAX.ToString(CultureInfo.InvariantCulture));
                sw.WriteLine("    3   NotUsed1=" + NotUsed1.ToString(CultureInfo.InvariantCulture));
                sw.WriteLine("    4   NotUsed2=" + NotUsed2.ToString(CultureInfo.InvariantCulture));
                sw.WriteLine("    5   NotUsed3=" + NotUsed3.ToString(CultureInfo.InvariantCulture));
            }
        }
    }
}
