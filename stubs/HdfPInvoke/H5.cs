// Stand-in for HDF.PInvoke, the .NET binding of the HDF5 C library (written from its callers in 141's ULS
// result parsers): the same handle-based calls, reading the file through PureHDF. Identifiers are
// positive handles into a table; failures give -1 as in the C library. Compound records are laid out in
// memory member after member: integers and floats at their size, fixed strings at their size, and
// variable-length strings as a pointer to a copy that vlen_reclaim frees.
using System.Collections.Concurrent;
using System.Runtime.InteropServices;
using PureHDF;
using PureHDF.Selections;

namespace HDF.PInvoke;

public static class H5
{
    public enum index_t { UNKNOWN = -1, NAME = 0, CRT_ORDER = 1 }

    public enum iter_order_t { UNKNOWN = -1, INC = 0, DEC = 1, NATIVE = 2 }

    public static int free_memory(IntPtr buffer)
    {
        Marshal.FreeHGlobal(buffer);
        return 0;
    }

    private static readonly ConcurrentDictionary<long, object> Handles = new();
    private static long lastHandle;

    internal static long Add(object value)
    {
        var handle = Interlocked.Increment(ref lastHandle);
        Handles[handle] = value;
        return handle;
    }

    internal static T Get<T>(long handle) where T : class => Handles.TryGetValue(handle, out var value) ? value as T : null;

    internal static int Close(long handle)
    {
        if (!Handles.TryRemove(handle, out var value))
        {
            return -1;
        }

        (value as IDisposable)?.Dispose();
        return 0;
    }

    /// <summary>Runs a call of the library: an exception becomes the C library's -1.</summary>
    internal static long Try(Func<long> call)
    {
        try
        {
            return call();
        }
        catch (Exception)
        {
            return -1;
        }
    }
}

public static class H5P
{
    public const long DEFAULT = 0;
}

public static class H5F
{
    public const uint ACC_RDONLY = 0;

    /// <summary>
    /// Opens read-only whatever the flags are, where HDF5 opens the file for writing on ACC_RDWR.
    /// </summary>
    public static long open(string filename, uint flags, long plist = H5P.DEFAULT)
        => H5.Try(() => H5.Add(H5File.OpenRead(filename)));

    public static int close(long fileId) => H5.Close(fileId);
}

public static class H5G
{
    public static long open(long locationId, string name, long plist = H5P.DEFAULT)
        => H5.Try(() => H5.Add((IH5Group)H5.Get<IH5Group>(locationId).Get(name)));

    public static int close(long groupId) => H5.Close(groupId);
}

public static class H5L
{
    [StructLayout(LayoutKind.Sequential)]
    public struct info_t
    {
        public int type;
        public uint corder_valid;
        public long corder;
        public int cset;
        public ulong address;
    }

    public delegate int iterate_t(long group, IntPtr name, ref info_t info, IntPtr op_data);

    /// <summary>
    /// Calls <paramref name="op"/> for the links of the group from index <paramref name="n"/> on, in name
    /// order, until it returns a value other than 0, which is returned.
    /// </summary>
    public static int iterate(long groupId, H5.index_t index, H5.iter_order_t order, ref ulong n, iterate_t op, IntPtr op_data)
    {
        var group = H5.Get<IH5Group>(groupId);
        if (group == null)
        {
            return -1;
        }

        // Ignores index and order and always goes by ordinal name order, and it passes an all-zero
        // info_t, whereas HDF5 honours creation and decreasing order and fills in the link's info.
        var names = group.Children().Select(child => child.Name).OrderBy(name => name, StringComparer.Ordinal).ToList();
        for (; n < (ulong)names.Count; n++)
        {
            var name = Marshal.StringToHGlobalAnsi(names[(int)n]);
            try
            {
                var info = new info_t();
                var result = op(groupId, name, ref info, op_data);
                if (result != 0)
                {
                    n++;
                    return result;
                }
            }
            finally
            {
                Marshal.FreeHGlobal(name);
            }
        }

        return 0;
    }
}

public static class H5S
{
    public enum seloper_t { NOOP = -1, SET = 0 }

    /// <summary>A dataspace: its points and the rows selected in it.</summary>
    internal sealed class Space
    {
        public ulong Points;
        public ulong Start;
        public ulong Count;
    }

