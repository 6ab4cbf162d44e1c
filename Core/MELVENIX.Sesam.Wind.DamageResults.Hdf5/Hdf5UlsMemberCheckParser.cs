/*
 * Reads member-check rows from an HDF5 file into records, keeping for each row only the largest
 * utilization factor and the name of the field that held it. ParseMemberCheckResults opens the
 * first group and then its first dataset, and BuildLayout maps the dataset's compound type to
 * field offsets. ReadAllRecords then reads the rows in chunks through ReadChunk, which decodes
 * each row in parallel into a shared result array. The layout must be built before any row is
 * read, because the decoders interpret the raw buffer only through its offsets, sizes and classes.
 */
using HDF.PInvoke;
using System.Runtime.InteropServices;

namespace MELVENIX.Sesam.Wind.DamageResults.Hdf5;

internal sealed class Hdf5UlsMemberCheckParser : IUlsHdf5MemberCheckParser
{
    /// <summary>
    /// Rows per read, which caps the unmanaged buffer at this many records. For example, 600,000
    /// rows are read as 250,000, then 250,000, then 100,000.
    /// </summary>
    private const int ChunkRowCount = 250000;
    private const string MemberFieldName = "Member";
    private const string LoadCaseFieldName = "LoadCase";
    private const string RelativePositionFieldName = "relpos";
    private const string PositionIndexFieldName = "ipos";
    /// <summary>
    /// A compound member counts as a utilization factor when its name starts with one of these
    /// prefixes, ignoring case, and its class is floating-point.
    /// </summary>
    private static readonly string[] UtilizationFactorFieldPrefixes =
    [
        "Um",
        "C202"
    ];

    public IReadOnlyList<UlsHdf5MemberCheckRecord> ParseMemberCheckResults(string filePath)
    {
        if (!File.Exists(filePath))
        {
            throw new FileNotFoundException($"HDF5 result file not found: {filePath}", filePath);
        }

        // Handles start at -1 so the finally block can tell which were opened; CloseIfValid skips
        // negative values.
        var fileId = -1L;
        var groupId = -1L;
        var datasetId = -1L;
        var typeId = -1L;
        var fileSpaceId = -1L;

        try
        {
            fileId = H5F.open(filePath, H5F.ACC_RDONLY, H5P.DEFAULT);
            ThrowIfInvalidHandle(fileId, $"Could not open HDF5 file: {filePath}");

            // Neither the group nor the dataset is looked up by a fixed name: at each level the
            // first link found by name-indexed iteration is used.
            var groupName = GetFirstChildName(fileId)
                ?? throw new InvalidDataException($"No group found in HDF5 file: {filePath}");
            groupId = H5G.open(fileId, groupName);
            ThrowIfInvalidHandle(groupId, $"Could not open group '{groupName}' in HDF5 file: {filePath}");

            var datasetName = GetFirstChildName(groupId)
                ?? throw new InvalidDataException($"No dataset found in group '{groupName}' of HDF5 file: {filePath}");
            datasetId = H5D.open(groupId, datasetName);
            ThrowIfInvalidHandle(datasetId, $"Could not open dataset '{datasetName}' in HDF5 file: {filePath}");

            // The dataset's own file type is also passed as the memory type to H5D.read, so the
            // buffer holds records laid out exactly as that type describes and the BuildLayout
            // offsets apply directly.
            typeId = H5D.get_type(datasetId);
            var layout = BuildLayout(typeId, filePath);
            var recordSize = H5T.get_size(typeId).ToInt32();
            fileSpaceId = H5D.get_space(datasetId);
            var totalRows = H5S.get_simple_extent_npoints(fileSpaceId);

            return ReadAllRecords(datasetId, typeId, fileSpaceId, recordSize, totalRows, layout);
        }
        finally
        {
            // Handles are closed in the reverse of the order they were opened in.
            CloseIfValid(H5S.close, fileSpaceId);
            CloseIfValid(H5T.close, typeId);
            CloseIfValid(H5D.close, datasetId);
            CloseIfValid(H5G.close, groupId);
            CloseIfValid(H5F.close, fileId);
        }
    }

