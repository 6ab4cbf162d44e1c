/*
 * Encodes and decodes an ALLOCATE header block, and tracks where entries go in fixed-size bucket
 * lists in a file. A reader instance is filled by Create from a byte array, which accepts a
 * 21-word form with 64-bit fields or an 11-word form with 32-bit fields. The reader can then dump
 * its fields as text with Write. A writer instance is built from a file position, and
 * GetHeaderData both serializes the fields and advances that position, recording where each
 * pointer field lands in the AddressTo properties. The bucket classes keep a start offset, a
 * capacity and a running entry count, and GetPosition derives the next slot from these.
 */
using System.Globalization;
using System.Text;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.Decoder;

/// <summary>
/// DEFINE ALLOCATE header
/// Programmer's Manual says: The length is fixed to 21 words, 168 bytes.
/// </summary>
public class AllocateHeader : BaseHeader, IAllocateHeader, IHeaderData
{
    /// <summary>Constructor for reader</summary>
    public AllocateHeader() : base("ALLOCATE")
    {
        // A reader writes nothing, so its written size is zero, and every other field keeps its
        // default until Create fills it.
        SizeOfWrittenData = 0;
    }

    /// <summary>Constructor for writer</summary>
    public AllocateHeader(long nextPositionAtSinFile) : base("ALLOCATE")
    {
        // In the 21-word form GetHeaderData serializes every field after NFIELD as an 8-byte
        // value, and most pointer fields start at -1.
        NFIELD = 21;
        IALOP = 2;
        IPFILE = -1;
        IPSL = -1;
        IPSEL = -1;
        IPBEL = -1;
        IPHU = 137438952961;
        IPLU = -1;
        IPAFI = -1;
        NotUsed2 = 0;
        NotUsed3 = 0;
        SizeOfWrittenData = 96; 
        _nextPositionAtSinFile = nextPositionAtSinFile;
    }
    
    /// <summary>
    /// Set by the writer constructor and advanced by GetHeaderData while it records the AddressTo
    /// values, so these two calls share this state.
    /// </summary>
    private long _nextPositionAtSinFile;

    /// <summary>
    /// The AddressTo properties stay zero until GetHeaderData runs; each then holds the file offset
    /// of its matching 8-byte field.
    /// </summary>
    public long AddressToIPSL { get; private set; }

    public long AddressToIPSEL { get; private set; }
    
    public long AddressToIPBEL { get; private set; }
    
    public long AddressToIPHU { get; private set; }
    
   public long AddressToIPLU { get; private set; }
    
    public long AddressToIPAFI { get; private set; }

    public long IALOP { get; set; }
    
    public long IPFILE { get; set; }
    
    public long IPSL { get; set; }
    
    public long IPSEL { get; set; }

    
    
    public long IPBEL { get; set; }
    /// <summary>
    /// The setter is private, so only the writer constructor and Create can change IPHU.
    /// </summary>
    public long IPHU { get; private set; }
    
    public long IPLU { get; set; }
    
    public long IPAFI { get; set; }
    
    public long NotUsed2 { get; private set; }
    
    public long NotUsed3 { get; private set; }

    /// <summary>Number of bytes read in function Create</summary>
    public int NumberOfBytesDecoded { get; private set; }
    
    /// <summary>
    /// Get-only, so whichever constructor ran fixes it: 0 for a reader, 96 for a writer.
    /// </summary>
    public int SizeOfWrittenData { get; }

    public long Address { get; private set; }

