/*
 * Decodes the IEXT header, which comes in two layouts told apart by NFIELD, and prints it. Both
 * layouts yield MRC and NIPREA and turn MRC into HighestAddressInFileContainingValidData through
 * StaticHelper. The longer layout also carries NIPRL and two unused words. Write mirrors the
 * layout that Create read.
 */
using System;
using System.Globalization;
using System.IO;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.Decoder;

public class IextHeader : BaseHeader, IIextHeader
{
    public IextHeader() : base(CoreDefinitions.SifHeaderIext)
    {
    }

    public int NotUsed1 { get; private set; }
    public int NIPRL { get; private set; }
    public int NIPREA { get; private set; }
    public long MRC { get; private set; }
    public int NotUsed2 { get; private set; }
    public long HighestAddressInFileContainingValidData { get; private set; }
    public int NumberOfBytesDecoded { get; private set; }

    public override void Create(ref byte[] headerAreaBytes, int start)
    {
        int pos = start + CoreDefinitions.Limit8;

        NFIELD = BitConverter.ToInt32(headerAreaBytes, pos);
        pos += CoreDefinitions.Four;

        // An NFIELD of zero or less leaves every field at its default.
        if (NFIELD > CoreDefinitions.Zero)
        {
            // Only this length and 3 are accepted; any other positive NFIELD throws after NFIELD
            // has been stored.
            if (NFIELD == CoreDefinitions.SifIextNumberOfFields)
            {
                NotUsed1 = BitConverter.ToInt32(headerAreaBytes, pos);
                pos += CoreDefinitions.Four;
                NIPRL = BitConverter.ToInt32(headerAreaBytes, pos);
                pos += CoreDefinitions.Four;
                NIPREA = BitConverter.ToInt32(headerAreaBytes, pos);
                pos += CoreDefinitions.Four;
                // MRC is 64 bits here and spans two words, which is why Write labels it fields
                // 5-6.
                MRC = BitConverter.ToInt64(headerAreaBytes, pos);
                HighestAddressInFileContainingValidData = StaticHelper.GetConvertedAddress(MRC);
                pos += CoreDefinitions.Eight;
                NotUsed2 = BitConverter.ToInt32(headerAreaBytes, pos);
                pos += CoreDefinitions.Four;
            }
            else if (NFIELD == 3)
            {
                // The short layout holds MRC as a single 32-bit word, followed by NIPREA.
                MRC = BitConverter.ToInt32(headerAreaBytes, pos); // interpreted as Int32
                HighestAddressInFileContainingValidData = StaticHelper.GetConvertedAddress(MRC);
                pos += CoreDefinitions.Four;
                NIPREA = BitConverter.ToInt32(headerAreaBytes, pos);
                pos += CoreDefinitions.Four;
            }
            else
                throw new ArgumentException("NorsamHeader.Create -- Unknown NFIELD = " + NFIELD.ToString(CultureInfo.InvariantCulture));
        }
        // Counts from the record's start, so the name area and NFIELD are included.
        NumberOfBytesDecoded = pos - start;
    }

    public void Write(StreamWriter sw)
    {
        sw.WriteLine("    Name=" + Name);
        sw.WriteLine("    1   NFIELD=" + NFIELD.ToString(CultureInfo.InvariantCulture));
        if (NFIELD == CoreDefinitions.SifIextNumberOfFields)
        {
            sw.WriteLine("    2   NotUsed1=" + NotUsed1.ToString(CultureInfo.InvariantCulture));
            sw.WriteLine("    3   NIPRL=" + NIPRL.ToString(CultureInfo.InvariantCulture));
            sw.WriteLine("    4   NIPREA=" + NIPREA.ToString(CultureInfo.InvariantCulture));
            sw.WriteLine($"    5-6 MRC={MRC.ToString(CultureInfo.InvariantCulture)}");
            sw.WriteLine("    7   NotUsed2=" + NotUsed2.ToString(CultureInfo.InvariantCulture));
        }
        else if (NFIELD == 3)
        {
            sw.WriteLine("    2   MRC=" + MRC.ToString(CultureInfo.InvariantCulture));
            sw.WriteLine("    3   NIPREA=" + NIPREA.ToString(CultureInfo.InvariantCulture));
        }

        // The derived address and the decoded size are printed only for the two known layouts.
        if (NFIELD is 3 or CoreDefinitions.SifIextNumberOfFields)
        {
            sw.WriteLine("        HighestAddressInFileContainingValidData=" + HighestAddressInFileContainingValidData.ToString(CultureInfo.InvariantCulture));
            sw.WriteLine("        NumberOfBytesDecoded=" + NumberOfBytesDecoded.ToString(CultureInfo.InvariantCulture));
        }
    }
}