    private static UlsHdf5MemberCheckRecord[] ReadAllRecords(
        long datasetId,
        long typeId,
        long spaceId,
        int recordSize,
        long totalRows,
        Hdf5RecordLayout layout)
    {
        // The array is sized up front, and each chunk fills only its own index range.
        var results = new UlsHdf5MemberCheckRecord[totalRows];

        for (var rowOffset = 0L; rowOffset < totalRows; rowOffset += ChunkRowCount)
        {
            // The last chunk may be short; Math.Min clamps it to the rows left.
            var rowsInChunk = (int)Math.Min(ChunkRowCount, totalRows - rowOffset);
            ReadChunk(datasetId, typeId, spaceId, recordSize, rowOffset, rowsInChunk, layout, results);
        }

        return results;
    }

    private static void ReadChunk(
        long datasetId,
        long typeId,
        long fileSpaceId,
        int recordSize,
        long rowOffset,
        int rowsInChunk,
        Hdf5RecordLayout layout,
        UlsHdf5MemberCheckRecord[] results)
    {
        var offset = new ulong[] { (ulong)rowOffset };
        var count = new ulong[] { (ulong)rowsInChunk };
        // SET replaces any earlier selection, so the same file dataspace can be reused for each
        // chunk to select rows rowOffset to rowOffset+rowsInChunk-1.
        H5S.select_hyperslab(fileSpaceId, H5S.seloper_t.SET, offset, null, count, null);

        // A one-dimensional memory space with the same row count matches the selection, so the
        // rows land back to back in the buffer.
        var memorySpaceId = H5S.create_simple(1, count, null);
        // The buffer holds recordSize bytes per row; for example, 250,000 rows of 64 bytes need
        // 16,000,000 bytes.
        var buffer = Marshal.AllocHGlobal(recordSize * rowsInChunk);
        try
        {
            var readStatus = H5D.read(datasetId, typeId, memorySpaceId, fileSpaceId, H5P.DEFAULT, buffer);
            if (readStatus < 0)
            {
                throw new InvalidDataException("Could not read the HDF5 member-check dataset.");
            }

            // Each iteration reads only its own slice of the buffer and writes a distinct result
            // index, so the parallel loop needs no locking.
            Parallel.For(0, rowsInChunk, row =>
            {
                var recordPtr = IntPtr.Add(buffer, row * recordSize);
                results[rowOffset + row] = DecodeRecord(recordPtr, layout);
            });

            // This frees the variable-length strings HDF5 allocated during the read. It must come
            // after decoding, because ReadString dereferences those pointers, and before
            // FreeHGlobal releases the buffer that holds them.
            H5D.vlen_reclaim(typeId, memorySpaceId, H5P.DEFAULT, buffer);
        }
        finally
        {
            Marshal.FreeHGlobal(buffer);
            H5S.close(memorySpaceId);
        }
    }

    private static UlsHdf5MemberCheckRecord DecodeRecord(IntPtr recordPtr, Hdf5RecordLayout layout)
    {
        var member = ReadString(recordPtr, layout.MemberField);
        var loadCase = ReadString(recordPtr, layout.LoadCaseField);
        var relativePosition = ReadNumeric(recordPtr, layout.RelativePositionField);
        var position = ReadNumeric(recordPtr, layout.PositionField);

        // Starting at double.MinValue and requiring a strict greater-than means the earliest field
        // wins ties and NaN is never chosen. For example, 0.8, 0.95, 0.95 gives 0.95 from the
        // second field; if every value is NaN, the result stays double.MinValue with an empty
        // name.
        var maxUtilizationFactor = double.MinValue;
        var maxUtilizationFieldName = string.Empty;
        foreach (var field in layout.UtilizationFactorFields)
        {
            var utilizationFactor = ReadNumeric(recordPtr, field);
            if (!(utilizationFactor > maxUtilizationFactor))
            {
                continue;
            }

            maxUtilizationFactor = utilizationFactor;
            maxUtilizationFieldName = field.Name;
        }

        return new UlsHdf5MemberCheckRecord(
            member,
            loadCase,
            position,
            relativePosition,
            maxUtilizationFactor,
            maxUtilizationFieldName);
    }