    /// <summary>Get a list of header data that will be used when writing the SIN-file.</summary>
    public List<byte> GetHeaderData()
    {
        // Layout is the start bytes, the name padded to 8 ASCII characters, NFIELD as 4 bytes,
        // then ten 8-byte values in field order, all in the machine byte order from BitConverter;
        // it is always the 64-bit form, whatever NFIELD holds.
        var headerData = new List<byte>();
        
        List<byte> startBytes = StaticHelper.GetStartBytes();
        headerData.AddRange(startBytes);
        headerData.AddRange(Encoding.ASCII.GetBytes(Name.PadRight(8)));
        headerData.AddRange(BitConverter.GetBytes(NFIELD));
        
        headerData.AddRange(BitConverter.GetBytes(IALOP));
        headerData.AddRange(BitConverter.GetBytes(IPFILE));
        
        // Skips three 8-byte words before the first recorded address. Example: a writer built with
        // 1000 gets Address and AddressToIPSL 1024, then IPSEL 1032, IPBEL 1040, IPHU 1048, IPLU
        // 1056, IPAFI 1064, and the field ends at 1072.
        _nextPositionAtSinFile += 8 * 3;
        Address = _nextPositionAtSinFile;

        // The byte list and the offset are tracked apart, so whether the bytes are appended before
        // or after the address is taken does not change the result.
        AddressToIPSL = _nextPositionAtSinFile;
        headerData.AddRange(BitConverter.GetBytes(IPSL));
        _nextPositionAtSinFile += 8;
        
        headerData.AddRange(BitConverter.GetBytes(IPSEL));
        AddressToIPSEL = _nextPositionAtSinFile;
        _nextPositionAtSinFile += 8;
        
        headerData.AddRange(BitConverter.GetBytes(IPBEL));
        AddressToIPBEL = _nextPositionAtSinFile;
        _nextPositionAtSinFile += 8;
        
        headerData.AddRange(BitConverter.GetBytes(IPHU));
        AddressToIPHU = _nextPositionAtSinFile;
        _nextPositionAtSinFile += 8;

        headerData.AddRange(BitConverter.GetBytes(IPLU));
        AddressToIPLU = _nextPositionAtSinFile;
        _nextPositionAtSinFile += 8;

        headerData.AddRange(BitConverter.GetBytes(IPAFI));
        AddressToIPAFI = _nextPositionAtSinFile;
        // The offset is never reset, so a second call would record addresses 72 bytes further on;
        // call this once per writer.
        _nextPositionAtSinFile += 8;
        
        headerData.AddRange(BitConverter.GetBytes(NotUsed2));
        headerData.AddRange(BitConverter.GetBytes(NotUsed3));

        return headerData;
    }

    /// <summary>
    /// Create a new ALLOCATE header from a part of headerAreaBytes
    /// </summary>
    /// <param name="headerAreaBytes">Byte array from which the Create will Create a new header</param>
    /// <param name="start">Start index in the header array</param>
    public override void Create(ref byte[] headerAreaBytes, int start)
    {
        var name = CoreDefinitions.GetStringFromByteArray(headerAreaBytes, start, 8);
        
        // Fields start after the 8-byte name.
        var i = start + 8;

        // NFIELD is always read as 4 bytes, before the width of the remaining fields is known.
        NFIELD = BitConverter.ToInt32(headerAreaBytes, i);
        i += 4;
        // A zero or negative NFIELD leaves every other field untouched and consumes only the 12
        // bytes of name and count.
        if (NFIELD > 0)
        {
            // real double length
            if (NFIELD == 21)
            {
                // 21-word form: ten 64-bit values take 80 bytes, which makes 92 bytes in all from
                // start.
                IALOP = BitConverter.ToInt64(headerAreaBytes, i);
                i += 8;
                IPFILE = BitConverter.ToInt64(headerAreaBytes, i);
                i += 8;
                IPSL = BitConverter.ToInt64(headerAreaBytes, i);
                i += 8;
                IPSEL = BitConverter.ToInt64(headerAreaBytes, i);
                i += 8;
                IPBEL = BitConverter.ToInt64(headerAreaBytes, i);
                i += 8;
                IPHU = BitConverter.ToInt64(headerAreaBytes, i);
                i += 8;
                IPLU = BitConverter.ToInt64(headerAreaBytes, i);
                i += 8;
                IPAFI = BitConverter.ToInt64(headerAreaBytes, i);
                i += 8;
                NotUsed2 = BitConverter.ToInt64(headerAreaBytes, i);
                i += 8;
                NotUsed3 = BitConverter.ToInt64(headerAreaBytes, i);
                i += 8;
            }
            
            // not real double length
            else if (NFIELD == 11)
            {
                // 11-word form: ten 32-bit values take 40 bytes and are widened into the long
                // properties, which makes 52 bytes in all.
                IALOP = BitConverter.ToInt32(headerAreaBytes, i);
                i += 4;
                IPFILE = BitConverter.ToInt32(headerAreaBytes, i);
                i += 4;
                IPSL = BitConverter.ToInt32(headerAreaBytes, i);
                i += 4;
                IPSEL = BitConverter.ToInt32(headerAreaBytes, i);
                i += 4;
                IPBEL = BitConverter.ToInt32(headerAreaBytes, i);
                i += 4;
                IPHU = BitConverter.ToInt32(headerAreaBytes, i);
                i += 4;
                IPLU = BitConverter.ToInt32(headerAreaBytes, i);
                i += 4;
                IPAFI = BitConverter.ToInt32(headerAreaBytes, i);
                i += 4;
                NotUsed2 = BitConverter.ToInt32(headerAreaBytes, i);
                i += 4;
                NotUsed3 = BitConverter.ToInt32(headerAreaBytes, i);
                i += 4;
            }

            else
            {
                // Any other positive count is rejected, since the field widths would be unknown.
                throw new ArgumentException("AllocateHeader.Create -- Unknown NFIELD = " + NFIELD.ToString(CultureInfo.InvariantCulture));
            }
        }

        // Counts bytes from start, including the name: 92, 52 or 12 for the three accepted cases.
        NumberOfBytesDecoded = i - start;
    }

