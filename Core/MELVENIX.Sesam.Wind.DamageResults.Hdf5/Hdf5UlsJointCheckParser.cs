using System.Runtime.InteropServices;
using HDF.PInvoke;

namespace MELVENIX.Sesam.Wind.DamageResults.Hdf5;

/// <summary>
/// Reads the Sesam-Results HDF5 output and turns it into strongly typed ULS joint-check records.
///
/// The parser uses the HDF5 compound type metadata so that table offsets do not have to be hard
/// coded.
///
/// The file contains raw utilization fields (Uj1, Uj2, ...). We scan all of them and keep the
/// largest value per row.
///
/// The first dataset inside the first group is read. Its table contains fields such as:
///
///   Joint
///   Brace
///   Chord
///   Uj ...
///   LoadCase
/// </summary>
internal sealed class Hdf5UlsJointCheckParser : IUlsHdf5JointCheckParser
{
    /// <summary>
    /// The number of rows marshalled per native buffer. A dataset of 600,000 rows is read in three
    /// chunks of 250,000, 250,000 and 100,000.
    /// </summary>
    private const int ChunkRowCount = 250_000;
    private const string JointFieldName = "Joint";
    private const string BraceFieldName = "Brace";
    private const string ChordFieldName = "Chord";
    private const string LoadCaseFieldName = "LoadCase";
    private const string UtilizationFactorFieldPrefix = "Uj";

    /// <summary>
    /// Reads all joint-check records from the specified HDF5 result file.
    /// </summary>
    /// <param name="filePath">Path to the HDF5 result file.</param>
    /// <returns>Parsed joint-check records.</returns>
    public IReadOnlyList<UlsHdf5JointCheckRecord> ParseJointCheckResults(string filePath)
    {
        if (!File.Exists(filePath))
        {
            throw new FileNotFoundException($"HDF5 result file not found: {filePath}", filePath);
        }

        // The -1 sentinels let the finally block close only the handles that were actually opened,
        // whichever step throws.
        var fileId = -1L;
        var groupId = -1L;
        var datasetId = -1L;
        var typeId = -1L;
        var spaceId = -1L;

        try
        {
            fileId = H5F.open(filePath, H5F.ACC_RDONLY, H5P.DEFAULT);
            ThrowIfInvalidHandle(fileId, $"Could not open HDF5 file: {filePath}");

            var groupName = GetFirstChildName(fileId)
                ?? throw new InvalidDataException($"No group found in HDF5 file: {filePath}");

            groupId = H5G.open(fileId, groupName, H5P.DEFAULT);
            ThrowIfInvalidHandle(groupId, $"Could not open group '{groupName}' in HDF5 file: {filePath}");

            var datasetName = GetFirstChildName(groupId)
                ?? throw new InvalidDataException($"No dataset found in group '{groupName}' of HDF5 file: {filePath}");

            datasetId = H5D.open(groupId, datasetName, H5P.DEFAULT);
            ThrowIfInvalidHandle(datasetId, $"Could not open dataset '{datasetName}' in HDF5 file: {filePath}");

            typeId = H5D.get_type(datasetId);
            var layout = BuildLayout(typeId, filePath);
            // The dataset's own file type is reused as the memory type, so the offsets from
            // BuildLayout match the bytes in the read buffer.
            var recordSize = H5T.get_size(typeId).ToInt32();

            spaceId = H5D.get_space(datasetId);
            var totalRows = H5S.get_simple_extent_npoints(spaceId);

            return ReadAllRecords(datasetId, typeId, spaceId, recordSize, totalRows, layout);
        }
        finally
        {
            // Handles are closed in the reverse order of opening: dataspace and type first, then
            // dataset, group and file.
            CloseIfValid(H5S.close, spaceId);
            CloseIfValid(H5T.close, typeId);
            CloseIfValid(H5D.close, datasetId);
            CloseIfValid(H5G.close, groupId);
            CloseIfValid(H5F.close, fileId);
        }
    }

