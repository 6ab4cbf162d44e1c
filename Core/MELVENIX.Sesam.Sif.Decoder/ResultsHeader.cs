/*
 * Represents the "RESULTS " header of a superelement in both directions. The byte-array
 * constructor decodes its fields from a header area. The position-based constructor prepares an
 * instance for writing, and GetHeaderData then serializes that instance back into bytes. Both
 * paths use StaticHelper to convert between the stored IPFILE value and the pointer to the
 * superelement's pointer table. Write dumps the fields as text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.Decoder;

public class ResultsHeader : BaseHeader, IResultsHeader, IHeaderData, IResultsAccess
{
    /// <summary>
    /// File position of the next written block. GetHeaderData adds 20 to it on every call and
    /// publishes the result as Address, so repeated calls give different addresses. The decoding
    /// constructor leaves it at zero.
    /// </summary>
    private long _nextPositionAtSinFile;

    /// <summary>
    /// Write-side constructor with a fixed field count and size; IPFILE and Address stay unset
    /// until GetHeaderData runs.
    /// </summary>
    public ResultsHeader(long nextPositionAtSinFile, int iref, long pointerToPointerTableForThisSuperElement) : base("RESULTS ")
    {
        IREF = iref;
        PointerToPointerTableForThisSuperElement = pointerToPointerTableForThisSuperElement;
        NFIELD = 5;
        NSPI = 2;
        SizeOfWrittenData = 32;
        _nextPositionAtSinFile = nextPositionAtSinFile;
    }

    public ResultsHeader(int start, ref byte[] headerAreaBytes, int nspi) : base("RESULTS ")
    {
        NSPI = nspi;
        CoreDefinitions.GetStringFromByteArray(headerAreaBytes, start, 8); //skips name of header
        var offset = start + 8;

        // After the eight-byte name come NFIELD at +8, IREF at +12, the 8-byte IPFILE at +16 and
        // an unused int at +24, so NumberOfBytesDecoded ends as 28.
        NFIELD = BitConverter.ToInt32(headerAreaBytes, offset);
        offset += 4;
        IREF = BitConverter.ToInt32(headerAreaBytes, offset);
        offset += 4;

        IPFILE = BitConverter.ToInt64(headerAreaBytes, offset);
        PointerToPointerTableForThisSuperElement = StaticHelper.GetConvertedAddress(IPFILE);
        offset += 8;

        NotUsed1 = BitConverter.ToInt32(headerAreaBytes, offset);
        offset += 4;

        NumberOfBytesDecoded = offset - start;

        // With NSPI equal to 1, the converted pointer has eight added and is then halved, so 100
        // becomes (100 + 8) / 2 = 54. Any other NSPI keeps it as converted.
        if (NSPI == 1)
        {
            PointerToPointerTableForThisSuperElement = (PointerToPointerTableForThisSuperElement + 4 + 4) / 2;
        }

        //We know that every SuperElement has this node just after at "root" level
        SuperElementReferenceForThisSuperElement = IREF;

        //Only relevant for export of SIN-files - we write backwards so we do not need to update any pointers
        SizeOfWrittenData = 0;
    }

    private int NSPI { get; }
    public int IREF { get; }
    public long IPFILE { get; set; }
    public int NotUsed1 { get; }
    public long PointerToPointerTableForThisSuperElement { get; set; }
    public int SuperElementReferenceForThisSuperElement { get; }
    public int NumberOfBytesDecoded { get; }

    public int SizeOfWrittenData { get; }

    public long Address { get; private set; }

    /// <summary>
    /// Emits start bytes, the padded name, NFIELD, IREF, IPFILE and a zero int; the stored NotUsed1
    /// is not written. IPFILE is recomputed from the pointer through the inverse conversion,
    /// overwriting any decoded value.
    /// </summary>
    public List<byte> GetHeaderData()
    {
        var bheaderAreaBytesBack = new List<byte>();

        var startBytes = StaticHelper.GetStartBytes();
        bheaderAreaBytesBack.AddRange(startBytes);

        bheaderAreaBytesBack.AddRange(Encoding.ASCII.GetBytes(Name.PadRight(8)));
        bheaderAreaBytesBack.AddRange(BitConverter.GetBytes(NFIELD));
        bheaderAreaBytesBack.AddRange(BitConverter.GetBytes(IREF));
        _nextPositionAtSinFile += 8 + 12;

        Address = _nextPositionAtSinFile;
        IPFILE = StaticHelper.GetValidConvertedAddressInverse(PointerToPointerTableForThisSuperElement,
                        "ResultsHeader.GetHeaderData - IPFILE", nameof(PointerToPointerTableForThisSuperElement));
        bheaderAreaBytesBack.AddRange(BitConverter.GetBytes(IPFILE));

        var bnotUsed1 = BitConverter.GetBytes(0);
        bheaderAreaBytesBack.AddRange(bnotUsed1);

        return bheaderAreaBytesBack;
    }

    /// <summary>
    /// Instances come only from the constructors, so Create always throws.
    /// </summary>
    public override void Create(ref byte[] bheaderAreaBytes, int start)
    {
        throw new NotImplementedException("ResultsHeader.Create -- This action is wrong -- Create is invoked due to an error.");
    }

    /// <summary>
    /// The numbers give word positions; IPFILE spans words 3 and 4 because it is eight bytes.
    /// </summary>
    public void Write(StreamWriter sw)
    {
        sw.WriteLine("    Name=" + Name);
        sw.WriteLine("    1   NFIELD=" + NFIELD.ToString(CultureInfo.InvariantCulture));
        sw.WriteLine("    2   IREF=" + IREF.ToString(CultureInfo.InvariantCulture));
        sw.WriteLine("    3-4 IPFILE=" + IPFILE.ToString(CultureInfo.InvariantCulture));
        sw.WriteLine("    5   NotUsed1=" + NotUsed1.ToString(CultureInfo.InvariantCulture));

        sw.WriteLine("        PointerToPointerTableForThisSuperElement=" +
                     PointerToPointerTableForThisSuperElement.ToString(CultureInfo.InvariantCulture));
        sw.WriteLine("        NumberOfBytesDecoded=" + NumberOfBytesDecoded.ToString(CultureInfo.InvariantCulture));
        sw.WriteLine("        NSPI=" + NSPI.ToString(CultureInfo.InvariantCulture));
    }
}