    /// <summary>
    /// This hides BaseHeader.Write rather than overriding it, and the base method throws
    /// NotImplementedException, so the dump runs only when the call is bound to AllocateHeader.
    /// </summary>
    public void Write(StreamWriter sw)
    {
        sw.WriteLine("    Name=" + Name);
        
        // Labels are 1-based word numbers: in the 11-word form each field is one word, and in the
        // 21-word form each field after NFIELD takes two.
        if (NFIELD == 11)
        {
            sw.WriteLine("    1   NFIELD=" + NFIELD.ToString(CultureInfo.InvariantCulture));
            sw.WriteLine("    2   IALOP=" + IALOP.ToString(CultureInfo.InvariantCulture));
            sw.WriteLine("    3   NotUsed1=" + IPFILE.ToString(CultureInfo.InvariantCulture));
            sw.WriteLine("    4   IPSL=" + IPSL.ToString(CultureInfo.InvariantCulture));
            sw.WriteLine("    5   IPESL=" + IPSEL.ToString(CultureInfo.InvariantCulture));
            sw.WriteLine("    6   IPBEL=" + IPBEL.ToString(CultureInfo.InvariantCulture));
            sw.WriteLine("    7   IPHU=" + IPHU.ToString(CultureInfo.InvariantCulture));
            sw.WriteLine("    8   IPLU=" + IPLU.ToString(CultureInfo.InvariantCulture));
            sw.WriteLine("    9   IPAFI=" + IPAFI.ToString(CultureInfo.InvariantCulture));
            sw.WriteLine("   10   NotUsed2=" + NotUsed2.ToString(CultureInfo.InvariantCulture));
            sw.WriteLine("   11   NotUsed3=" + NotUsed3.ToString(CultureInfo.InvariantCulture));
        }
        else if (NFIELD == 21)
        {
            sw.WriteLine("    1    NFIELD=" + NFIELD.ToString(CultureInfo.InvariantCulture));
            sw.WriteLine("    2-3  IALOP=" + IALOP.ToString(CultureInfo.InvariantCulture));
            sw.WriteLine("    4-5  NotUsed1=" + IPFILE.ToString(CultureInfo.InvariantCulture));
            sw.WriteLine("    6-7  IPSL=" + IPSL.ToString(CultureInfo.InvariantCulture));
            sw.WriteLine("    8-9  IPESL=" + IPSEL.ToString(CultureInfo.InvariantCulture));
            sw.WriteLine("   10-11 IPBEL=" + IPBEL.ToString(CultureInfo.InvariantCulture));
            sw.WriteLine("   12-13 IPHU=" + IPHU.ToString(CultureInfo.InvariantCulture));
            sw.WriteLine("   14-15 IPLU=" + IPLU.ToString(CultureInfo.InvariantCulture));
            sw.WriteLine("   16-17 IPAFI=" + IPAFI.ToString(CultureInfo.InvariantCulture));
            sw.WriteLine("   18-19 NotUsed2=" + NotUsed2.ToString(CultureInfo.InvariantCulture));
            sw.WriteLine("   20-21 NotUsed3=" + NotUsed3.ToString(CultureInfo.InvariantCulture));
        }
        else
        {
            // For any other count only NFIELD is shown, which matches Create decoding nothing
            // more.
            sw.WriteLine("    1   NFIELD=" + NFIELD.ToString(CultureInfo.InvariantCulture));
        }

        // Written in every case, so the dump of a header never passed to Create shows 0.
        sw.WriteLine("         NumberOfBytesDecoded=" + NumberOfBytesDecoded.ToString(CultureInfo.InvariantCulture));
    }
}

public static class AllocateHeaderFactory
{
    /// <summary>Static function to create the Reader version</summary>
    public static IAllocateHeader CreateReader()
    {
        return new AllocateHeader();
    }
    
