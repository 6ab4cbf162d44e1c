/*
 * Decodes the IEXT header record, which comes in two layouts chosen by its NFIELD word. With
 * NFIELD 7 the record holds an unused word, NIPRL, NIPREA, a 64-bit MRC and another unused word.
 * With NFIELD 3 it holds a 32-bit MRC and NIPREA. In both layouts MRC is also converted into
 * HighestAddressInFileContainingValidData. Create must run before Write, which prints the fields
 * of whichever layout was decoded.
 */
using System;
using System.Globalization;
using System.IO;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.Decoder
{
    public class IextHeader : BaseHeader, IIextHeader
    {
        public IextHeader() : base ("IEXT    ")
        {
        }

        public int NotUsed1 { get; private set; }
        public int NIPRL { get; private set; }
        public int NIPREA { get; private set; }
        public long MRC { get; private set; }
        public int NotUsed2 { get; private set; }
        public long HighestAddressInFileContainingValidData { get; private set; }

        public int NumberOfBytesDecoded { get; private set; }

        /// <summary>
        /// An NFIELD of 0 or less decodes nothing beyond the word itself, giving
        /// NumberOfBytesDecoded 12; any positive value other than 3 or 7 throws ArgumentException.
        /// </summary>
        public override void Create(ref byte[] headerAreaBytes, int start)
        {
            int index = start + 8;

            NFIELD = BitConverter.ToInt32(headerAreaBytes, index);
            index += 4;

            if (NFIELD > 0)
            {
                // Six 4-byte words follow NFIELD, with MRC spanning two of them: 8 + 4 + 24 = 36
                // bytes decoded.
                if (NFIELD == 7)
                {
                    NotUsed1 = BitConverter.ToInt32(headerAreaBytes, index);
                    index += 4;
                    NIPRL = BitConverter.ToInt32(headerAreaBytes, index);
                    index += 4;
                    NIPREA = BitConverter.ToInt32(headerAreaBytes, index);
                    index += 4;
                    MRC = BitConverter.ToInt64(headerAreaBytes, index);       // MRC/HighestAddressInFileContainingValidData/HighestAddress
                    HighestAddressInFileContainingValidData = StaticHelper.GetConvertedAddress(MRC);
                    index += 8;
                    NotUsed2 = BitConverter.ToInt32(headerAreaBytes, index);
                    index += 4;
                }
                else if (NFIELD == 3)
                {
                    // MRC occupies one word here and is widened to long; 8 + 4 + 8 = 20 bytes
                    // decoded.
                    MRC = BitConverter.ToInt32(headerAreaBytes, index);    // MRC/HighestAddressInFileContainingValidData/HighestAddress
                    HighestAddressInFileContainingValidData = StaticHelper.GetConvertedAddress(MRC);
                    index += 4;
                    NIPREA = BitConverter.ToInt32(headerAreaBytes, index);
                    index += 4;
                }
                else
                    throw new ArgumentException("NorsamHeader.Create -- Unknown NFIELD = " + NFIELD.ToString(CultureInfo.InvariantCulture));
            }

            NumberOfBytesDecoded = index - start;
        }

        /// <summary>
        /// NIPRL and the unused words are printed only for the 7-word layout, since the 3-word
        /// layout does not contain them; the derived address is printed for both.
        /// </summary>
        public void Write(StreamWriter sw)
        {
            sw.WriteLine("    Name=" + Name);
            sw.WriteLine("    1   NFIELD=" + NFIELD.ToString(CultureInfo.InvariantCulture));
            if (NFIELD == 7)
            {
                sw.WriteLine("    2   NotUsed1=" + NotUsed1.ToString(CultureInfo.InvariantCulture));
                sw.WriteLine("    3   NIPRL=" + NIPRL.ToString(CultureInfo.InvariantCulture));
                sw.WriteLine("    4   NIPREA=" + NIPREA.ToString(CultureInfo.InvariantCulture));
                sw.WriteLine("    5-6 MRC=" + MRC.ToString(CultureInfo.InvariantCulture));
                sw.WriteLine("    7   NotUsed2=" + NotUsed2.ToString(CultureInfo.InvariantCulture));
            }
            else if (NFIELD == 3)
            {
                sw.WriteLine("    2   MRC=" + MRC.ToString(CultureInfo.InvariantCulture));
                sw.WriteLine("    3   NIPREA=" + NIPREA.ToString(CultureInfo.InvariantCulture));
            }
            if (NFIELD is 3 or 7)
            {
                sw.WriteLine("        HighestAddressInFileContainingValidData=" + HighestAddressInFileContainingValidData.ToString(CultureInfo.InvariantCulture));
                sw.WriteLine("        NumberOfBytesDecoded=" + NumberOfBytesDecoded.ToString(CultureInfo.InvariantCulture));
            }
        }
    }
}
