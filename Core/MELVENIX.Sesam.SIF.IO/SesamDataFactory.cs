/*
 * Wraps a native SIF/SIN model library behind the public reader, writer and input interfaces,
 * using source-generated P/Invoke declarations and a static constructor that makes the DLL load
 * from the application folder. Native readers and writers are opaque handles held by the nested
 * SifDataReader, SifDataWriter, SifSubModelWriter and SifInput classes, which release them on
 * Dispose or in their finalizers. Records are read through an Enumerator whose native state lives
 * in a pinned managed nint array, and each step is copied out into SifData objects. Block reads
 * keep one enumerator per data type name so that repeated calls continue where the previous one
 * stopped. Sequential-layout structs at the end mirror the native argument and result records.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.SIF.IO;

/// <summary>
/// Public factory for creating <see cref="MELVENIX.Sesam.SifApi.Core.ISifDataReader"/>,
/// <see cref="MELVENIX.Sesam.SifApi.Core.ISifDataWriter"/>, and
/// <see cref="MELVENIX.Sesam.SifApi.Core.ISifInput"/> instances backed by the native
/// SESAM SIFIO library.
/// </summary>
/// <remarks>
/// All method signatures use <see cref="MELVENIX.Sesam.SifApi.Core"/> abstractions exclusively;
/// no internal library types appear in the public API.
/// </remarks>
public static partial class SesamDataFactory
{
    // ── Native DLL name and ISifDataReader compatibility constant ────────────

    // The native DLL name. NativeLibrary.SetDllImportResolver (registered in the static
    // constructor) handles resolution in both dotnet-run and bare-executable (single-file)
    // deployments — it loads the DLL from AppContext.BaseDirectory before the OS search order.
    private const string DLLFileName = "libsifio.dll";
    /// <summary>
    /// Kept next to the DLL name; the descriptor struct has a matching compatibility field, though
    /// the create calls below pass a null descriptor.
    /// </summary>
    private const uint ISIFDATAREADER_COMPATIBILITY_CSHARP = 0;

    // ISifDataEnumerator_AllocSize returns the byte size of the native state block that backs
    // an enumerator.
    [LibraryImport(DLLFileName)]
    private static partial nuint ISifDataEnumerator_AllocSize();

    #region [ -- DLLImports: BEGIN -- ]

    /// <summary>
    /// Enumerator entry points take a pointer to the enumerator state block itself rather than a
    /// handle, so every caller pins the managed state array with fixed for the length of the call.
    /// </summary>
    [LibraryImport(DLLFileName)]
    private static unsafe partial void ISifDataEnumerator_Reset(nint* self);

    /// <summary>
    /// Given the caller's requested block size, returns the size that ReadAll actually uses;
    /// ReadAll treats a result of long.MaxValue as a request to rewind and read every remaining
    /// record.
    /// </summary>
    [LibraryImport(DLLFileName)]
    private static unsafe partial long ISifDataEnumerator_BlockSizeCount(nint* self, long blockSize);

    /// <summary>
    /// Builds the reader's in-memory model and returns an int that SifInput keeps as its Diagnostic
    /// value.
    /// </summary>
    [LibraryImport(DLLFileName)]
    private static partial int ISifDataReader_CreateModel(nint self);

    [LibraryImport(DLLFileName, StringMarshalling = StringMarshalling.Utf8)]
    private static partial long ISifDataReader_GetCount(nint self, SifDataTypeData type);

    /// <summary>
    /// Initialises the caller-supplied state block as an enumerator over every record of the given
    /// type; the block must be sized by ISifDataEnumerator_AllocSize.
    /// </summary>
    [LibraryImport(DLLFileName, StringMarshalling = StringMarshalling.Utf8)]
    private static unsafe partial void ISifDataReader_ReadAllEnumerator(nint self, SifDataTypeData type, nint* data);

    [LibraryImport(DLLFileName)]
    private static partial void ISifDataReader_Retain(nint self);

    [LibraryImport(DLLFileName)]
    private static partial void ISifDataReader_Release(nint self);

    [LibraryImport(DLLFileName)]
    private static partial nint ISifDataWriter_GetPool(nint self);

    [LibraryImport(DLLFileName)]
    private static partial void ISifDataWriter_Close(nint self);

    /// <summary>
    /// Builds a sub-model from data_t element-set descriptors; the list-of-elements variant below
    /// is the one the factory calls.
    /// </summary>
    [LibraryImport(DLLFileName, StringMarshalling = StringMarshalling.Utf8)]
    private static unsafe partial nint SesamDataFactory_CreateSubModelWriterFromElementSets(
            nint pool,
            nint reader,
            data_t* subModelElementSets,
            int count);

    [LibraryImport(DLLFileName, StringMarshalling = StringMarshalling.Utf8)]
    private static unsafe partial nint SesamDataFactory_CreateSubModelWriterFromListOfElements(
            nint pool,
            nint reader,
            int* subModelInternalElementNumbersList,
            int count);

    /// <summary>
    /// Returns a pointer to a UTF-8 file-type tag that ModelFileType turns into a string, which the
    /// reader compares with "SIN" and "SIU".
    /// </summary>
    [LibraryImport(DLLFileName, StringMarshalling = StringMarshalling.Utf8)]
    private static partial nint ISifDataReader_ModelFileType(
            nint reader);

    /// <summary>
    /// Copies at most result_max doubles of the current record and returns the full count, which
    /// may be larger; Enumerator.Current compares the two to decide whether to grow its buffer and
    /// call again.
    /// </summary>
    [LibraryImport(DLLFileName)]
    private static unsafe partial int ISifDataEnumerator_CurrentData(nint* self, [Out] double[] result, int result_max);

    /// <summary>
    /// Same count-then-regrow contract as CurrentData, but fills data_t pointer/length pairs, one
    /// per text item of the current record.
    /// </summary>
    [LibraryImport(DLLFileName, StringMarshalling = StringMarshalling.Utf8)]
    private static unsafe partial int ISifDataEnumerator_CurrentTextList(nint* self, [Out] data_t[] result, int result_max);

    /// <summary>
    /// Advances the native enumerator; the single-byte return is marshalled as a C++ bool.
    /// </summary>
    [LibraryImport(DLLFileName)]
    [return: MarshalAs(UnmanagedType.I1)]
    private static unsafe partial bool ISifDataEnumerator_MoveNext(nint* self);

    /// <summary>
    /// Creates and returns a value of the "SifDataType_t" representation of a SIF keyword/tag.
    /// </summary>
    /// <param name="name">Conventional 8 letter SIF name</param>
    /// <param name="ihref">Index for the basic model represented by the SIFIO reader. Given in the original SESAM model file format.</param>
    [LibraryImport(DLLFileName, StringMarshalling = StringMarshalling.Utf8)]
    internal static partial SifDataTypeData SifDataType_Make(string name, int ihref);

    /// <summary>
    /// Writes up to three dimension values into result and returns how many are valid; callers pass
    /// a three-element buffer.
    /// </summary>
    [LibraryImport(DLLFileName, StringMarshalling = StringMarshalling.Utf8)]
    private static unsafe partial int ISifDataReader_GetTabDimensions(nint self, SifDataTypeData type, [Out] int[] result);

    /// <summary>
    /// Fills at most result_max table-of-contents records for the given ihref and returns the total
    /// number available, so GetToc can retry with a larger array.
    /// </summary>
    [LibraryImport(DLLFileName, StringMarshalling = StringMarshalling.Utf8)]
    private static unsafe partial int ISifDataReader_GetToc(nint self, int ihref, [Out] TableOfContentsData[] result, int result_max);

    /// <summary>
    /// Like ReadAllEnumerator, but restricts the enumeration to the records matching the integer
    /// index values in id.
    /// </summary>
    [LibraryImport(DLLFileName, StringMarshalling = StringMarshalling.Utf8)]
    private static unsafe partial void ISifDataReader_ReadEnumerator(nint self, SifDataTypeData type, [In] int[] id, nint* data);

    /// <summary>
    /// The max id values arrive as int, so the writer's long values are narrowed by
    /// IntFromLongArray before this call.
    /// </summary>
    [LibraryImport(DLLFileName, StringMarshalling = StringMarshalling.Utf8)]
    [return: MarshalAs(UnmanagedType.I1)]
    private static unsafe partial bool ISifDataWriter_CreateTab(nint self, SifDataTypeData type, [In] int[] maxIds, long maxNumberOfArrays);

    [LibraryImport(DLLFileName, StringMarshalling = StringMarshalling.Utf8)]
    private static unsafe partial int ISifDataWriter_GetTabDimensions(nint self, SifDataTypeData type, [Out] int[] result);

    [LibraryImport(DLLFileName, StringMarshalling = StringMarshalling.Utf8)]
    [return: MarshalAs(UnmanagedType.I1)]
    private static unsafe partial bool ISifDataWriter_Write(nint self, SifDataTypeData type, [In] float[] data);

    [LibraryImport(DLLFileName, StringMarshalling = StringMarshalling.Utf8)]
    [return: MarshalAs(UnmanagedType.I1)]
    private static partial bool ISifDataWriter_WriteData(nint self, SifDataTypeData type, nint data);

    [LibraryImport(DLLFileName, StringMarshalling = StringMarshalling.Utf8)]
    [return: MarshalAs(UnmanagedType.I1)]
    private static partial bool ISifDataWriter_WriteDate(nint self, int ihref, string programName, string programVersion, string programReleaseDate);

    /// <summary>
    /// Returns IntPtr.Zero on failure; every managed caller treats that as a missing model file and
    /// throws.
    /// </summary>
    [LibraryImport(DLLFileName, StringMarshalling = StringMarshalling.Utf8)]
    private static unsafe partial nint SesamDataFactory_CreateReader(string modelName, SifDataReaderDescriptor* descriptor);

    [LibraryImport(DLLFileName, StringMarshalling = StringMarshalling.Utf8)]
    private static unsafe partial nint SesamDataFactory_CreateWriter(string sinFileName, SifDataWriterDescriptor* descriptor);

    [LibraryImport(DLLFileName, StringMarshalling = StringMarshalling.Utf8)]
    [return: MarshalAs(UnmanagedType.I1)]
    private static partial bool ISifDataWriter_WriteSifFile(nint self, int ihref, string filename);

    /// <summary>
    /// Takes both a writer and a reader handle, unlike the three-argument WriteSifFile that uses
    /// only the writer and an ihref.
    /// </summary>
    [LibraryImport(DLLFileName, StringMarshalling = StringMarshalling.Utf8)]
    private static partial void ISifDataWriter_WriteSifFile2(nint writer, nint reader, string fileName);

    [LibraryImport(DLLFileName, StringMarshalling = StringMarshalling.Utf8)]
    [return: MarshalAs(UnmanagedType.I1)]
    private static unsafe partial bool ISifDataWriter_WriteText(nint self, SifDataTypeData type, int id, data_t* sifText, int count);

    /// <summary>
    /// Sub-model variants take the extra model handle returned by
    /// SesamDataFactory_CreateSubModelWriterFromListOfElements, so data is written relative to the
    /// original model's elements.
    /// </summary>
    [LibraryImport(DLLFileName, StringMarshalling = StringMarshalling.Utf8)]
    [return: MarshalAs(UnmanagedType.I1)]
    private static unsafe partial bool ISifSubModelWriter_Write(nint writer, SifDataTypeData type, [In] float[] data, nint model);

    [LibraryImport(DLLFileName, StringMarshalling = StringMarshalling.Utf8)]
    [return: MarshalAs(UnmanagedType.I1)]
    private static unsafe partial bool ISifSubModelWriter_WriteText(nint writer, SifDataTypeData type, int id, data_t* sifText, int count, nint model);

    #endregion [ -- DLLImports: END -- ]

    #region [ -- DLLImports for SifDataType_... : BEGIN -- ]

    /// <summary>
    /// Maps a SIF name to a numeric id; the three SifDataType queries below all take that id
    /// instead of the name.
    /// </summary>
    [LibraryImport(DLLFileName, StringMarshalling = StringMarshalling.Utf8)]
    private static partial ulong SifDataType_GetId(string name);

    /// <summary>
    /// Writes up to three index-relation values into indexInfo and returns how many are valid, from
    /// zero to three.
    /// </summary>
    [LibraryImport(DLLFileName)]
    private static unsafe partial int SifDataType_GetIndexToIndexInfo(ulong id, [Out] int[] indexInfo);

    [LibraryImport(DLLFileName)]
    [return: MarshalAs(UnmanagedType.I1)]
    private static partial bool SifDataType_IsBasicText(ulong id);

    [LibraryImport(DLLFileName)]
    [return: MarshalAs(UnmanagedType.I1)]
    private static partial bool SifDataType_IsTdText(ulong id);

    #endregion [ -- DLLImports for SifDataType_... : END -- ]

    /// <summary>
    /// Copies only the first Length entries, so Length must not exceed arr.Length; with buffer {4,
    /// 7, 0} and Length 2 the result is {4, 7}.
    /// </summary>
    private static long[] LongFromIntArray(int[] arr, int Length)
    {
        long[] res = new long[Length];
        for (int i = 0; i < Length; i++) { res[i] = arr[i]; }
        return res;
    }

    /// <summary>
    /// The cast is unchecked by default, so a long outside the int range wraps instead of throwing;
    /// native index arguments are ints.
    /// </summary>
    private static int[] IntFromLongArray(long[] arr)
    {
        int N = arr.Length;
        int[] res = new int[N];
        for (int i = 0; i < N; i++) { res[i] = (int)arr[i]; }
        return res;
    }

    // Registers a custom DLL import resolver so libsifio.dll is found in all
    // deployment scenarios:
    //   dotnet run      — AppContext.BaseDirectory is the output folder; the resolver
    //                     explicitly loads the DLL from there by full path, bypassing
    //                     any OS search order issues (working directory, PATH, etc.).
    //   packaged exe    — DLL is copied alongside the exe into AppContext.BaseDirectory.
    static SesamDataFactory()
    {
        // The resolver is registered for this assembly only, so it affects just the LibraryImport
        // declarations in this type.
        NativeLibrary.SetDllImportResolver(
            typeof(SesamDataFactory).Assembly,
            (libraryName, assembly, searchPath) =>
            {
                // Any other library name falls straight through to the default search.
                if (libraryName == DLLFileName)
                {
                    string candidate = Path.Combine(AppContext.BaseDirectory, DLLFileName);
                    // Probing first avoids an exception from NativeLibrary.Load when the DLL is
                    // not next to the application, letting the default search try instead.
                    if (File.Exists(candidate))
                    {
                        return NativeLibrary.Load(candidate);
                    }
                }
                // Fall back to default OS search (PATH, LD_LIBRARY_PATH, etc.)
                return IntPtr.Zero;
            });
    }

    /// <summary>Creates an <see cref="ISifInput"/> backed by the native SIFIO library.</summary>
    public static ISifInput CreateSifInput(string modelName)
    {
        return new SifInput(modelName);
    }

    /// <summary>
    /// Creates an <see cref="ISifDataReader"/> for reading data from a SIF or SIN model file.
    /// </summary>
    /// <param name="modelName">Path to the model file.</param>
    /// <exception cref="System.Exception">If the model file does not exist.</exception>
    public static unsafe ISifDataReader CreateReader(string modelName)
    {
        // A null descriptor pointer is passed, so the native side uses its own defaults.
        nint reader = SesamDataFactory_CreateReader(modelName, null);

        if (reader == IntPtr.Zero)
            throw new Exception("The model file: " + Environment.NewLine +
                                "   " + modelName + Environment.NewLine +
                                "does not exist." + Environment.NewLine);

        return new SifDataReader(reader);
    }

    /// <summary>
    /// Creates an <see cref="ISifDataReader"/> for reading data from a SIF or SIN model file.
    /// </summary>
    /// <param name="userTempFolder">Path to a user-specified temporary directory (currently unused).</param>
    /// <param name="modelName">Path to the model file.</param>
    /// <exception cref="System.Exception">If the model file does not exist.</exception>
    public static unsafe ISifDataReader CreateReader(string userTempFolder, string modelName)
    {
        // Behaves like the single-argument overload; only modelName reaches the native call.
        nint reader = SesamDataFactory_CreateReader(modelName, null);

        if (reader == IntPtr.Zero)
            throw new Exception("The model file: " + Environment.NewLine +
                                "   " + modelName + Environment.NewLine +
                                "does not exist." + Environment.NewLine);

        return new SifDataReader(reader);
    }

    /// <summary>Creates an <see cref="ISifDataWriter"/> for writing data to a SIN model file.</summary>
    /// <param name="sinFileName">Path to the output SIN file.</param>
    public static unsafe ISifDataWriter CreateWriter(string sinFileName)
    {
        // The returned handle is wrapped without a zero check, so a failed native create only
        // shows up when the writer is used.
        return new SifDataWriter(SesamDataFactory_CreateWriter(sinFileName, null));
    }

    /// <summary>
    /// Creates an <see cref="ISifDataWriter"/> that writes a sub-model.
    /// The writer references the element topology from the original model; no separate files are required.
    /// </summary>
    /// <param name="sinFileName">Name of the output SIN file for the sub-model.</param>
    /// <param name="originalModelFileName">Path to the original SIN model file.</param>
    /// <param name="subModelInternalElementNumbers">List of internal element numbers that belong to the sub-model.</param>
    public static unsafe ISifDataWriter CreateSubModelWriterFromListOfElements(
        string sinFileName,
        string originalModelFileName,
        List<int> subModelInternalElementNumbers)
    {
        nint writer = SesamDataFactory_CreateWriter(sinFileName, null);
        // The original model is opened with its own reader handle because the native sub-model
        // builder needs its element topology.
        nint reader = SesamDataFactory_CreateReader(originalModelFileName, null);

        if (reader == IntPtr.Zero)
            throw new Exception("The model file: " + Environment.NewLine +
                                "   " + originalModelFileName + Environment.NewLine +
                                "does not exist." + Environment.NewLine);

        // The model must be built on the reader before the sub-model writer is created from it.
        ISifDataReader_CreateModel(reader);

        nint raw_writer;
        {
            // The List is copied to an array so it can be pinned and passed as int* with its
            // length.
            int[] _subModelInternalElementNumbers = subModelInternalElementNumbers.ToArray();
            fixed (int* __0 = _subModelInternalElementNumbers)
            {
                // The sub-model is created inside the output writer's pool, and its handle becomes
                // the model passed to every SifSubModelWriter write.
                raw_writer = SesamDataFactory_CreateSubModelWriterFromListOfElements(
                    ISifDataWriter_GetPool(writer),
                    reader,
                    __0,
                    _subModelInternalElementNumbers.Length);
            }
        }

        // This reader handle is not stored anywhere, so its reference is released here, once the
        // sub-model writer exists.
        ISifDataReader_Release(reader);

        // The base SifDataWriter owns and later closes writer; raw_writer is kept only as the
        // model argument for the sub-model writes.
        return new SifSubModelWriter(writer, raw_writer);
    }

    // ── Public utility methods ───────────────────────────────────────────────

    /// <summary>Returns <see langword="true"/> if <paramref name="name"/> is a recognised SIF text data type.</summary>
    public static bool IsSifTextDataType(string name)
    {
        // A name counts as text if it is either a basic text type or a TD text type; the id is
        // looked up once for each check.
        return SifDataType_IsBasicText(SifDataType_GetId(name)) ||
               SifDataType_IsTdText(SifDataType_GetId(name));
    }

    /// <summary>Returns the index-to-index mapping info for the named SIF data type.</summary>
    public static long[] GetIndexInfo(string name)
    {
        // Three slots cover the largest relation; the returned length trims the result, so an
        // empty array means completely irregular data with no index relation.
        int[] IndexInfo = new int[3];
        int length = SifDataType_GetIndexToIndexInfo(SifDataType_GetId(name), IndexInfo);
        return LongFromIntArray(IndexInfo, length);
    }

    // ── Inner-class interface implementations ─────────────────────────────────

    // SifData, Enumerator and TableOfContents are internal implementation details that
    // implement the public interfaces.  They are not visible to consumers because
    // SesamDataFactory methods declare their return types as the public interfaces.
    // ── SifData ───────────────────────────────────────────────────────────────

    internal class SifData(string ident, double[] data, List<string> textList) : ISifData
    {
        /// <summary>
        /// Ident is the enumerator's name padded to eight characters, not the trimmed type name.
        /// </summary>
        public string Ident { get; init; } = ident;
        public double[] Data { get; init; } = data;
        public List<string> TextList { get; set; } = textList;

        public void SetData(IEnumerable<double> data) { }
        public void SetData(IEnumerable<float> data) { }
        public override string ToString() => Ident;
        /// <summary>
        /// Indexes straight into Data, so the bounds are those of the array the enumerator
        /// produced.
        /// </summary>
        public double this[int i] { get => Data[i]; set => Data[i] = value; }
    }

    // ── Enumerator ────────────────────────────────────────────────────────────

    /// <summary>
    /// Implements <see cref="IEnumerator{T}"/> via P/Invoke delegation to a native C++ enumerator.
    /// </summary>
    internal class Enumerator(string name, nint[] state, bool isSiuReader) : IEnumerator<ISifData>
    {
        /// <summary>
        /// Pads to the fixed eight-character SIF name width; for example "GNODE" becomes "GNODE"
        /// followed by three spaces.
        /// </summary>
        private string? _ident = name.PadRight(8);
        /// <summary>
        /// Opaque native enumerator state; its size comes from the native side and it is pinned
        /// again on every call, since the GC may move it in between.
        /// </summary>
        private nint[]? _state = state;
        /// <summary>
        /// Reusable receive buffers that start small and are replaced by a larger array whenever a
        /// record needs more room.
        /// </summary>
        private double[]? _doubles = new double[32];
        private data_t[]? _texts = new data_t[4];
        /// <summary>
        /// Chooses how text lines are grouped in Current: SIU readers get one joined entry per
        /// record, other file types get one entry per line.
        /// </summary>
        private bool _isSiuReader = isSiuReader;

        /// <summary>Allocates the correctly-sized, pointer-aligned state array for a new enumerator.</summary>
        internal static nint[] AllocateInternalState()
            => new nint[(int)ISifDataEnumerator_AllocSize() / IntPtr.Size];

        public unsafe bool MoveNext()
        {
            fixed (nint* pState = _state) { return ISifDataEnumerator_MoveNext(pState); }
        }

        public unsafe void Reset()
        {
            fixed (nint* pState = _state) { ISifDataEnumerator_Reset(pState); }
        }

        object IEnumerator.Current => this.Current;

        public unsafe ISifData Current
        {
            get
            {
                int dblCount;
                fixed (nint* pState = _state)
                {
                    // First call with the current buffer; if the returned count is larger, the
                    // buffer is replaced by one of exactly that size and the data is fetched
                    // again, e.g. 40 values against a 32-slot buffer gives a 40-slot buffer and a
                    // second call.
                    dblCount = ISifDataEnumerator_CurrentData(pState, _doubles, _doubles.Length);
                    if (_doubles.Length < dblCount)
                    {
                        _doubles = new double[dblCount];
                        ISifDataEnumerator_CurrentData(pState, _doubles, _doubles.Length);
                    }
                }
                // The range copy gives each SifData its own array holding only the valid values,
                // because _doubles is reused by the next record.
                double[] doubles = _doubles[..dblCount];

                List<string>? listOfText = null;
                int txtCount;
                fixed (nint* pState = _state)
                {
                    // Same two-pass pattern as the doubles; the data_t entries point at native
                    // bytes, which are turned into strings before the next call.
                    txtCount = ISifDataEnumerator_CurrentTextList(pState, _texts, _texts.Length);
                    if (_texts.Length < txtCount)
                    {
                        _texts = new data_t[txtCount];
                        ISifDataEnumerator_CurrentTextList(pState, _texts, _texts.Length);
                    }
                }

                // With no text items listOfText stays null, which ReadText later uses to drop
                // records that have no text.
                if (0 < txtCount)
                {
                    if (_isSiuReader)
                    {
                        // One record per block: every block keeps all its text lines as one unit.
                        string[] lines = new string[txtCount];
                        for (int i = 0; i < txtCount; i++)
                            lines[i] = "        " + Marshal.PtrToStringAnsi(_texts[i].bytes, (int)_texts[i].length);
                        listOfText = new List<string>(1) { string.Join(Environment.NewLine, lines) };
                    }
                    else
                    {
                        // Each text item is kept as a separate entry of the text list.
                        listOfText = new List<string>(txtCount);
                        for (int i = 0; i < txtCount; i++)
                            listOfText.Add(Marshal.PtrToStringAnsi(_texts[i].bytes, (int)_texts[i].length));
                    }
                }

                // A new SifData is created on each access, so reading Current twice asks the
                // native side twice.
                return new SifData(_ident!, doubles, listOfText);
            }
        }

        public void Dispose()
        {
            // Clearing the fields makes any later use fail instead of reaching freed buffers; the
            // state array belongs to managed memory and is simply dropped.
            _ident = null;
            _state = null;
            _doubles = null;
            GC.SuppressFinalize(this);
        }

        public unsafe long BlockSizeCount(long blockSize)
        {
            // Delegates to the native enumerator, which may change the requested size; see ReadAll
            // for how long.MaxValue is handled.
            fixed (nint* pState = _state) { return ISifDataEnumerator_BlockSizeCount(pState, blockSize); }
        }
    }

    // ── TableOfContents ───────────────────────────────────────────────────────

    internal unsafe class TableOfContents<T>(TableOfContentsData data) : ITableOfContents<T>
    {
        /// <summary>
        /// The native name is a fixed eight-byte field padded with trailing spaces, which TrimEnd
        /// removes so it can serve as a dictionary key.
        /// </summary>
        public string Name { get; set; } = Encoding.UTF8.GetString(data.name, 8).TrimEnd();
        public long Count { get; init; } = data.count;
        public int AssignedCount { get; init; } = (int)data.assignedCount;
        /// <summary>
        /// The three index properties are views into AllIndices, which always has three entries
        /// taken from the native record.
        /// </summary>
        public int FirstIndex { get => this.AllIndices[0]; }
        public int SecndIndex { get => this.AllIndices[1]; }
        public int ThirdIndex { get => this.AllIndices[2]; }
        public int[] AllIndices { get; init; } = [data.firstIndex, data.secndIndex, data.thirdIndex];
        public SifIndexType IndexType { get; init; } = (SifIndexType)data.indexType;
        public SifIndexRepeatCode IndexRepeatCode { get; init; } = (SifIndexRepeatCode)data.indexRepeatCode;
        /// <summary>
        /// Enum casts keep the raw native integers, so values with no named member still pass
        /// through unchanged.
        /// </summary>
        public CoreDefinitions.SinDataIndexType DataTypeDefinitionCode { get; init; } = (CoreDefinitions.SinDataIndexType)data.dataTypeDefinitionCode;
    }

    // ── SifDataReader ─────────────────────────────────────────────────────────

    /// <summary>
    /// Implements <see cref="ISifDataReader"/> by delegating to native C++ reader functions.
    /// </summary>
    internal class SifDataReader : ISifDataReader
    {
        /// <summary>
        /// Native reader handle; reset to zero on Dispose so the reference is released only once.
        /// </summary>
        internal nint _reader;
        /// <summary>
        /// Selects the basic model within the file; every SifDataType_Make call in this reader
        /// carries it.
        /// </summary>
        internal int _ihref;

        internal SifDataReader(nint reader, int ihref = 0)
        {
            _reader = reader;
            _ihref = ihref;
        }

        /// <summary>
        /// Runs only if Dispose was not called, because Dispose suppresses finalization after
        /// releasing the handle.
        /// </summary>
        ~SifDataReader() => ISifDataReader_Release(_reader);

        public int CreateModel() => ISifDataReader_CreateModel(_reader);

        /// <summary>
        /// The name and _ihref are combined into a native type descriptor on every call.
        /// </summary>
        public long GetCount(string name)
            => ISifDataReader_GetCount(_reader, SifDataType_Make(name, _ihref));

        public long[] GetTabDimensions(string name)
        {
            int[] IndexInfo = new int[3];
            int length = ISifDataReader_GetTabDimensions(_reader, SifDataType_Make(name, _ihref), IndexInfo);
            return LongFromIntArray(IndexInfo, length);
        }

        public bool ReadText(string name, long[] id, out string text)
        {
            // Reuses the list overload, then flattens the text of every record into one string.
            List<ISifData> sifDataList = this.ReadText(name, id);
            StringBuilder sb = new();
            foreach (ISifData sd in sifDataList)
            {
                if (sd.TextList is not null)
                {
                    // A second newline is added at each record boundary, so records are separated
                    // by a blank line; records ["a","b"] and ["c"] give "a\nb\n\nc".
                    if (0 < sb.Length) { sb.AppendLine(); }
                    foreach (string t in sd.TextList)
                    {
                        if (0 < sb.Length) { sb.AppendLine(); }
                        sb.Append(t);
                    }
                }
            }
            text = sb.ToString();
            // True when at least one record with text was found, even if its text is empty.
            return 0 < sifDataList.Count;
        }

        public List<ISifData> ReadText(string name, long[] id)
        {
            // Some read requests implemented as a call to ReadDataImpl must return all available
            // data even if the call include nonempty index values.
            //
            // The GetIndexInfo(name) is a heuristic method, but it's probably always correct.
            // The following assumption is only used:
            //
            // The dimension is equal to the length of index-to-index relation, which may be one of:
            //
            // 0: Completely irregular text data, e.g. /xy(14 1)T, S26T, S27T, S31T
            // 1: One-dimensional data arrays whose integer index is regularly increasing with a step size of 1.
            // 2: Two-dimensional data arrays whose integer indexes are regularly increasing both with a step size as 1.
            // 3: Three-dimensional data arrays whose integer indexes are regularly increasing both with a step size as 1.
            long[] indexInfo = GetIndexInfo(name);
            // A non-empty index relation means the id values can select records; otherwise all
            // records are read with blocks of 10000.
            List<ISifData> sifDataList = indexInfo.Length != 0 ? ReadDataImpl(name, id) : ReadAll(name, 10000);
            // Records without text items carry a null TextList and are removed, so only
            // text-bearing records are returned.
            sifDataList.RemoveAll(data => data.TextList == null);
            return sifDataList;
        }

        public void SetFirstTimeReadAll(string name)
        {
            // Rewinds a cached block enumerator so the next ReadAll starts at the first record;
            // names not read yet have no enumerator and need nothing.
            if (_bucketState.TryGetValue(name, out var iEnumerator))
            {
                iEnumerator.Reset();
            }
        }

        public List<ISifData> ReadAll(string name, long blockSize, out bool noMoreData)
        {
            // One enumerator per name is cached in _bucketState, so consecutive block reads of the
            // same type continue where the last block ended.
            if (!_bucketState.TryGetValue(name, out var iEnumerator))
            {
                nint[] result_native_internal = Enumerator.AllocateInternalState();
                unsafe
                {
                    fixed (nint* __result_native = result_native_internal)
                    {
                        // The native call initialises the freshly allocated state, which the
                        // Enumerator then owns for as long as it stays in the cache.
                        ISifDataReader_ReadAllEnumerator(_reader, SifDataType_Make(name, _ihref), __result_native);
                    }
                }
                bool isSiuReader = ModelFileType() == "SIU";
                iEnumerator = new Enumerator(name, result_native_internal, isSiuReader);
                _bucketState.Add(name, iEnumerator);
            }
            // The native side may replace the requested size; long.MaxValue means read everything.
            blockSize = iEnumerator.BlockSizeCount(blockSize);
            if (blockSize == long.MaxValue)
            {
                // Rewinds first so a read-everything request starts at record one, whatever
                // earlier blocks consumed.
                iEnumerator.Reset();
            }
            // Capacity is capped by the record count so a huge block size does not allocate a huge
            // list; with blockSize 10000 and 250 records the capacity is 250.
            List<ISifData> sifDataBucket = new((int)Math.Min(blockSize, GetCount(name)));
            for (long i = 0; i < blockSize; i++)
            {
                // Stops early when the enumerator runs out, so the last block can be shorter than
                // blockSize.
                if (!iEnumerator.MoveNext()) { break; }
                sifDataBucket.Add(iEnumerator.Current);
            }
            // Done when a block comes back empty or after a full read; a short but non-empty block
            // does not end the sequence, so the next call returns the empty block that does.
            noMoreData = (sifDataBucket.Count == 0) || (blockSize == long.MaxValue);
            return sifDataBucket;
        }

        public List<ISifData> ReadAllBlock(string name, long blocksize)
        {
            var data = this.ReadAll(name, blocksize, out bool noMoreData);
            if (noMoreData)
            {
                // Any block flagged as the end is dropped, so callers loop until they get an empty
                // list.
                return [];
            }
            return data;
        }

        public List<double[]> ReadAllAsDoubleArrayBlock(string name, long blockSize)
        {
            var data = this.ReadAll(name, blockSize, out bool noMoreData);
            List<double[]> arrays = new(data.Count);
            // As in ReadAllBlock, the end-of-data block yields an empty list; the arrays are the
            // records' own Data arrays, not copies.
            if (!noMoreData)
            {
                foreach (ISifData d in data)
                {
                    arrays.Add(d.Data);
                }
            }
            return arrays;
        }

        public List<ISifData> ReadAll(string name, long blockSize = 10000)
        {
            // Rewinds any cached enumerator first so that a complete read never starts partway
            // through after earlier block reads.
            this.SetFirstTimeReadAll(name);
            var data = this.ReadAll(name, blockSize, out bool noMoreData);
            // Appends blocks until one reports no more data; the final empty block adds nothing.
            while (!noMoreData)
            {
                data.AddRange(this.ReadAll(name, blockSize, out noMoreData));
            }
            return data;
        }

        /// <summary>Returns a list of identities and data items as given by the SIF index and data type.</summary>
        private List<ISifData> ReadDataImpl(string name, long[] id)
        {
            // A new enumerator is built for each call and not cached, unlike ReadAll, so indexed
            // reads do not affect block read position.
            nint[] result_native_internal = Enumerator.AllocateInternalState();
            unsafe
            {
                fixed (nint* __result_native = result_native_internal)
                {
                    // The long ids are narrowed to int for the native filter.
                    ISifDataReader_ReadEnumerator(_reader, SifDataType_Make(name, _ihref), IntFromLongArray(id), __result_native);
                }
            }
            bool isSiuReader = ModelFileType() == "SIU";
            var res = new List<ISifData>();
            // using disposes the enumerator once all matching records have been copied into the
            // list.
            using var iEnumerator = new Enumerator(name, result_native_internal, isSiuReader);
            while (iEnumerator.MoveNext())
            {
                res.Add(iEnumerator.Current);
            }
            return res;
        }

        public List<ISifData> ReadData(string name, long[] id)
        {
            // Text data types are only read from SIN files; for other model file types an empty list is returned.
            string modelFileType = ModelFileType();
            // For model files other than SIN, text types return an empty list without a native
            // call.
            if ((modelFileType != "SIN") && IsSifTextDataType(name)) { return []; }
            return ReadDataImpl(name, id);
        }

        public double[] ReadExt(string name, long[] id)
        {
            long[] indexInfo = GetIndexInfo(name);
            // Irregular types with no index relation ignore id and read every record.
            List<ISifData> sifDataList = indexInfo.Length != 0 ? ReadData(name, id) : ReadAll(name, 10000);

            int dataCount = sifDataList.Count;
            if (dataCount == 0) { return []; }

            // Starts at 1 to leave room for the leading record count.
            int length = 1;
            foreach (ISifData data in sifDataList) { length += data.Data.Length; }

            double[] res = new double[length];
            // Layout is the record count followed by all values in record order; records of 3 and
            // 2 values give length 6, res[0] = 2, then 3 values, then 2.
            res[0] = dataCount;
            length = 1;
            foreach (ISifData data in sifDataList)
            {
                Array.Copy(data.Data, 0, res, length, data.Data.Length);
                length += data.Data.Length;
            }
            return res;
        }

        public SortedDictionary<string, ITableOfContents<int>> GetToc()
        {
            // Starts with 64 entries and retries once with the exact count if the native side
            // reports more.
            TableOfContentsData[] toc_data = new TableOfContentsData[64];
            int toc_count = ISifDataReader_GetToc(_reader, _ihref, toc_data, toc_data.Length);
            if (toc_data.Length < toc_count)
            {
                toc_data = new TableOfContentsData[toc_count];
                toc_count = ISifDataReader_GetToc(_reader, _ihref, toc_data, toc_data.Length);
            }
            SortedDictionary<string, ITableOfContents<int>> all_toc = [];
            // Uses the count from the last call; SortedDictionary.Add throws if two entries share
            // a trimmed name.
            for (int i = 0; i < toc_count; i++)
            {
                TableOfContents<int> toc = new(toc_data[i]);
                all_toc.Add(toc.Name, toc);
            }
            return all_toc;
        }

        public void WriteToc(StreamWriter streamWriter) { }

        public void Close() { this.Dispose(); }

        public void Dispose()
        {
            // The zero check makes Dispose and Close safe to call more than once.
            if (_reader != IntPtr.Zero)
            {
                ISifDataReader_Release(_reader);
                _reader = IntPtr.Zero;
                GC.SuppressFinalize(this);
            }
        }

        internal ISifDataReader GetReader(int ihref)
        {
            // Takes an extra native reference so the new reader and this one can each release on
            // their own; both share the handle but use different ihref values and separate
            // enumerator caches.
            ISifDataReader_Retain(_reader);
            return new SifDataReader(_reader, ihref);
        }

        /// <summary>
        /// Cached block enumerators keyed by the caller's name string, so names that differ only in
        /// padding get separate entries.
        /// </summary>
        private Dictionary<string, Enumerator> _bucketState = [];

        /// <summary>
        /// Queried fresh on each call rather than cached.
        /// </summary>
        private string ModelFileType() => Marshal.PtrToStringUTF8(ISifDataReader_ModelFileType(_reader));
    }

    // ── SifDataWriter ─────────────────────────────────────────────────────────

    internal partial class SifDataWriter : ISifDataWriter
    {
        /// <summary>
        /// Protected so SifSubModelWriter can send sub-model writes to the same native writer;
        /// reset to zero once closed.
        /// </summary>
        protected nint _writer;
        /// <summary>
        /// Always zero for writers built here, so type descriptors target the first basic model.
        /// </summary>
        protected int _ihref;

        internal SifDataWriter(nint writer)
        {
            _writer = writer;
            _ihref = 0;
        }

        /// <summary>
        /// Runs only when Dispose was skipped, because Dispose suppresses finalization after
        /// closing.
        /// </summary>
        ~SifDataWriter() => ISifDataWriter_Close(_writer);

        public long[] GetTabDimensions(string name)
        {
            int[] IndexInfo = new int[3];
            int length = ISifDataWriter_GetTabDimensions(_writer, SifDataType_Make(name, _ihref), IndexInfo);
            return LongFromIntArray(IndexInfo, length);
        }

        public bool CreateTab(string name, long[] maxIds, long maxNumberOfArrays = 0)
        {
            return ISifDataWriter_CreateTab(_writer, SifDataType_Make(name, _ihref), IntFromLongArray(maxIds), maxNumberOfArrays);
        }

        public virtual bool Write(string name, double[] data, bool appendDataLength)
        {
            // i is the offset where the values start: 1 when the length is stored in front, else
            // 0.
            int i = appendDataLength ? 1 : 0;
            float[] sifF32s = new float[data.Length + i];
            // The length is stored as a float in front of the values; [1.5, 2.0] with
            // appendDataLength gives [2, 1.5, 2.0].
            if (appendDataLength) { sifF32s[0] = data.Length; }
            // Values are narrowed to single precision, so doubles beyond float precision are
            // rounded.
            for (int j = 0; j < data.Length; j++) { sifF32s[i + j] = (float)data[j]; }
            return ISifDataWriter_Write(_writer, SifDataType_Make(name, _ihref), sifF32s);
        }

        public bool Write(string name, double[] data)
        {
            return this.Write(name, data, false);
        }

        public bool WriteData(string name, List<ISifData> listOfData)
        {
            // Text types go through WriteText record by record, everything else through the
            // numeric Write path.
            if (IsSifTextDataType(name))
            {
                long[] indexInfo = GetIndexInfo(name);
                foreach (ISifData data in listOfData)
                {
                    // The first index-relation entry is used as a position inside the record's
                    // numeric data to find its id; with no relation the id is -1.
                    long id = indexInfo.Length == 0 ? -1 : (long)data.Data[indexInfo[0]];
                    this.WriteText(name, id, data.TextList);
                }
            }
            else
            {
                foreach (ISifData data in listOfData)
                {
                    // Calls the virtual three-argument Write without a length prefix, so
                    // SifSubModelWriter routes these writes to its model too.
                    this.Write(name, data.Data);
                }
            }
            // Returns true whatever the individual writes report.
            return true;
        }

        public bool WriteDate(string programName, string programVersion, string programReleaseDate)
        {
            return ISifDataWriter_WriteDate(_writer, _ihref, programName, programVersion, programReleaseDate);
        }

        public bool WriteSifFile(string filename) { return ISifDataWriter_WriteSifFile(_writer, _ihref, filename); }

        public bool WriteSifFile(ISifDataReader sifDataReader, string filename, int blockSize = 10000)
        {
            return false;
        }

        public void Close()
        {
            this.Dispose();
        }

        public void Dispose()
        {
            // Closes the native writer once; a second Close or Dispose does nothing.
            if (_writer != IntPtr.Zero)
            {
                ISifDataWriter_Close(_writer);
                _writer = IntPtr.Zero;
                GC.SuppressFinalize(this);
            }
        }
    }

    // ── SifSubModelWriter ─────────────────────────────────────────────────────

    internal class SifSubModelWriter(nint writer, nint model) : SifDataWriter(writer)
    {
        /// <summary>
        /// Native sub-model handle passed with every write; it is not closed by this class, only
        /// the inherited writer handle is.
        /// </summary>
        private nint _model = model;

        /// <summary>
        /// Same float conversion and optional length prefix as the base Write, but the data goes
        /// through the sub-model entry point with _model.
        /// </summary>
        public override bool Write(string name, double[] data, bool appendDataLength)
        {
            int i = appendDataLength ? 1 : 0;
            float[] sifF32s = new float[data.Length + i];
            if (appendDataLength) { sifF32s[0] = data.Length; }
            for (int j = 0; j < data.Length; j++) { sifF32s[i + j] = (float)data[j]; }
            return ISifSubModelWriter_Write(_writer, SifDataType_Make(name, _ihref), sifF32s, _model);
        }

        public override unsafe bool WriteText(string name, long dataTypeIndex, List<string> sifText)
        {
            // The text list is handed to WithTexts, whose pointer and count are forwarded with the
            // narrowed index and _model.
            return WithTexts(sifText, (texts, count) =>
                ISifSubModelWriter_WriteText(_writer, SifDataType_Make(name, _ihref), (int)dataTypeIndex, (data_t*)texts, count, _model));
        }
    }

    // ── SifInput ──────────────────────────────────────────────────────────────

    /// <summary>
    /// Implements <see cref="ISifInput"/> backed by a native SIFIO reader.
    /// </summary>
    internal class SifInput : ISifInput
    {
        private SifDataReader _reader;

        internal unsafe SifInput(string modelName)
        {
            // The same zero-handle check as CreateReader, with the same error message.
            nint reader = SesamDataFactory_CreateReader(modelName, null);

            if (reader == IntPtr.Zero)
                throw new Exception("The model file: " + Environment.NewLine +
                                    "   " + modelName + Environment.NewLine +
                                    "does not exist." + Environment.NewLine);

            this._reader = new SifDataReader(reader);
            // The model is built at construction, and its native return value is kept as
            // Diagnostic.
            this.Diagnostic = this._reader.CreateModel();
        }

        public int Diagnostic { get; }
        public List<ISifData> ReadAllData(string name) { return []; }
        public List<ISifData> ReadData(string name, params int[] id) { return []; }
        public List<ISifData> ReadTextData(string name, params int[] id) { return []; }
        public string ReadText(string name, params int[] id) { return string.Empty; }
        /// <summary>
        /// Counts are read through the wrapped SifDataReader, so they use ihref 0.
        /// </summary>
        public long GetCount(string name) { return _reader.GetCount(name); }
        /// <summary>
        /// Releases the wrapped reader's native handle; the SifInput cannot be used for counts
        /// afterwards.
        /// </summary>
        public void Dispose() { _reader.Dispose(); }
    }

    // ── Blittable marshal types ───────────────────────────────────────────────

    [StructLayout(LayoutKind.Sequential)]
    internal struct SifDataReaderDescriptor
    {
        internal uint compatibility;
    }

    /// <summary>
    /// Field order and sizes must match the native type descriptor, since it is passed and returned
    /// by value.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal unsafe struct SifDataTypeData
    {
        /// <summary>
        /// Eight-byte fixed name matching the conventional eight-letter SIF keyword width.
        /// </summary>
        internal fixed byte name[8];
        internal int ihref;
        internal byte flags;
        internal byte indexType;
        internal ushort indexToIndexInfo;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal unsafe struct SifDataWriterDescriptor
    {
        internal int maxHRef;
        /// <summary>
        /// A C# bool takes one byte in memory, and the three padding bytes that follow round the
        /// struct up to eight bytes.
        /// </summary>
        internal bool preferPageFileAllocation;
        internal fixed byte _padding[3];
    }

    /// <summary>
    /// Mirrors one native table-of-contents record; the ordering of fields, including the two
    /// longs, must match the native layout.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal unsafe struct TableOfContentsData
    {
        internal fixed byte name[8];
        internal long count;
        internal int indexType;
        internal int firstIndex;
        internal int secndIndex;
        internal int thirdIndex;
        internal long assignedCount;
        internal int dataTypeDefinitionCode;
        internal int indexRepeatCode;
    }

    /// <summary>
    /// Text is passed as a pointer plus byte length, so strings are read with an explicit length
    /// instead of scanning for a terminator.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct data_t
    {
        internal nint bytes;
        /// <summary>
        /// Unsigned 64-bit on the native side; readers narrow it to int before converting.
        /// </summary>
        internal ulong length;
    }
}