    /// <summary>Static function to create the Writer version (and add the part to the backing file)</summary>
    public static IHeaderData CreateWriter(long nextPositionAtSinFile)
    {
        // The given position becomes the base from which GetHeaderData records field addresses.
        return new AllocateHeader(nextPositionAtSinFile);
    }
}

/// <summary>
/// Adds to the base position and count the typed first and last index a bucket covers, and whether
/// an index may repeat.
/// </summary>
public class BucketDefinition<T> : BucketDefinitionBase
{
    /// <summary>
    /// Starts an empty bucket, so the first entry goes at startPositionAtFile.
    /// </summary>
    public BucketDefinition(long startPositionAtFile, int maximalNumberOfEntriesInBucket,
        T firstIndexInBucket, T lastIndexInBucket,
        bool hasRepeatedIndex = false) : base(startPositionAtFile, maximalNumberOfEntriesInBucket)
    {
        FirstIndexInBucket = firstIndexInBucket;
        LastIndexInBucket = lastIndexInBucket;
        HasRepeatedIndex = hasRepeatedIndex;
    }
    
    /// <summary>
    /// Resumes a bucket that already holds entries, so the next entry goes after them.
    /// </summary>
    public BucketDefinition(long startPositionAtFile, int maximalNumberOfEntriesInBucket,
        int currentNumberOfEntriesInBucket,
        T firstIndexInBucket, T lastIndexInBucket,
        bool hasRepeatedIndex = false) : base(startPositionAtFile, maximalNumberOfEntriesInBucket,
        currentNumberOfEntriesInBucket)
    {
        FirstIndexInBucket = firstIndexInBucket;
        LastIndexInBucket = lastIndexInBucket;
        HasRepeatedIndex = hasRepeatedIndex;
    }

    public T FirstIndexInBucket { get; }
   
    public T LastIndexInBucket { get; }
    
    public bool HasRepeatedIndex { get; }

}

/// <summary>
/// Places fixed-size entries one after another from a start offset; the entry count is the only
/// state that changes.
/// </summary>
public class BucketDefinitionBase
{
    /// <summary>Constructor</summary>
    /// <param name="startPositionAtFile">Position in the INDEX file of the start of the bucket list</param>
    /// <param name="maximalNumberOfEntriesInBucket">Maximal number of entries in the bucket list</param>
    public BucketDefinitionBase(long startPositionAtFile, int maximalNumberOfEntriesInBucket)
    {
        StartPositionAtFile = startPositionAtFile;
        _maximalNumberOfEntriesInBucket = maximalNumberOfEntriesInBucket;
        CurrentNumberOfEntriesInBucket = 0;
    }
    
    /// <summary>Constructor</summary>
    /// <param name="startPositionAtFile">Position in the INDEX file of the start of the bucket list</param>
    /// <param name="maximalNumberOfEntriesInBucket">Maximal number of entries in the bucket list</param>
    /// <param name="currentNumberOfEntriesInBucket">Actual number of entries in the bucket list</param>
    public BucketDefinitionBase(long startPositionAtFile, int maximalNumberOfEntriesInBucket,
        int currentNumberOfEntriesInBucket)
    {
        StartPositionAtFile = startPositionAtFile;
        _maximalNumberOfEntriesInBucket = maximalNumberOfEntriesInBucket;
        CurrentNumberOfEntriesInBucket = currentNumberOfEntriesInBucket;
    }

    public long StartPositionAtFile { get; }

    private readonly int _maximalNumberOfEntriesInBucket;

    public int MaximalNumberOfEntriesInBucket
    {
        get => _maximalNumberOfEntriesInBucket;
        // Assigning compiles but throws at run time, so the capacity is read-only in practice.
        set => throw new NotImplementedException(
            "BucketDefinition.BucketDefinitionBase.MaximalNumberOfEntriesInBucket - no setter available.");
    }

    /// <summary>
    /// The public setter lets a caller set or rewind the count directly, and nothing here checks it
    /// against the maximum.
    /// </summary>
    public int CurrentNumberOfEntriesInBucket { get; set; }

    public long GetPosition(long sizeBucketType)
    {
        // The int count is widened to long before the multiply. Example: start 4096, 3 entries and
        // size 16 give 4096 + 48 = 4144.
        return StartPositionAtFile + CurrentNumberOfEntriesInBucket * sizeBucketType;
    }

    public void IncrementCurrentNumberOfEntriesInBucket()
    {
        // Does not check MaximalNumberOfEntriesInBucket, so callers must stop at capacity
        // themselves.
        CurrentNumberOfEntriesInBucket++;
    }
}
