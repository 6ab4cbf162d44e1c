/*
 * Reads and writes the file-name header record of a SIN file. The parameterless constructor makes
 * a reader, whose Create decodes NFIELD, a CHARWORD and the name words from the header bytes. The
 * second constructor makes a writer: it pads the name and derives NFIELD and SizeOfWrittenData,
 * and GetHeaderData then lays the record out as bytes for a header writer. Write prints the
 * decoded fields.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.Decoder;

public class FileNameHeader : BaseHeader, IFileNameHeader
{
    public FileNameHeader() : base(CoreDefinitions.SifHeaderFilename)
    {
        // A reader has nothing to write, so its written size is zero.
        SizeOfWrittenData = 0;
    }

    public FileNameHeader(long nextPositionAtSinFile, string fileName) : base(CoreDefinitions.SifHeaderFilename)
    {
        // The name is padded with spaces up to the next multiple of 4.
        int modulo = fileName.Length % CoreDefinitions.Four;
        // The outer modulo leaves a name whose length is already a whole number of words unpadded,
        // instead of adding a full word of spaces.
        FileNameString = fileName.PadRight(fileName.Length + (CoreDefinitions.Four - modulo) % CoreDefinitions.Four);
        // NFIELD counts itself, CHARWORD and the name words, as Create reads it. Example: a name of
        // 8 characters gives NFIELD 4 and 28 bytes of written data.
        NFIELD = 2 + (FileNameString.Length/CoreDefinitions.Four);
        SizeOfWrittenData = (NFIELD + 3) * CoreDefinitions.Four;
    }

    public string CHARWORD { get; private set; }
    public int[] FILENAME { get; private set; }
    public string FileNameString { get; private set; }
    public int NumberOfBytesDecoded { get; private set; }
    public int SizeOfWrittenData { get; }
    public long Address { get; set; }
    
    public List<byte> GetHeaderData()
    {
        List<byte> listOfHeaderData = new List<byte>();
        List<byte> startBytes = StaticHelper.GetStartBytes();
        listOfHeaderData.AddRange(startBytes);
        // The name is padded to CoreDefinitions.Eight ASCII characters to fill the name area.
        listOfHeaderData.AddRange(Encoding.ASCII.GetBytes(Name.PadRight(CoreDefinitions.Eight)));
        listOfHeaderData.AddRange(BitConverter.GetBytes(NFIELD));
        // CHARWORD is written as one word of spaces.
        listOfHeaderData.AddRange(Encoding.ASCII.GetBytes(string.Empty.PadRight(CoreDefinitions.Four)));
        List<byte> fileNameAsBytes = new List<byte>();
        string s = FileNameString;
        // Each character becomes one byte, and a character above 255 makes Convert.ToByte throw;
        // the constructor has already made the name fill whole words.
        foreach (char t in s)
            fileNameAsBytes.Add(Convert.ToByte(t));
        listOfHeaderData.AddRange(fileNameAsBytes);

        return listOfHeaderData;
    }

    public override void Create(ref byte[] headerAreaBytes, int start)
    {
        int pos = start + CoreDefinitions.Limit8;

        NFIELD = BitConverter.ToInt32(headerAreaBytes, pos);
        pos += CoreDefinitions.Four;

        if (NFIELD > CoreDefinitions.Zero)
        {
            // NFIELD counts itself and CHARWORD, so it must be at least 2, and NFIELD - 1 words
            // must fit after it; the check uses long to avoid overflow. Example: NFIELD 5 leaves 3
            // name words.
            if (NFIELD < 2 || ((long)NFIELD - 1) * CoreDefinitions.Four > headerAreaBytes.Length - pos)
                throw new ArgumentException("FileNameHeader.Create -- Invalid NFIELD = " + NFIELD.ToString(CultureInfo.InvariantCulture));
            CHARWORD = CoreDefinitions.GetStringFromByteArray(headerAreaBytes, pos, CoreDefinitions.Four);
            pos += CoreDefinitions.Four;
            // This string read and the integer read below both start at pos; pos is passed by
            // reference only to the integer read, so NumberOfBytesDecoded reflects wherever that
            // call leaves it.
            FileNameString = CoreDefinitions.GetStringFromByteArray(headerAreaBytes, pos, ((NFIELD - 2) * CoreDefinitions.Four));
            FILENAME = CoreDefinitions.GetIntegerArrayFromBytes(NFIELD - 2, ref headerAreaBytes, ref pos);

        }
        NumberOfBytesDecoded = pos - start;
    }

    public void Write(StreamWriter sw)
    {
        sw.WriteLine("    Name=" + Name);
        sw.WriteLine("    1   NFIELD=" + NFIELD.ToString(CultureInfo.InvariantCulture));
        if (NFIELD > CoreDefinitions.Zero)
        {
            sw.WriteLine("    2   CHARWORD=" + CHARWORD.ToString(CultureInfo.InvariantCulture));
            sw.WriteLine("    3   FileNameString=" + FileNameString.ToString(CultureInfo.InvariantCulture));
            sw.WriteLine("        NumberOfBytesDecoded=" + NumberOfBytesDecoded.ToString(CultureInfo.InvariantCulture));
        }
    }
}