    /// <summary>
    /// Marshals all rows from an open HDF5 dataset into managed joint-check records.
    /// </summary>
    /// <param name="datasetId">Open dataset handle.</param>
    /// <param name="typeId">Memory datatype handle describing each row.</param>
    /// <param name="spaceId">Dataset file dataspace handle.</param>
    /// <param name="recordSize">Size of one row in bytes.</param>
    /// <param name="totalRows">Number of rows in the dataset.</param>
    /// <param name="layout">Resolved field layout.</param>
    /// <returns>All parsed joint-check records.</returns>
    private static UlsHdf5JointCheckRecord[] ReadAllRecords(long datasetId, long typeId, long spaceId, int recordSize, long totalRows, Hdf5RecordLayout layout)
    {
        // Every slot is filled exactly once because the chunks tile 0..totalRows without overlap.
        // An empty dataset returns an empty array.
        var results = new UlsHdf5JointCheckRecord[totalRows];
        var rowOffset = 0L;

        while (rowOffset < totalRows)
        {
            // The last chunk is shortened to the remaining rows, so the cast to int always fits
            // within ChunkRowCount.
            var rowsInChunk = (int)Math.Min(ChunkRowCount, totalRows - rowOffset);
            ReadChunk(datasetId, typeId, spaceId, recordSize, rowOffset, rowsInChunk, layout, results);
            rowOffset += rowsInChunk;
        }

        return results;
    }

    /// <summary>
    /// Reads one chunk of dataset rows into the managed result array.
    /// </summary>
    private static void ReadChunk(long datasetId, long typeId, long fileSpaceId, int recordSize, long rowOffset, int rowsInChunk, Hdf5RecordLayout layout, UlsHdf5JointCheckRecord[] results)
    {
        var start = new[] { (ulong)rowOffset };
        var count = new[] { (ulong)rowsInChunk };
        // SET replaces the previous selection, so the shared file dataspace selects only this
        // chunk's rows.
        _ = H5S.select_hyperslab(fileSpaceId, H5S.seloper_t.SET, start, null!, count, null!);

        var memDimsInit = new ulong[] { (ulong)rowsInChunk };
        var memDims = memDimsInit;
        var memSpaceId = H5S.create_simple(rank: 1, dims: memDims, null!);

        // The buffer size comes from the compound type size. For variable-length strings the
        // buffer holds only pointers, and HDF5 allocates the string data separately.
        var buffer = Marshal.AllocHGlobal(recordSize * rowsInChunk);
        try
        {
            var status = H5D.read(datasetId, typeId, memSpaceId, fileSpaceId, H5P.DEFAULT, buffer);
            if (status < 0)
            {
                throw new InvalidDataException("Could not read the HDF5 joint-check dataset.");
            }

            var sourceBuffer = buffer;

            // Rows are decoded in parallel. Each iteration writes its own distinct result slot and
            // only reads the shared buffer, so no locking is needed.
            Parallel.For(0, rowsInChunk, row =>
            {
                var recordPtr = IntPtr.Add(sourceBuffer, row * recordSize);
                results[rowOffset + row] = DecodeRecord(recordPtr, layout);
            });

            // This must run after decoding and before FreeHGlobal, because it frees the
            // variable-length string memory that the buffer points to. If the read throws, this
            // step is skipped.
            _ = H5D.vlen_reclaim(typeId, memSpaceId, H5P.DEFAULT, buffer);
        }
        finally
        {
            Marshal.FreeHGlobal(buffer);
            _ = H5S.close(memSpaceId);
        }
    }

    /// <summary>
    /// Decodes a single row from its marshalled memory representation into a managed record.
    /// </summary>
    private static UlsHdf5JointCheckRecord DecodeRecord(IntPtr recordPtr, Hdf5RecordLayout layout)
    {
        // HDF5 presents fixed-length strings in compound types as "Name(N)" (e.g. "Joint(17)").
        // Strip whatever follows the first '(' to obtain the plain member name.
        var jointId = StripParentheticalSuffix(ReadString(recordPtr, layout.JointField));
        var braceId = StripParentheticalSuffix(ReadString(recordPtr, layout.BraceField));
        // Chord is optional. When the file has no Chord field, the record gets an empty chord id.
        var chordId = layout.ChordField.HasValue
            ? StripParentheticalSuffix(ReadString(recordPtr, layout.ChordField.Value))
            : string.Empty;
        // The load case is kept exactly as read, with no suffix stripping.
        var loadCase = ReadString(recordPtr, layout.LoadCaseField);

        // Scan all raw utilization fields and keep the largest value per row.
        var maxUtilizationFactor = double.MinValue;
        var maxUtilizationFactorField = string.Empty;
        foreach (var ujField in layout.UtilizationFactorFields)
        {
            var value = ReadNumeric(recordPtr, ujField);
            // The comparison is strict, so on ties the earliest field in compound-member order is
            // kept.
            if (value > maxUtilizationFactor)
            {
                maxUtilizationFactor = value;
                maxUtilizationFactorField = ujField.Name;
            }
        }

        return new UlsHdf5JointCheckRecord(braceId, jointId, chordId, loadCase, maxUtilizationFactor, maxUtilizationFactorField);
    }