    private static string ReadString(IntPtr recordPtr, Hdf5FieldLayout field)
    {
        var valuePtr = IntPtr.Add(recordPtr, field.Offset);
        // A variable-length field stores a pointer to a null-terminated string owned by HDF5; a
        // null pointer becomes an empty string.
        if (field.IsVariableLengthString)
        {
            var stringPtr = Marshal.ReadIntPtr(valuePtr);
            return stringPtr == IntPtr.Zero
                ? string.Empty
                : Marshal.PtrToStringAnsi(stringPtr) ?? string.Empty;
        }

        // A fixed-length field is read as exactly Size characters, then trailing null and space
        // padding is trimmed.
        return (Marshal.PtrToStringAnsi(valuePtr, field.Size) ?? string.Empty).TrimEnd('\0', ' ');
    }

    private static double ReadNumeric(IntPtr recordPtr, Hdf5FieldLayout field)
    {
        var valuePtr = IntPtr.Add(recordPtr, field.Offset);
        // Only 4- and 8-byte integers and floats are recognised, read in native byte order; any
        // other class or size yields 0.
        if (field.Class == H5T.class_t.INTEGER && field.Size == 4)
        {
            return Marshal.ReadInt32(valuePtr);
        }

        if (field.Class == H5T.class_t.INTEGER && field.Size == 8)
        {
            return Marshal.ReadInt64(valuePtr);
        }

        if (field.Class == H5T.class_t.FLOAT && field.Size == 4)
        {
            return BitConverter.Int32BitsToSingle(Marshal.ReadInt32(valuePtr));
        }

        if (field.Class == H5T.class_t.FLOAT && field.Size == 8)
        {
            return BitConverter.Int64BitsToDouble(Marshal.ReadInt64(valuePtr));
        }

        return 0;
    }