    public static long get_simple_extent_npoints(long spaceId) => (long)(H5.Get<Space>(spaceId)?.Points ?? unchecked((ulong)-1L));

    public static int select_hyperslab(long spaceId, seloper_t op, ulong[] start, ulong[] stride, ulong[] count, ulong[] block)
    {
        var space = H5.Get<Space>(spaceId);
        if (space == null || op != seloper_t.SET)
        {
            return -1;
        }

        // Keeps only the first dimension's start and count and ignores stride and block, where
        // HDF5 selects count times block elements in each dimension.
        space.Start = start[0];
        space.Count = count[0];
        return 0;
    }

    public static long create_simple(int rank, ulong[] dims, ulong[] maxdims)
        => H5.Add(new Space { Points = dims[0], Start = 0, Count = dims[0] });

    public static int close(long spaceId) => H5.Close(spaceId);
}

public static class H5T
{
    public enum class_t { NO_CLASS = -1, INTEGER = 0, FLOAT = 1, TIME = 2, STRING = 3, BITFIELD = 4, OPAQUE = 5, COMPOUND = 6, REFERENCE = 7, ENUM = 8, VLEN = 9, ARRAY = 10 }

    /// <summary>A datatype as laid out in memory.</summary>
    internal sealed class DataType
    {
        public class_t Class;
        public int Size;
        public bool IsVariableString;
        public List<(string Name, int Offset, DataType Type)> Members = new();

        public static DataType From(IH5DataType type)
        {
            switch (type.Class)
            {
                case H5DataTypeClass.Compound:
                    var compound = new DataType { Class = class_t.COMPOUND };
                    foreach (var member in type.Compound.Members)
                    {
                        var memberType = From(member.Type);
                        // Members are packed back to back with no padding, so offsets can differ
                        // from those HDF5 gives for the dataset's own type.
                        compound.Members.Add((member.Name, compound.Size, memberType));
                        compound.Size += memberType.Size;
                    }

                    return compound;
                case H5DataTypeClass.FixedPoint:
                    return new DataType { Class = class_t.INTEGER, Size = type.Size };
                case H5DataTypeClass.FloatingPoint:
                    return new DataType { Class = class_t.FLOAT, Size = type.Size };
                case H5DataTypeClass.String:
                    return new DataType { Class = class_t.STRING, Size = type.Size };
                case H5DataTypeClass.VariableLength:
                    // Any variable-length type becomes a variable string here, while HDF5 reports
                    // a sequence that is not a string as VLEN.
                    return new DataType { Class = class_t.STRING, Size = IntPtr.Size, IsVariableString = true };
                default:
                    // Enum, array, reference and bitfield types all report OPAQUE here, unlike
                    // HDF5, which gives each its own class.
                    return new DataType { Class = class_t.OPAQUE, Size = type.Size };
            }
        }
    }

    public static IntPtr get_size(long typeId) => H5.Get<DataType>(typeId) is { } type ? type.Size : IntPtr.Zero;

    public static int get_nmembers(long typeId) => H5.Get<DataType>(typeId)?.Members.Count ?? -1;

    public static IntPtr get_member_name(long typeId, uint index) => Marshal.StringToHGlobalAnsi(H5.Get<DataType>(typeId).Members[(int)index].Name);

    public static long get_member_type(long typeId, uint index) => H5.Add(H5.Get<DataType>(typeId).Members[(int)index].Type);

    public static IntPtr get_member_offset(long typeId, uint index) => H5.Get<DataType>(typeId).Members[(int)index].Offset;

    public static class_t get_class(long typeId) => H5.Get<DataType>(typeId)?.Class ?? class_t.NO_CLASS;

    public static int is_variable_str(long typeId) => H5.Get<DataType>(typeId) is { } type ? (type.IsVariableString ? 1 : 0) : -1;

    public static int close(long typeId) => H5.Close(typeId);
}

public static class H5D
{
    internal sealed class Dataset
    {
        public IH5Dataset Data;
    }

    public static long open(long locationId, string name, long plist = H5P.DEFAULT)
        => H5.Try(() => H5.Add(new Dataset { Data = (IH5Dataset)H5.Get<IH5Group>(locationId).Get(name) }));

