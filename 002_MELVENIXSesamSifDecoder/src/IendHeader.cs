/*
 * Represents the IEND record that closes the header area. As a writer it carries NFIELD 5, and
 * GetHeaderData emits the start bytes, the padded name, NFIELD and four zero words. As a reader,
 * Create decodes NFIELD and the four unused words from the header bytes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.Decoder;

public class IendHeader : BaseHeader, IIendHeader
{
    /// <summary>
    /// readWrite 0, the default, builds a reader with nothing to write. Any other value sizes the
    /// written record as NFIELD + 3 words, the formula FileNameHeader also uses.
    /// </summary>
    public IendHeader(int readWrite = 0) : base(CoreDefinitions.SifHeaderIend)
    {
        NFIELD = 5;
        SizeOfWrittenData = readWrite == CoreDefinitions.Zero ? 0 :
            (NFIELD + 3) * CoreDefinitions.Four;
        Address = 0;
    }

    public List<byte> GetHeaderData()
    {
        List<byte> listOfHeaderData = new List<byte>();
        List<byte> startBytes = StaticHelper.GetStartBytes();
        listOfHeaderData.AddRange(startBytes);
        listOfHeaderData.AddRange(Encoding.ASCII.GetBytes(Name.PadRight(CoreDefinitions.Eight)));
        List<byte> nfield = BitConverter.GetBytes(NFIELD).ToList();
        // The same zero word is added four times to fill the unused fields.
        List<byte> notUsed = BitConverter.GetBytes(0).ToList();
        listOfHeaderData.AddRange(nfield);
        listOfHeaderData.AddRange(notUsed);
        listOfHeaderData.AddRange(notUsed);
        listOfHeaderData.AddRange(notUsed);
        listOfHeaderData.AddRange(notUsed);

        return listOfHeaderData;
    }

    public long NotUsed1 { get; private set; }
    public long NotUsed2 { get; private set; }
    public long NotUsed3 { get; private set; }
    public long NotUsed4 { get; private set; }
    public int NumberOfBytesDecoded { get; private set; }
    public int SizeOfWrittenData { get; }
    public long Address { get; }

    public override void Create(ref byte[] headerAreaBytes, int start)
    {
        int pos = start + CoreDefinitions.Limit8;

        NFIELD = BitConverter.ToInt32(headerAreaBytes, pos);
        pos += CoreDefinitions.Four;

        // Any NFIELD above one reads exactly four words, whatever its value; one or less reads
        // nothing more. There is no length check, so a buffer that ends early makes BitConverter
        // throw.
        if (NFIELD > CoreDefinitions.One)
        {
            NotUsed1 = BitConverter.ToInt32(headerAreaBytes, pos);
            pos += CoreDefinitions.Four;
            NotUsed2 = BitConverter.ToInt32(headerAreaBytes, pos);
            pos += CoreDefinitions.Four;
            NotUsed3 = BitConverter.ToInt32(headerAreaBytes, pos);
            pos += CoreDefinitions.Four;
            NotUsed4 = BitConverter.ToInt32(headerAreaBytes, pos);
            pos += CoreDefinitions.Four;
        }
        // Includes the name area and NFIELD, as in the other headers.
        NumberOfBytesDecoded = pos - start;
    }

    public void Write(StreamWriter sw)
    {
        sw.WriteLine("    Name=" + Name);
        sw.WriteLine("    1   NFIELD=" + NFIELD.ToString(CultureInfo.InvariantCulture));
        if (NFIELD > CoreDefinitions.One)
        {
            sw.WriteLine("    2   NotUsed1=" + NotUsed1.ToString(CultureInfo.InvariantCulture));
            sw.WriteLine("    3   NotUsed2=" + NotUsed2.ToString(CultureInfo.InvariantCulture));
            sw.WriteLine("    4   NotUsed3=" + NotUsed3.ToString(CultureInfo.InvariantCulture));
            sw.WriteLine("    5   NotUsed4=" + NotUsed4.ToString(CultureInfo.InvariantCulture));
        }
    }
}
