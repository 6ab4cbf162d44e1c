/*
 * Represents the header of one data group in a sin file, and builds it in one of two ways. The
 * (name, lookup) constructor prepares a header for writing: it takes the type, reference count and
 * field count from the name, UpdateAssignedDimension raises the assigned sizes as records are
 * added, and GetHeaderData then turns everything into bytes. The (buffer, nspi) constructor
 * decodes an existing header in 8-byte or 4-byte words and fills AssignedDimension and
 * AllocatedDimension, either from extra dimension fields or by unpacking a combined count. Type
 * codes 0, 20 and 40 are non-indexed tables with a single count pair; every other code uses up to
 * three index dimensions.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.Decoder;

using System.Text;

/// <summary>
///     Table found at the beginning of a data group in the sin file.
///     Decodes the table to get a list on where the records are located.
/// </summary>
public class DataGroupTable : IDataGroupTable, IHeaderData
{
    /// <summary>
    /// Read offset into the header buffer on the decode path. Each field read advances it, and its
    /// final value becomes NumberOfBytesDecoded.
    /// </summary>
    private int _nextPosition;

    // Store the _dataGroupTableAddress in RawDataGroupTableAddress as byte[8] and encode it when written to file;
    // this is to avoid having to decode it when it comes from the file.
    private readonly IDataTypeTableLookUp<int> _dataGroupTableLookUp;
    /// <summary>
    /// Decoded file position of the address table. The DataGroupTableAddress property keeps it in
    /// step with RawDataGroupTableAddress.
    /// </summary>
    private long _dataGroupTableAddress;
    /// <summary>
    /// Highest index seen per dimension through UpdateAssignedDimension.
    /// AddDimensionsForIndexedTypes writes these as the assigned half of each dimension pair.
    /// </summary>
    private int _firstAssignedIndex;
    private int _secndAssignedIndex;
    private int _thirdAssignedIndex;

    /// <summary>
    /// Word-size selector for decoding: 2 reads 8-byte fields and 1 reads 4-byte fields; any other
    /// value makes Create throw. Only the buffer constructor sets it.
    /// </summary>
    private int NSPI { get; }

    /// <summary>
    /// Write-side constructor. The type code, record type and reference count all come from the
    /// name, so the name must be one that CoreDefinitions knows. The lookup supplies the counts and
    /// index ranges used for the sizes.
    /// </summary>
    public DataGroupTable(string dataGroupName, IDataTypeTableLookUp<int> tableLookUp)
    {
        DataGroupName = dataGroupName;
        DataGroupTableTypeDefinitionCode = (int)CoreDefinitions.GetSinDataTypeDefinitionCode(dataGroupName);
        DataGroupTypeCode = DataGroupTableTypeDecoder.GetIrec(DataGroupTableTypeDefinitionCode);
        NumberOfReferences = DataGroupTableTypeDecoder.GetNref(DataGroupTableTypeDefinitionCode);
        _dataGroupTableAddress = 0;
        RawDataGroupTableAddress = 0;
        _dataGroupTableLookUp = tableLookUp;

        // Codes 0, 20 and 40 get the fixed five-field layout. Other codes derive their field count
        // from the number of references.
        switch (DataGroupTableTypeDefinitionCode)
        {
            case 0:
            case 20:
            case 40:
                AssignNonIndexDimensionalData();
                break;
            default:
                AssignIndexDimensionalData();
                break;
        }

        // Provisional size until GetHeaderData overwrites it with the real byte count. Each
        // dimension pair adds 16 bytes, which is why 7 and 9 fields sit 16 and 32 bytes above the
        // 5-field value.
        SizeOfWrittenData = NumberOfFields switch
        {
            7 => 80,
            9 => 96,
            _ => 64
        };

        _firstAssignedIndex = 0;
        _secndAssignedIndex = 0;
        _thirdAssignedIndex = 0;
    }

    // Generate write object

    public List<byte> GetHeaderData()
    {
        // Fields are appended in a fixed order that the decoder reads back: start bytes, the name
        // padded to 8 ASCII characters, three zero slots, the 8-byte field count, type code and
        // raw address, then the dimension pairs.
        var tableHeader = new List<byte>();

        //Start-point of header
        var startBytes = StaticHelper.GetStartBytes();
        tableHeader.AddRange(startBytes);

        // "A8",name is A8 - compatible with SifReaderLib object name
        tableHeader.AddRange(Encoding.ASCII.GetBytes(DataGroupName.PadRight(8)));

        // BitConverter.GetBytes(0) uses the int overload, so each of these three slots is 4 bytes
        // wide, unlike the 8-byte long fields that follow.
        var tempBytes = BitConverter.GetBytes(0);
        tableHeader.AddRange(tempBytes);
        tableHeader.AddRange(tempBytes);
        tableHeader.AddRange(tempBytes);

        // Number of fundamental dimensions needed.
        tableHeader.AddRange(BitConverter.GetBytes(NumberOfFields));

        // The Type for the "TEMP" = 0
        tableHeader.AddRange(BitConverter.GetBytes(DataGroupTableTypeDefinitionCode));

        //Size allocated for data group location - initialised to 0, updated after data is written
        tableHeader.AddRange(BitConverter.GetBytes(RawDataGroupTableAddress));

        Address = 0;

        switch (DataGroupTableTypeDefinitionCode)
        {
            case 0:
            case 20:
            case 40:
                AddDimensionsForNonIndexedTypes(tableHeader);
                break;
            default:
                AddDimensionsForIndexedTypes(tableHeader);
                break;
        }

        // Replaces the constructor's estimate with the exact length, so callers that read
        // SizeOfWrittenData after this call see what was actually produced.
        SizeOfWrittenData = tableHeader.Count;

        return tableHeader;
    }

    public int SizeOfWrittenData { get; private set; }

    public long Address { get; private set; }

    public IDataGroupTableDimension AllocatedDimension { get; set; }
    public IDataGroupTableDimension AssignedDimension { get; private set; }

    // DataGroupName could be 11 bytes according to the specification,
    // but 8 bytes seems to be common used in sin-files.
    public string DataGroupName { get; }

    // Raw address needed by CompareToOriginal testing
    public long DataGroupTableAddress
    {
        get => _dataGroupTableAddress;
        // Setting the decoded address re-encodes RawDataGroupTableAddress with
        // GetConvertedAddress2Inverse, so the next GetHeaderData writes the new value. The decode
        // path goes the other way with GetConvertedAddress2.
        set
        {
            _dataGroupTableAddress = value;
            RawDataGroupTableAddress = StaticHelper.GetConvertedAddress2Inverse(_dataGroupTableAddress);
        }
    }

    public long DataGroupTableTypeDefinitionCode { get; private set; }
    public long DataGroupTypeCode { get; private set; }
    public int NumberOfBytesDecoded { get; private set; }
    public long NumberOfFields { get; private set; }
    public long RawDataGroupTableAddress { get; private set; }
    public long NumberOfDataGroups { get; private set; }

    /// <summary>
    /// Call once per record written, passing the record's index values. The header only shows these
    /// counts when GetHeaderData runs afterwards. Non-indexed types count the calls; indexed types
    /// keep the maximum index per dimension.
    /// </summary>
    public void UpdateAssignedDimension(int[] indexInfo)
    {
        switch (DataGroupTableTypeDefinitionCode)
        {
            case 0:
            case 20:
            case 40:
                UpdateDimensionsForNonIndexedTypes(indexInfo);
                break;
            default:
                UpdateDimensionsForIndexedTypes(indexInfo);
                break;
        }
    }

    private long NumberOfReferences { get; }

    private long DimensionsOfTableAllocated { get; set; }

    private long DimensionsOfTableAssigned { get; set; }

    private void AssignNonIndexDimensionalData()
    {
        // Gives one count pair beyond the base fields. Because the value is above 4,
        // AddDimensionsForNonIndexedTypes writes the assigned and allocated counts.
        NumberOfFields = 5; //4 + 1
        NumberOfDataGroups = _dataGroupTableLookUp.Count;

        // will be corrected when header is reopened for update
        DimensionsOfTableAssigned = _dataGroupTableLookUp.AssignedCount;
        DimensionsOfTableAllocated = _dataGroupTableLookUp.Count;
    }

    private void AssignIndexDimensionalData()
    {
        // Each reference adds an assigned/allocated pair: 1 reference gives 5 fields, 2 give 7 and
        // 3 give 9. These match the >4, >6 and >8 checks in AddDimensionsForIndexedTypes.
        NumberOfFields = 3 + NumberOfReferences * 2;

        // Capacity is the product of the index ranges. With FirstIndex 10 and the other two 0,
        // GetPositiveIndex turns the zeros into 1, so the result is 10 rather than 0.
        NumberOfDataGroups = GetPositiveIndex(_dataGroupTableLookUp.FirstIndex) *
                             GetPositiveIndex(_dataGroupTableLookUp.SecndIndex) *
                             GetPositiveIndex(_dataGroupTableLookUp.ThirdIndex);

        // will be corrected when header is reopened for update
        DimensionsOfTableAssigned = _dataGroupTableLookUp.Count;
        DimensionsOfTableAllocated = NumberOfDataGroups;
    }

    private static long GetPositiveIndex(long idx)
    {
        return idx <= 0 ? 1 : idx;
    }

    private void UpdateDimensionsForNonIndexedTypes(int[] indexInfo)
    {
        if (NumberOfFields > 4)
            DimensionsOfTableAssigned++;
    }

    private void UpdateDimensionsForIndexedTypes(int[] indexInfo)
    {
        // A dimension is tracked only when the field count has room for its pair. indexInfo must
        // hold at least as many entries as the dimensions in use.
        if (NumberOfFields > 4)
            _firstAssignedIndex = Math.Max(_firstAssignedIndex, indexInfo[0]);
        if (NumberOfFields > 6)
            _secndAssignedIndex = Math.Max(_secndAssignedIndex, indexInfo[1]);
        if (NumberOfFields > 8)
            _thirdAssignedIndex = Math.Max(_thirdAssignedIndex, indexInfo[2]);
    }

    private void AddDimensionsForNonIndexedTypes(List<byte> list)
    {
        if (NumberOfFields > 4)
        {
            list.AddRange(BitConverter.GetBytes(DimensionsOfTableAssigned));
            list.AddRange(BitConverter.GetBytes(DimensionsOfTableAllocated));
        }
    }

    /// <summary>
    /// Writes assigned then allocated for each dimension, each widened to 8 bytes. The allocated
    /// side comes straight from the lookup's index range, not from NumberOfDataGroups.
    /// </summary>
    private void AddDimensionsForIndexedTypes(List<byte> list)
    {
        if (NumberOfFields > 4)
        {
            list.AddRange(BitConverter.GetBytes((long)_firstAssignedIndex));
            list.AddRange(BitConverter.GetBytes((long)_dataGroupTableLookUp.FirstIndex));
        }

        if (NumberOfFields > 6)
        {
            list.AddRange(BitConverter.GetBytes((long)_secndAssignedIndex));
            list.AddRange(BitConverter.GetBytes((long)_dataGroupTableLookUp.SecndIndex));
        }

        if (NumberOfFields > 8)
        {
            list.AddRange(BitConverter.GetBytes((long)_thirdAssignedIndex));
            list.AddRange(BitConverter.GetBytes((long)_dataGroupTableLookUp.ThirdIndex));
        }
    }

    /// <summary>
    /// Read-side constructor. The name is taken from 8 bytes starting at offset 4 of the buffer.
    /// NumberOfDataGroups is set to -1 and is not read from the buffer.
    /// </summary>
    public DataGroupTable(ref byte[] buffer, int nspi)
    {
        NSPI = nspi;
        DataGroupName = CoreDefinitions.GetStringFromByteArray(buffer, 4, 8);
        NumberOfDataGroups = -1;
        Create(buffer);
    }

    private void Create(byte[] buffer)
    {
        // Decoding starts after three words in either width: 24 bytes for 8-byte words, 12 bytes
        // for 4-byte words.
        switch (NSPI)
        {
            case 2:
                _nextPosition = 6 * 4; //24;
                Create64(buffer);
                break;
            case 1:
                _nextPosition = 3 * 4;
                Create32(buffer);
                break;
            default:
                var err = $@"DataGroupTable.Create -- Unknown NSPI = {NSPI.ToString(CultureInfo.InvariantCulture)}";
                throw new ArgumentException(err);
        }

        // Total header length consumed, including any dimension fields read by DimensionsGiven64
        // or DimensionsGiven32.
        NumberOfBytesDecoded = _nextPosition;
    }

    private void Create64(byte[] buffer)
    {
        // Five fixed fields follow in this order: field count, type code, raw table address,
        // assigned count and allocated count.
        NumberOfFields = BitConverter.ToInt64(buffer, _nextPosition);
        _nextPosition += 8;

        DataGroupTableTypeDefinitionCode = BitConverter.ToInt64(buffer, _nextPosition);
        _nextPosition += 8;

        var dataGroupTableTypeDecoder = new DataGroupTableTypeDecoder(DataGroupTableTypeDefinitionCode);
        DataGroupTypeCode = dataGroupTableTypeDecoder.Irec;

        RawDataGroupTableAddress = BitConverter.ToInt64(buffer, _nextPosition);
        // The buffer holds an encoded address, and GetConvertedAddress2 turns it into the stream
        // position that DataGroupTableArray seeks to.
        _dataGroupTableAddress = StaticHelper.GetConvertedAddress2(RawDataGroupTableAddress);
        _nextPosition += 8;

        DimensionsOfTableAssigned = BitConverter.ToInt64(buffer, _nextPosition);
        _nextPosition += 8;

        DimensionsOfTableAllocated = BitConverter.ToInt64(buffer, _nextPosition);
        _nextPosition += 8;

        SetDimensions(buffer, dataGroupTableTypeDecoder);
    }

    private void Create32(byte[] buffer)
    {
        NumberOfFields = BitConverter.ToInt32(buffer, _nextPosition);
        _nextPosition += 4;

        DataGroupTableTypeDefinitionCode = BitConverter.ToInt32(buffer, _nextPosition);
        _nextPosition += 4;

        var dataGroupTableTypeDecoder = new DataGroupTableTypeDecoder(DataGroupTableTypeDefinitionCode);
        DataGroupTypeCode = dataGroupTableTypeDecoder.Irec;

        RawDataGroupTableAddress = BitConverter.ToInt32(buffer, _nextPosition);
        _dataGroupTableAddress = StaticHelper.GetConvertedAddress2(RawDataGroupTableAddress);
        _nextPosition += 4;

        DimensionsOfTableAssigned = BitConverter.ToInt32(buffer, _nextPosition);
        _nextPosition += 4;

        DimensionsOfTableAllocated = BitConverter.ToInt32(buffer, _nextPosition);
        _nextPosition += 4;

        SetDimensions(buffer, dataGroupTableTypeDecoder);
    }

    /// <summary>
    /// Both dimension objects are created fresh here. With more than 4 fields and 0 or 1
    /// references, the first dimension is given directly. With 2 or 3 references, extra pairs are
    /// read only if the field count exceeds 5 or 7; otherwise the combined counts are unpacked. A
    /// reference count above 3 leaves both dimensions at zero.
    /// </summary>
    private void SetDimensions(byte[] buffer, DataGroupTableTypeDecoder dataGroupTableTypeDecoder)
    {
        AllocatedDimension = new DataGroupTableDimension();
        AssignedDimension = new DataGroupTableDimension();
        if (NumberOfFields > 4)
        {
            switch (dataGroupTableTypeDecoder.Nref)
            {
                case 0:
                case 1:
                    DimensionsGiven(ref buffer);
                    break;
                case 2:
                    SetDimensions(buffer, dataGroupTableTypeDecoder, 5);
                    break;
                case 3:
                    SetDimensions(buffer, dataGroupTableTypeDecoder, 7);
                    break;
                default:
                    return;
            }
        }
        else
        {
            // Headers with 4 or fewer fields carry only the combined counts, so every dimension is
            // unpacked from them.
            AllocatedDimension.DimensionsToBeDecoded(DimensionsOfTableAllocated, (int)dataGroupTableTypeDecoder.Nref);
            AssignedDimension.DimensionsToBeDecoded(DimensionsOfTableAssigned, (int)dataGroupTableTypeDecoder.Nref);
        }
    }

    private void SetDimensions(byte[] buffer, DataGroupTableTypeDecoder dataGroupTableTypeDecoder,
        int numberOfFieldsNeeded)
    {
        if (NumberOfFields > numberOfFieldsNeeded)
            DimensionsGiven(ref buffer);
        else
        {
            AllocatedDimension.DimensionsToBeDecoded(DimensionsOfTableAllocated, (int)dataGroupTableTypeDecoder.Nref);
            AssignedDimension.DimensionsToBeDecoded(DimensionsOfTableAssigned, (int)dataGroupTableTypeDecoder.Nref);
        }
    }

    private void DimensionsGiven(ref byte[] buffer)
    {
        if (NSPI == 2)
            DimensionsGiven64(ref buffer);
        else
            DimensionsGiven32(ref buffer);
    }

    /// <summary>
    /// The first dimension reuses the counts Create64 already read. A second pair follows only when
    /// the field count exceeds 5, and a third only when it exceeds 7; each pair is read assigned
    /// before allocated.
    /// </summary>
    private void DimensionsGiven64(ref byte[] buffer)
    {
        AssignedDimension.First = DimensionsOfTableAssigned;
        AllocatedDimension.First = DimensionsOfTableAllocated;
        if (NumberOfFields <= 5) return;

        AssignedDimension.Second = BitConverter.ToInt64(buffer, _nextPosition);
        _nextPosition += 8;

        AllocatedDimension.Second = BitConverter.ToInt64(buffer, _nextPosition);
        _nextPosition += 8;
        if (NumberOfFields <= 7) return;

        AssignedDimension.Third = BitConverter.ToInt64(buffer, _nextPosition);
        _nextPosition += 8;

        AllocatedDimension.Third = BitConverter.ToInt64(buffer, _nextPosition);
        _nextPosition += 8;
    }

    /// <summary>
    /// Same layout as DimensionsGiven64, but in 4-byte words.
    /// </summary>
    private void DimensionsGiven32(ref byte[] buffer)
    {
        AssignedDimension.First = DimensionsOfTableAssigned;
        AllocatedDimension.First = DimensionsOfTableAllocated;
        if (NumberOfFields <= 5) return;

        AssignedDimension.Second = BitConverter.ToInt32(buffer, _nextPosition);
        _nextPosition += 4;

        AllocatedDimension.Second = BitConverter.ToInt32(buffer, _nextPosition);
        _nextPosition += 4;
        if (NumberOfFields <= 7) return;

        AssignedDimension.Third = BitConverter.ToInt32(buffer, _nextPosition);
        _nextPosition += 4;

        AllocatedDimension.Third = BitConverter.ToInt32(buffer, _nextPosition);
        _nextPosition += 4;
    }
}
