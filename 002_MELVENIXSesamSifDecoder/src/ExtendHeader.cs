/*
 * Decodes one extended header record from the raw header bytes of a SIN file and prints its fixed
 * fields. Create starts at the record's name and reads NFIELD. When NFIELD is positive, it then
 * reads KMAX, three unused words, a one-word CHARWORD and NFIELD - 6 file-name words, and records
 * how far it got. Write reports only the fixed fields, numbered from 1 as in the record.
 */
using System;
using System.Globalization;
using System.IO;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.Decoder;

public class ExtendHeader : BaseHeader, IExtendHeader
{
    public ExtendHeader() : base(CoreDefinitions.SifHeaderExtend)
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

    public override void Create(ref byte[] headerAreaBytes, int start)
    {
        // Skips the header name area; NFIELD is the first word after it.
        int pos = start + CoreDefinitions.Limit8;

        NFIELD = BitConverter.ToInt32(headerAreaBytes, pos);
        pos += CoreDefinitions.Four;

        // A zero or negative NFIELD leaves every other property at its default and decodes nothing
        // beyond NFIELD.
        if (NFIELD > CoreDefinitions.Zero)
        {
            // NFIELD counts itself, so NFIELD - 1 words must still fit in the buffer; the product
            // is taken as long so a huge NFIELD cannot overflow. Example: NFIELD 8 needs 7 more
            // words, 2 of them holding the name.
            if (NFIELD < 6 || ((long)NFIELD - 1) * CoreDefinitions.Four > headerAreaBytes.Length - pos)
                throw new ArgumentException("ExtendHeader.Create -- Invalid NFIELD = " + NFIELD.ToString(CultureInfo.InvariantCulture));
            KMAX = BitConverter.ToInt32(headerAreaBytes, pos);
            pos += CoreDefinitions.Four;
            NotUsed1 = BitConverter.ToInt32(headerAreaBytes, pos);
            pos += CoreDefinitions.Four;
            NotUsed2 = BitConverter.ToInt32(headerAreaBytes, pos);
            pos += CoreDefinitions.Four;
            NotUsed3 = BitConverter.ToInt32(headerAreaBytes, pos);
            pos += CoreDefinitions.Four;
            CHARWORD = string.Empty;
            for (int i = pos; i < pos + CoreDefinitions.Four; i++)
                CHARWORD += Convert.ToChar(headerAreaBytes[i]);
            pos += CoreDefinitions.Four;
            // The name words are read twice, as characters here and as integers below; pos only
            // moves in the integer loop, so both reads cover the same bytes.
            FileNameString = string.Empty;
            for (int i = pos; i < pos + ((NFIELD - 6) * CoreDefinitions.Four); i++)
                FileNameString += Convert.ToChar(headerAreaBytes[i]);
            FILENAME = new int[NFIELD - 6];
            for (int i = 0; i < (NFIELD - 6); i++)
            {
                FILENAME[i] = BitConverter.ToInt32(headerAreaBytes, pos);
                pos += CoreDefinitions.Four;
            }
            FileNameAsStringFromInt = string.Empty;
            // Rebuilds the name from the integers' bytes, in the byte order BitConverter uses on
            // this machine.
            foreach (int i in FILENAME)
                foreach (byte b in BitConverter.GetBytes(i))
                    FileNameAsStringFromInt += Convert.ToChar(b);
        }
        // Counts from the record's start, so the name area, NFIELD and every field read are
        // included.
        NumberOfBytesDecoded = pos - start;
    }

    public void Write(StreamWriter sw)
    {
        sw.WriteLine("    Name=" + Name);
        sw.WriteLine("    1   NFIELD=" + NFIELD.ToString(CultureInfo.InvariantCulture));
        if (NFIELD > CoreDefinitions.Zero)
        {
            sw.WriteLine("    2   KMAX=" + KMAX.ToString(CultureInfo.InvariantCulture));
            sw.WriteLine("    3   NotUsed1=" + NotUsed1.ToString(CultureInfo.InvariantCulture));
            sw.WriteLine("    4   NotUsed2=" + NotUsed2.ToString(CultureInfo.InvariantCulture));
            sw.WriteLine("    5   NotUsed3=" + NotUsed3.ToString(CultureInfo.InvariantCulture));
        }
    }
}