    /// <summary>
    /// Strips the parenthetical suffix that HDF5 appends when rendering fixed-length strings in
    /// compound types, e.g. "Joint(17)" → "Joint", "Brace(25)" → "Brace".
    /// </summary>
    private static string StripParentheticalSuffix(string name)
    {
        var parenthesisIndex = name.IndexOf('(');
        // A name without '(' is returned unchanged. "Joint(17)" becomes "Joint".
        return parenthesisIndex >= 0 ? name.Substring(0, parenthesisIndex) : name;
    }

    /// <summary>
    /// Reads a managed string from the location described by an HDF5 compound field layout.
    /// </summary>
    private static string ReadString(IntPtr recordPtr, Hdf5FieldLayout field)
    {
        var fieldPtr = IntPtr.Add(recordPtr, field.Offset);

        if (field.IsVariableLengthString)
        {
            var stringPtr = Marshal.ReadIntPtr(fieldPtr);
            // A null variable-length pointer is read as an empty string.
            return stringPtr == IntPtr.Zero
                ? string.Empty
                : Marshal.PtrToStringAnsi(stringPtr) ?? string.Empty;
        }

        // A fixed-length field may be null- or space-padded, so both kinds of padding are trimmed
        // from the end.
        var fixedLengthString = Marshal.PtrToStringAnsi(fieldPtr, field.Size) ?? string.Empty;
        return fixedLengthString.TrimEnd('\0', ' ');
    }

    /// <summary>
    /// Reads a numeric value from the location described by an HDF5 compound field layout.
    /// </summary>
    private static double ReadNumeric(IntPtr recordPtr, Hdf5FieldLayout field)
    {
        var fieldPtr = IntPtr.Add(recordPtr, field.Offset);

        // Only 4- and 8-byte floats and integers are decoded. Any other class or size yields 0.
        return (field.Class, field.Size) switch
        {
            (H5T.class_t.FLOAT, 4) => BitConverter.Int32BitsToSingle(Marshal.ReadInt32(fieldPtr)),
            (H5T.class_t.FLOAT, 8) => BitConverter.Int64BitsToDouble(Marshal.ReadInt64(fieldPtr)),
            (H5T.class_t.INTEGER, 4) => Marshal.ReadInt32(fieldPtr),
            (H5T.class_t.INTEGER, 8) => Marshal.ReadInt64(fieldPtr),
            _ => 0
        };
    }

    /// <summary>
    /// Builds the field layout for one dataset row type.
    /// </summary>
    private static Hdf5RecordLayout BuildLayout(long typeId, string filePath)
    {
        Hdf5FieldLayout? jointField = null;
        Hdf5FieldLayout? braceField = null;
        Hdf5FieldLayout? chordField = null;
        Hdf5FieldLayout? loadCaseField = null;
        var utilizationFactorFields = new List<Hdf5FieldLayout>();

        var memberCount = H5T.get_nmembers(typeId);
        // Names are matched exactly and case-sensitively, except for the Uj prefix. If a name
        // appears more than once, the later member wins.
        for (uint memberIndex = 0; memberIndex < memberCount; memberIndex++)
        {
            var (name, fieldLayout) = ReadMemberLayout(typeId, memberIndex);

            if (name == JointFieldName)
            {
                jointField = fieldLayout;
            }
            else if (name == BraceFieldName)
            {
                braceField = fieldLayout;
            }
            else if (name == ChordFieldName)
            {
                chordField = fieldLayout;
            }
            else if (name == LoadCaseFieldName)
            {
                loadCaseField = fieldLayout;
            }
            else if (name.StartsWith(UtilizationFactorFieldPrefix, StringComparison.OrdinalIgnoreCase)
                     && fieldLayout.Class == H5T.class_t.FLOAT)
            {
                utilizationFactorFields.Add(fieldLayout);
            }
        }

        // Joint, Brace, LoadCase and at least one Uj field are required. Chord is the only
        // optional field.
        if (jointField is null)
        {
            throw new InvalidDataException($"HDF5 file does not contain the expected '{JointFieldName}' field: {filePath}");
        }

        if (braceField is null)
        {
            throw new InvalidDataException($"HDF5 file does not contain the expected '{BraceFieldName}' field: {filePath}");
        }

        if (loadCaseField is null)
        {
            throw new InvalidDataException($"HDF5 file does not contain the expected '{LoadCaseFieldName}' field: {filePath}");
        }

        if (utilizationFactorFields.Count == 0)
        {
            throw new InvalidDataException($"HDF5 file does not contain any '{UtilizationFactorFieldPrefix}*' utilization factor fields: {filePath}");
        }

        return new Hdf5RecordLayout(jointField.Value, braceField.Value, chordField, loadCaseField.Value, utilizationFactorFields.ToArray());
    }