    private static Hdf5RecordLayout BuildLayout(long typeId, string filePath)
    {
        Hdf5FieldLayout? memberField = null;
        Hdf5FieldLayout? loadCaseField = null;
        Hdf5FieldLayout? positionField = null;
        Hdf5FieldLayout? relativePositionField = null;
        var utilizationFactorFields = new List<Hdf5FieldLayout>();

        // Each compound member is checked once. An exact, case-sensitive name match picks one of
        // the four fixed fields, a repeated name overwrites the earlier match, and the prefix test
        // runs only when no fixed name matched.
        var memberCount = H5T.get_nmembers(typeId);
        for (var memberIndex = 0u; memberIndex < memberCount; memberIndex++)
        {
            var (name, layout) = ReadMemberLayout(typeId, memberIndex);

            if (name == MemberFieldName)
            {
                memberField = layout;
            }
            else if (name == LoadCaseFieldName)
            {
                loadCaseField = layout;
            }
            else if (name == RelativePositionFieldName)
            {
                relativePositionField = layout;
            }
            else if (name == PositionIndexFieldName)
            {
                positionField = layout;
            }
            else if (UtilizationFactorFieldPrefixes.Any(prefix =>
                         name.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                     && layout.Class == H5T.class_t.FLOAT)
            {
                utilizationFactorFields.Add(layout);
            }
        }

        // A file missing any required field, or having no utilization field at all, is rejected
        // before any data is read.
        if (memberField == null || loadCaseField == null)
        {
            throw new InvalidDataException(
                $"HDF5 file does not contain the expected '{MemberFieldName}'/'{LoadCaseFieldName}' fields: {filePath}");
        }

        if (positionField == null)
        {
            throw new InvalidDataException($"HDF5 file does not contain a 'ipos' field: {filePath}");
        }

        if (relativePositionField == null)
        {
            throw new InvalidDataException($"HDF5 file does not contain a 'relpos' field: {filePath}");
        }

        if (utilizationFactorFields.Count == 0)
        {
            throw new InvalidDataException($"HDF5 file does not contain any utilization factor fields: {filePath}");
        }

        return new Hdf5RecordLayout(
            memberField.Value,
            loadCaseField.Value,
            positionField.Value,
            relativePositionField.Value,
            utilizationFactorFields.ToArray());
    }

    private static (string Name, Hdf5FieldLayout Layout) ReadMemberLayout(long typeId, uint memberIndex)
    {
        var namePtr = H5T.get_member_name(typeId, memberIndex);
        var name = Marshal.PtrToStringAnsi(namePtr) ?? string.Empty;
        // The name buffer is allocated by HDF5, so it is released with H5.free_memory once it has
        // been copied into a managed string.
        H5.free_memory(namePtr);

        var memberTypeId = H5T.get_member_type(typeId, memberIndex);
        var memberClass = H5T.get_class(memberTypeId);
        var memberSize = H5T.get_size(memberTypeId).ToInt32();
        // is_variable_str is called only for string members; a positive result means variable
        // length, and anything else is treated as fixed length.
        var isVariableLengthString = memberClass == H5T.class_t.STRING && H5T.is_variable_str(memberTypeId) > 0;
        H5T.close(memberTypeId);

        // The offset is measured from the start of one record and is later added to each row's
        // pointer.
        var offset = H5T.get_member_offset(typeId, memberIndex).ToInt32();

        return (
            name,
            new Hdf5FieldLayout(
                name,
                offset,
                memberSize,
                memberClass,
                isVariableLengthString));
    }

    private static string? GetFirstChildName(long locationId)
    {
        string? firstName = null;
        // The callback captures firstName and returns 1, which stops the iteration after the first
        // link. When there are no links, the callback never runs and null is returned.
        H5L.iterate_t callback = (long _, IntPtr namePtr, ref H5L.info_t _, IntPtr _) =>
        {
            firstName = Marshal.PtrToStringAnsi(namePtr);
            return 1;
        };

        var index = 0UL;
        H5L.iterate(locationId, H5.index_t.NAME, H5.iter_order_t.NATIVE, ref index, callback, IntPtr.Zero);
        return firstName;
    }

    private static void ThrowIfInvalidHandle(long handle, string message)
    {
        // HDF5 signals a failed open with a negative identifier.
        if (handle < 0)
        {
            throw new InvalidDataException(message);
        }
    }

    /// <summary>
    /// Taking the close function as a parameter lets file, group, dataset, type and space handles
    /// share one validity check.
    /// </summary>
    private static void CloseIfValid(Func<long, int> closeHandle, long handle)
    {
        if (handle >= 0)
        {
            closeHandle(handle);
        }
    }

    /// <summary>
    /// Describes where one compound member sits inside a raw record and how to read it.
    /// </summary>
    private readonly record struct Hdf5FieldLayout(
        string Name,
        int Offset,
        int Size,
        H5T.class_t Class,
        bool IsVariableLengthString);

    /// <summary>
    /// Holds the fields resolved for one dataset type; it is built once per file and only read by
    /// the parallel decoders.
    /// </summary>
    private readonly record struct Hdf5RecordLayout(
        Hdf5FieldLayout MemberField,
        Hdf5FieldLayout LoadCaseField,
        Hdf5FieldLayout PositionField,
        Hdf5FieldLayout RelativePositionField,
        Hdf5FieldLayout[] UtilizationFactorFields);
}
