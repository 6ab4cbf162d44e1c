/*
 * Decodes and encodes the NORSAM header record. On the reading side, Create decodes a byte area.
 * The NFIELD count selects a seven-field layout with a 64-bit MRC (NSPI 2) or a three-field layout
 * with a 32-bit MRC (NSPI 1). MRC is converted to HighestAddressInFileContainingValidData, and
 * NumberOfBytesDecoded records the bytes consumed. On the writing side, an instance built with
 * explicit values emits the seven-field layout through GetHeaderData. Write prints the decoded
 * fields as text. The factory picks the constructor for each role.
 */
using MELVENIX.Sesam.SifApi.Core;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace MELVENIX.Sesam.Sif.Decoder
{
    /// <summary>
    /// The NORSAM start part of the supernote file.
    /// Contains all the pointers and number of bytes.
    /// </summary>
    public class NorsamHeader : BaseHeader,
                                INorsamHeader, IHeaderData, INorsamAccess
    {
        /// <summary>
        /// Writer-side file position. Each GetHeaderData call adds 28 to it and publishes the
        /// result as Address, so a second call moves Address again.
        /// </summary>
        private long _nextPositionAtSinFile;

        #region Construction

        public NorsamHeader()
            : base("NORSAM  ")
        {
            // A reader writes nothing, so its written size is 0.
            this.SizeOfWrittenData = 0;
        }

        public NorsamHeader(long nextPositionAtSinFile, 
            int niprl, 
            int niprea, 
            long highestAddressInFileContainingValidData)
            : base("NORSAM  ")
        {
            // Fixed at 7, so the written record uses the same layout that Create decodes with NSPI
            // 2.
            this.NFIELD = 7;
            this.NIPRL = niprl;                //  Number of pointer tables in the file
            this.NIPREA = niprea;               //  Pointer to first pointer table in the file.
            this.HighestAddressInFileContainingValidData = highestAddressInFileContainingValidData;
            // Constant, and GetHeaderData never updates it.
            this.SizeOfWrittenData = 40;
            this._nextPositionAtSinFile = nextPositionAtSinFile;
        }

        #endregion Construction

        #region Fields (7 attribute card)

        public int NotUsed1 { get; private set; }
        public int NIPRL { get; private set; }       //  Number of pointer tables in the file
        public int NIPREA { get; private set; }        //  Pointer to first pointer table in the file.
        /// <summary>
        /// Raw stored pointer. Create derives HighestAddressInFileContainingValidData from it,
        /// while GetHeaderData recomputes it from that address, so setting MRC before writing has
        /// no effect.
        /// </summary>
        public long MRC { get; set; }

        public int NotUsed2 { get; private set; }

        //
        // Computed:
        //
        public long HighestAddressInFileContainingValidData { get; set; }
        public int NumberOfBytesDecoded { get; private set; }
        /// <summary>
        /// 2 for the seven-field layout and 1 for the three-field layout. It stays 0 for writer
        /// instances and when NFIELD is zero or negative.
        /// </summary>
        public int NSPI { get; private set; }

        #endregion Fields

        #region Interface (IHeaderData)

        public long Address { get; set; }

        public int SizeOfWrittenData { get; }

        /// <summary>
        /// Emits start bytes, then the name padded to 8, NFIELD, a zero word, NIPRL, NIPREA, the
        /// 8-byte MRC and a final zero word. After the start bytes this is 36 bytes.
        /// </summary>
        public List<byte> GetHeaderData()
        {
            List<byte> enc = new List<byte>();
            List<byte> a = StaticHelper.GetStartBytes();

            enc.AddRange(a);
            enc.AddRange(Encoding.ASCII.GetBytes(this.Name.PadRight(8)));
            enc.AddRange(BitConverter.GetBytes(this.NFIELD));
            byte[] b = BitConverter.GetBytes(0);
            enc.AddRange(b);                                        // The work address is not used

            enc.AddRange(BitConverter.GetBytes(this.NIPRL)); // Number of pointer tables in the file 1
            enc.AddRange(BitConverter.GetBytes(this.NIPREA)); // Pointer to the first pointer table in the file 1
            // Address is taken 28 bytes past the position given to the constructor. This happens
            // on first use.
            this._nextPositionAtSinFile = this._nextPositionAtSinFile + 28;
            this.Address = this._nextPositionAtSinFile;
            // The highest valid address is converted to the stored pointer form here, on every
            // call. The helper receives labels naming this method and field.
            this.MRC = MRC = StaticHelper.GetValidConvertedAddressInverse(this.HighestAddressInFileContainingValidData,
                                                                          "NorsamHeader.GetHeaderData - MRC", "HighestAddressInFileContainingValidData");
            enc.AddRange(BitConverter.GetBytes(this.MRC));

            enc.AddRange(b);                                        // The work address is not used
            return enc;
        }
        

        /// <summary>
        /// start points at the 8-byte name, which is skipped. The 4-byte NFIELD that follows
        /// selects the layout.
        /// </summary>
        public override void Create(ref byte[] headerAreaBytes, int start)
        {
            int bytePos = start + 8;
            this.NFIELD = BitConverter.ToInt32(headerAreaBytes, bytePos);
            bytePos = bytePos + 4;
            // NFIELD of zero or below decodes nothing further and does not throw.
            if (this.NFIELD > 0)
            {
                if (this.NFIELD == 7)
                {
                    this.NotUsed1 = BitConverter.ToInt32(headerAreaBytes, bytePos);
                    bytePos = bytePos + 4;

                    this.NIPRL = BitConverter.ToInt32(headerAreaBytes, bytePos);
                    bytePos = bytePos + 4;

                    this.NIPREA = BitConverter.ToInt32(headerAreaBytes, bytePos);
                    bytePos = bytePos + 4;

                    this.MRC = BitConverter.ToInt64(headerAreaBytes, bytePos);
                    this.HighestAddressInFileContainingValidData = StaticHelper.GetConvertedAddress(MRC);
                    bytePos = bytePos + 8;

                    this.NotUsed2 = BitConverter.ToInt32(headerAreaBytes, bytePos);
                    bytePos = bytePos + 4;

                    this.NSPI = 2;
                }
                else if (this.NFIELD == 3)
                {
                    // In the three-field layout MRC is a 32-bit value widened to long. NIPRL,
                    // NotUsed1 and NotUsed2 stay 0.
                    this.MRC = BitConverter.ToInt32(headerAreaBytes, bytePos);
                    this.HighestAddressInFileContainingValidData = StaticHelper.GetConvertedAddress(MRC);

                    bytePos = bytePos + 4;

                    this.NIPREA = BitConverter.ToInt32(headerAreaBytes, bytePos);
                    bytePos = bytePos + 4;

                    this.NSPI = 1;
                }
                else if (this.NFIELD < 3)
                {
                    // When this or the other branches throw, NFIELD keeps the bad value and
                    // NumberOfBytesDecoded is not set.
                    throw new ArgumentException("NorsamHeader.Create -- Less than 3: NFIELD = " + this.NFIELD.ToString(CultureInfo.InvariantCulture));
                }
                else if (this.NFIELD > 7)
                {
                    throw new ArgumentException("NorsamHeader.Create -- Greater than 7: NFIELD = " + this.NFIELD.ToString(CultureInfo.InvariantCulture));
                }
                else
                {
                    // Reached only for NFIELD 4, 5 or 6.
                    throw new ArgumentException("NorsamHeader.Create -- Unknown NFIELD = " + this.NFIELD.ToString(CultureInfo.InvariantCulture));
                }
            }
            // Counts from start, including the name. For example, seven fields give 8+4+4+4+4+8+4
            // = 36, three fields give 8+4+4+4 = 20, and NFIELD of zero or below gives 12.
            this.NumberOfBytesDecoded = bytePos - start;
            return;
        }

        #endregion Interface (ISinHeader)

        /// <summary>
        /// Prints only the fields belonging to the decoded layout, numbered by field position. MRC
        /// spans fields 5-6 in the seven-field layout.
        /// </summary>
        public void Write(StreamWriter sw)
        {
            sw.WriteLine("    Name=" + this.Name);
            sw.WriteLine("    1   NFIELD=" + this.NFIELD.ToString(CultureInfo.InvariantCulture));
            if (this.NFIELD == 7)
            {
                sw.WriteLine("    2   NotUsed1=" + this.NotUsed1.ToString(CultureInfo.InvariantCulture));
                sw.WriteLine("    3   NIPRL=" + this.NIPRL.ToString(CultureInfo.InvariantCulture));
                sw.WriteLine("    4   NIPREA=" + this.NIPREA.ToString(CultureInfo.InvariantCulture));
                sw.WriteLine("    5-6 MRC=" + this.MRC.ToString(CultureInfo.InvariantCulture));
                sw.WriteLine("    7   NotUsed2=" + this.NotUsed2.ToString(CultureInfo.InvariantCulture));
            }
            else if (this.NFIELD == 3)
            {
                sw.WriteLine("    2   MRC=" + this.MRC.ToString(CultureInfo.InvariantCulture));
                sw.WriteLine("    3   NIPREA=" + this.NIPREA.ToString(CultureInfo.InvariantCulture));
            }
            // Computed values are printed only for the two recognised layouts.
            if (this.NFIELD == 3 || this.NFIELD == 7)
            {
              sw.WriteLine("        HighestAddressInFileContainingValidData=" + this.HighestAddressInFileContainingValidData.ToString(CultureInfo.InvariantCulture));
              sw.WriteLine("        NumberOfBytesDecoded=" + this.NumberOfBytesDecoded.ToString(CultureInfo.InvariantCulture));
            }
        }
    }

    /// <summary>
    /// Factory class
    /// </summary>
    public static class NorsamHeaderFactory
    {
        /// <summary>
        /// The reader starts empty and is filled by Create.
        /// </summary>
        public static INorsamHeader CreateReader()
        {
            return new NorsamHeader(); 
        }

        /// <summary>
        /// niprl and niprea are written as given. highestAddressInFileContainingValidData is
        /// converted to MRC when the data is produced.
        /// </summary>
        public static IHeaderData CreateWriter(long nextPositionAtSinFile, 
            int niprl, 
            int niprea, 
            long highestAddressInFileContainingValidData)
        {
            return new NorsamHeader(nextPositionAtSinFile, niprl, niprea, highestAddressInFileContainingValidData); 
        }
    }

}