    /// <summary>
    /// Reads metadata for one compound member.
    /// </summary>
    private static (string Name, Hdf5FieldLayout Layout) ReadMemberLayout(long typeId, uint memberIndex)
    {
        var namePtr = H5T.get_member_name(typeId, memberIndex);
        var name = Marshal.PtrToStringAnsi(namePtr) ?? string.Empty;
        // The name buffer is allocated by the HDF5 library, so it is released with H5.free_memory
        // after being copied into a managed string.
        H5.free_memory(namePtr);

        var memberTypeId = H5T.get_member_type(typeId, memberIndex);
        var typeClass = H5T.get_class(memberTypeId);
        var size = H5T.get_size(memberTypeId).ToInt32();
        // is_variable_str is queried only for STRING members. A negative (error) result counts as
        // fixed-length.
        var isVariableLengthString = typeClass == H5T.class_t.STRING && H5T.is_variable_str(memberTypeId) > 0;
        // The member type handle is closed right after its class and size are taken, so no handle
        // is held per field.
        H5T.close(memberTypeId);

        var offset = H5T.get_member_offset(typeId, memberIndex).ToInt32();
        return (name, new Hdf5FieldLayout(name, offset, size, typeClass, isVariableLengthString));
    }

    /// <summary>
    /// Walks the open HDF5 location and returns the name of the first child found at the current level.
    /// </summary>
    private static string? GetFirstChildName(long locationId)
    {
        string? firstName = null;

        // Returning 1 stops the iteration after the first link, which is the first in name order
        // under the NAME index.
        int CaptureFirstName(long _, IntPtr namePtr, ref H5L.info_t __, IntPtr ___)
        {
            firstName = Marshal.PtrToStringAnsi(namePtr);
            return 1;
        }

        // The delegate is kept in a local so it stays alive for the whole native iterate call.
        var callback = new H5L.iterate_t(CaptureFirstName);
        ulong offset = 0;
        _ = H5L.iterate(locationId, H5.index_t.NAME, H5.iter_order_t.NATIVE, ref offset, callback, IntPtr.Zero);

        // Null means the location has no children. Callers turn this into an InvalidDataException.
        return firstName;
    }

    private static void ThrowIfInvalidHandle(long handle, string message)
    {
        // HDF5 reports failure with negative identifiers, so 0 and above count as valid.
        if (handle < 0)
        {
            throw new InvalidDataException(message);
        }
    }

    private static void CloseIfValid(Func<long, int> closeHandle, long handle)
    {
        if (handle >= 0)
        {
            _ = closeHandle(handle);
        }
    }

    /// <summary>
    /// Describes one compound field inside a dataset row.
    /// </summary>
    /// <param name="Name">Field name.</param>
    /// <param name="Offset">Byte offset of the field within each row.</param>
    /// <param name="Size">Field size in bytes.</param>
    /// <param name="Class">HDF5 datatype class.</param>
    /// <param name="IsVariableLengthString">Whether the field is a variable-length string.</param>
    private readonly record struct Hdf5FieldLayout(string Name, int Offset, int Size, H5T.class_t Class, bool IsVariableLengthString);

    /// <summary>
    /// Mapping of the fields we need to decode.
    /// </summary>
    /// <param name="JointField">Field containing the joint identifier.</param>
    /// <param name="BraceField">Field containing the brace identifier.</param>
    /// <param name="ChordField">Field containing the chord identifier (may be null).</param>
    /// <param name="LoadCaseField">Field containing the load case value.</param>
    /// <param name="UtilizationFactorFields">All raw <c>Uj*</c> utilization factor fields present in the file.</param>
    private readonly record struct Hdf5RecordLayout(Hdf5FieldLayout JointField, Hdf5FieldLayout BraceField, Hdf5FieldLayout? ChordField, Hdf5FieldLayout LoadCaseField, Hdf5FieldLayout[] UtilizationFactorFields);
}