    public static long get_type(long datasetId) => H5.Try(() => H5.Add(H5T.DataType.From(H5.Get<Dataset>(datasetId).Data.Type)));

    public static long get_space(long datasetId)
        => H5.Try(() =>
        {
            // Flattens the dataset to one dimension holding all its points, where HDF5 keeps the
            // dataset's rank.
            var points = H5.Get<Dataset>(datasetId).Data.Space.Dimensions.Aggregate(1UL, (product, dimension) => product * dimension);
            return H5.Add(new H5S.Space { Points = points, Start = 0, Count = points });
        });

    /// <summary>
    /// Reads the rows selected in the file space into the buffer, one compound record after another.
    /// </summary>
    public static int read(long datasetId, long memTypeId, long memSpaceId, long fileSpaceId, long plist, IntPtr buffer)
        => (int)H5.Try(() =>
        {
            var dataset = H5.Get<Dataset>(datasetId).Data;
            var type = H5.Get<H5T.DataType>(memTypeId);
            var space = H5.Get<H5S.Space>(fileSpaceId);
            // Ignores the memory space and the property list, and converts each value to the
            // member's type in Write rather than through HDF5's type conversion.
            var rows = dataset.Read<Dictionary<string, object>[]>(fileSelection: new HyperslabSelection(start: space.Start, block: space.Count));
            for (var row = 0; row < rows.Length; row++)
            {
                foreach (var (name, offset, memberType) in type.Members)
                {
                    Write(IntPtr.Add(buffer, row * type.Size + offset), memberType, rows[row][name]);
                }
            }

            return 0;
        });

    private static void Write(IntPtr target, H5T.DataType type, object value)
    {
        switch (type.Class)
        {
            case H5T.class_t.INTEGER when type.Size == 8:
                Marshal.WriteInt64(target, Convert.ToInt64(value));
                break;
            case H5T.class_t.INTEGER when type.Size == 4:
                Marshal.WriteInt32(target, Convert.ToInt32(value));
                break;
            case H5T.class_t.INTEGER when type.Size == 2:
                Marshal.WriteInt16(target, Convert.ToInt16(value));
                break;
            case H5T.class_t.INTEGER:
                Marshal.WriteByte(target, Convert.ToByte(value));
                break;
            case H5T.class_t.FLOAT when type.Size == 4:
                Marshal.WriteInt32(target, BitConverter.SingleToInt32Bits(Convert.ToSingle(value)));
                break;
            case H5T.class_t.FLOAT:
                Marshal.WriteInt64(target, BitConverter.DoubleToInt64Bits(Convert.ToDouble(value)));
                break;
            case H5T.class_t.STRING when type.IsVariableString:
                Marshal.WriteIntPtr(target, Marshal.StringToHGlobalAnsi(value?.ToString()));
                break;
            case H5T.class_t.STRING:
                // ASCII encoding turns characters outside ASCII into '?', whereas HDF5 copies the
                // stored bytes unchanged.
                var bytes = System.Text.Encoding.ASCII.GetBytes(value?.ToString() ?? string.Empty);
                var text = new byte[type.Size];
                Array.Copy(bytes, text, Math.Min(bytes.Length, text.Length));
                Marshal.Copy(text, 0, target, text.Length);
                break;
        }
    }

    /// <summary>
    /// Frees the variable-length strings that read left in the buffer for the rows of the memory space.
    /// </summary>
    public static int vlen_reclaim(long typeId, long spaceId, long plist, IntPtr buffer)
    {
        var type = H5.Get<H5T.DataType>(typeId);
        var space = H5.Get<H5S.Space>(spaceId);
        if (type == null || space == null)
        {
            return -1;
        }

        for (var row = 0; row < (int)space.Count; row++)
        {
            foreach (var (_, offset, memberType) in type.Members.Where(member => member.Type.IsVariableString))
            {
                var slot = IntPtr.Add(buffer, row * type.Size + offset);
                Marshal.FreeHGlobal(Marshal.ReadIntPtr(slot));
                Marshal.WriteIntPtr(slot, IntPtr.Zero);
            }
        }

        return 0;
    }

    public static int close(long datasetId) => H5.Close(datasetId);
}
