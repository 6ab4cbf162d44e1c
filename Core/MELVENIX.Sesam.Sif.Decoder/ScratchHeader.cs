/*
 * Decodes the "SCRATCH " header from a header-area byte array, choosing the layout by its field
 * count NFIELD, and dumps the decoded fields as text. Write relies on Create having run, since it
 * prints fields only for the layouts Create decodes.
 */
using System;
using System.Globalization;
using System.IO;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.Decoder;

public class ScratchHeader : BaseHeader, IScratchHeader
{
    public ScratchHeader() : base("SCRATCH ")
    {        
    }

    public int NotUsed1 { get; private set; }
    public int NIPRL { get; private set; }
    public int NIPREA { get; private set; }
    public long MRC { get; private set; }
    public int NotUsed2 { get; private set; }

    /// <summary>
    /// MRC passed through StaticHelper.GetConvertedAddress; it is filled in both known layouts.
    /// </summary>
    public long HighestAddressInFileContainingValidData { get; private set; }

    public int NumberOfBytesDecoded { get; private set; }

    /// <summary>
    /// NFIELD sits eight bytes past start. With seven fields come three ints, the 8-byte MRC and an
    /// int, giving NumberOfBytesDecoded 12 + 24 = 36. With three fields come a 4-byte MRC widened
    /// to long and NIPREA, giving 20. NFIELD of zero or below decodes only the count, giving 12.
    /// Any other positive count throws ArgumentException.
    /// </summary>
    public override void Create(ref byte[] headerAreaBytes, int start)
    {
        var offset = start + 8; //skips name of header

        NFIELD = BitConverter.ToInt32(headerAreaBytes, offset);
        offset += 4;

        if (NFIELD > 0)
        {
            if (NFIELD == 7)
            {
                NotUsed1 = BitConverter.ToInt32(headerAreaBytes, offset);
                offset += 4;
                NIPRL = BitConverter.ToInt32(headerAreaBytes, offset);
                offset += 4;
                NIPREA = BitConverter.ToInt32(headerAreaBytes, offset);
                offset += 4;
                MRC = BitConverter.ToInt64(headerAreaBytes, offset);
                HighestAddressInFileContainingValidData = StaticHelper.GetConvertedAddress(MRC);
                offset += 8;
                NotUsed2 = BitConverter.ToInt32(headerAreaBytes, offset);
                offset += 4;
            }
            else if (NFIELD == 3)
            {
                //This is for testing in SestraSharp - to enable that this class works with old SIN-files
                MRC = BitConverter.ToInt32(headerAreaBytes, offset);
                HighestAddressInFileContainingValidData = StaticHelper.GetConvertedAddress(MRC);
                offset += 4;

                NIPREA = BitConverter.ToInt32(headerAreaBytes, offset);
                offset += 4;
            }
            else
            {
                throw new ArgumentException("NorsamHeader.Create -- Unknown NFIELD = " + NFIELD.ToString(CultureInfo.InvariantCulture));
            }
        }

        NumberOfBytesDecoded = offset - start;
    }

    /// <summary>
    /// For any NFIELD other than 7 or 3, output stops after the NFIELD line.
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

        if (NFIELD == 7 || NFIELD == 3)
        {
            sw.WriteLine("        HighestAddressInFileContainingValidData=" +
                         HighestAddressInFileContainingValidData.ToString(CultureInfo.InvariantCulture));
            sw.WriteLine("        NumberOfBytesDecoded=" + NumberOfBytesDecoded.ToString(CultureInfo.InvariantCulture));
        }
    }
}
