/*
 * Builds a binary SIN stream from SIF cards, and can also turn such a stream back into a SIF text
 * file. BuildHeader places the fixed header blocks, one result block per super element and a
 * closing block below a fixed boundary, then moves the cursor past that boundary and creates the
 * pointer tables. Data group tables and their zero-filled slot arrays are laid out next, either
 * one at a time through AddDataTypeDimension or all at once in WriteDataTypes. Every record is
 * appended at one shared byte cursor, _nextPositionAtSinFile, and its address is stored in its
 * group's slot; each allocation advances the cursor and re-aligns it to 8 bytes, and MRC and the
 * highest valid address follow it. WriteHeader, WriteDataGroupTables and the pointer table writers
 * then store the finished tables, while record writes go through an internal buffer or straight to
 * the data type writer, a choice fixed in the constructor.
 */
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.Decoder
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Text;

    /// <summary>
    /// Writes to the stream it is given and closes or disposes that stream in WriteSifFile and
    /// Dispose, so the caller hands ownership of the stream to this object.
    /// </summary>
    public class SinWriter : ISinWriter, ISinHeaderAccess, IDisposable
    {
        /// <summary>
        /// Index passed to UpdateAssignedDimension for every non-indexed record; the same array is
        /// shared across calls and is never modified here.
        /// </summary>
        private readonly int[] _indexInfoForNonIndexedData = new[] { -1, -1, -1 };

        /// <summary>
        /// One lookup per super element, held at position iref - 1, mapping each data type name to
        /// its allocated count and index bounds; it drives the table layout, the slot count checks
        /// and the conversion back to SIF.
        /// </summary>
        private readonly List<CachedKeyValueSortedDictionary<string, IDataTypeTableLookUp<int>>>
            _dataLookUpTable;

        /// <summary>
        /// Byte offset of the next free position in the stream. It starts at 0 while the header
        /// blocks are placed, jumps past the header area in FinishHeader, and after that only
        /// grows, being re-aligned to 8 bytes after each allocation.
        /// </summary>
        private long _nextPositionAtSinFile;
        /// <summary>
        /// Receives the header bytes in WriteHeader; its length at the moment the allocate block is
        /// filled sets IPFILE.
        /// </summary>
        private readonly List<byte> _byteList;
        /// <summary>
        /// Header block whose INorsamAccess view holds MRC and the highest valid address; both
        /// properties read -1 until GenerateStaticPartOfHeader has created it.
        /// </summary>
        private IHeaderData _norsam;

        /// <summary>
        /// Created only when SinDecoderLibOperation.WriteFileNameOntoSinFile is set, and written in
        /// WriteHeader only under the same flag.
        /// </summary>
        private IHeaderData _filename;
        /// <summary>
        /// Its fields are filled in by WriteHeader from the norsam MRC; WriteHeader throws if this
        /// block is not an IAllocateHeader.
        /// </summary>
        private IHeaderData _allocate;
        /// <summary>
        /// Result header per super element, keyed by iref. Its entries decide which super elements
        /// get pointer tables, and they are written by WriteHeader, WritePointerTable and
        /// WritePointerTableAll.
        /// </summary>
        private readonly CachedKeyValueSortedDictionary<int, IHeaderData> _result;
        /// <summary>
        /// Closing header block, created last in FinishHeader and appended last to the header
        /// bytes.
        /// </summary>
        private IHeaderData _iend;
        /// <summary>
        /// One pointer table and array per super element at position iref - 1, created by
        /// BuildPointerTableStd or BuildPointerTableAll; its Count sets the upper bound of the
        /// super element loops.
        /// </summary>
        private readonly List<IPointerTableAndArray> _pointerTableAndArray;
        /// <summary>
        /// Writes bytes at given addresses. Records and slots use it directly when buffering is
        /// off, and pointer tables and data group table headers always use it.
        /// </summary>
        private readonly ISinDataTypeWriter _sinDataTypeWriter;
        /// <summary>
        /// Buffer built around _sinDataTypeWriter. Records and slot addresses go through it only
        /// when _useInternalWriterBuffer is true, but WriteSifFile and Dispose close it in either
        /// case.
        /// </summary>
        private readonly ISinWriterBuffer _sinWriterBuffer;
        /// <summary>
        /// Fixed at construction from GlobalConfiguration.SinWriterBufferSizeBytes; a value of zero
        /// or more turns buffering on.
        /// </summary>
        private readonly bool _useInternalWriterBuffer;

        /// <summary>
        /// Width cap, in characters, for TD text lines on indexed records.
        /// </summary>
        private readonly int _maxTextLength;
        /// <summary>
        /// Fixed line width for text on non-indexed records; every line is cut or padded to exactly
        /// this many characters.
        /// </summary>
        private const int MaxTextLengthDateText = 72;
        /// <summary>
        /// True until the stream is closed. It gates both WriteSifFile and Dispose, so the stream
        /// is closed at most once.
        /// </summary>
        private bool _isNotClosed;
        /// <summary>
        /// Scratch index values for the indexed record being written. It is reused for every
        /// record, so its contents change from one record to the next.
        /// </summary>
        private readonly int[] _indexInfoBuffer = new int[3];
        /// <summary>
        /// Facts about the last data group handled by CreateAddressesAndWriteIndexedData; replaced
        /// whenever the group name changes.
        /// </summary>
        private DataTypeInfo _cachedInfo;
        /// <summary>
        /// Last name seen by the public WriteDataType and whether that type is length-first.
        /// </summary>
        private (string Name, bool IsLengthFirst) _cachedIsLengthFirst;
        /// <summary>
        /// Single-slot list that the public WriteDataType reuses to pass one card on, so no new
        /// list is allocated for each call.
        /// </summary>
        private readonly List<ISifData> _cachedSifCardList;
        private readonly int _numberOfSuperElements;

        /// <summary>
        /// numberOfSuperElements sets the starting capacity of the two per-super-element lists;
        /// both lists still grow as super elements are added.
        /// </summary>
        public SinWriter(Stream sinStream, int numberOfSuperElements = 1)
        {
            _numberOfSuperElements = numberOfSuperElements;
            _cachedInfo = new DataTypeInfo();
            // The placeholder name makes the first WriteDataType call compute the length-first
            // flag for the real name.
            _cachedIsLengthFirst = ("DOESNOTEXIST", false);
            // The null slot is overwritten by every WriteDataType call before the list is used.
            _cachedSifCardList = new List<ISifData> { null };
            _isNotClosed = true;
            FileStream = sinStream;
            _nextPositionAtSinFile = 0L;
            _result = new CachedKeyValueSortedDictionary<int, IHeaderData>();
            _pointerTableAndArray = new List<IPointerTableAndArray>(numberOfSuperElements);
            _dataLookUpTable = new List<CachedKeyValueSortedDictionary<string, IDataTypeTableLookUp<int>>>(numberOfSuperElements);
            _byteList = new List<byte>();
            // The buffer wraps this same data type writer, so buffered writes and direct writes
            // both end up in the one stream.
            _sinDataTypeWriter = SinDataTypeWriterFactory.Create(sinStream);
            _sinWriterBuffer = SinWriterBufferFactory.Create(_sinDataTypeWriter);
            _useInternalWriterBuffer = GlobalConfiguration.SinWriterBufferSizeBytes >= 0;

            _maxTextLength = 64;
        }

        /// <summary>
        /// Converts the data of super element iref in this stream back into a SIF file named
        /// filename. It works once: the stream is closed at the end, and later calls return false
        /// without doing anything. It returns true only when the super element has a lookup;
        /// otherwise no cards are written, but the stream is still closed. An invalid file name
        /// throws before the stream is closed.
        /// </summary>
        public bool WriteSifFile(int iref, string filename)
        {
            var result = false;

            // Largest number of record positions read in one step while a data group is converted.
            var blockSize = GlobalConfiguration.WriteSifFileBlockSize;

            if (_isNotClosed)
            {
                // Buffered writes must reach the stream before it is reread to build the table of
                // contents.
                _sinWriterBuffer?.Flush(true);
                _sinWriterBuffer?.Close();
                FileStream?.Flush();
                var noUserDataTypes = new NoUserDataTypes();
                // Same stream object as FileStream, now read back from the start.
                var sinReader = FileStream;
                // Position 0 so that CreateDataGroupHeadAddresses reads the stream from its first
                // byte.
                sinReader.Position = 0L;
                // The group tables are read back from the stream itself. Only groups present in
                // the file are converted, and a type in the lookup with no table in the file is
                // skipped.
                var tableOfContents =
                    StaticHelper.CreateDataGroupHeadAddresses(sinReader, noUserDataTypes,
                        out _);
                if (!FileHelper.IsFileNameValid(filename))
                {
                    throw new Exception("SinWriter.WriteSifFile -- Invalid file name = " +
                                        filename.ToString(CultureInfo.InvariantCulture));
                }

                // The SIF output is written through the base stream of a StreamWriter opened on
                // filename, so an existing file of that name is overwritten.
                var sifWriter = new SifWriter(new StreamWriter(filename).BaseStream);
                if (HasDataTableLookUp(iref))
                {
                    // Data types are visited in the order GenerateTheSifMergeOrderToC returns for
                    // this lookup, and that order sets the card order in the output file.
                    foreach (var nameAndValue in StaticHelper.GenerateTheSifMergeOrderToC(1,
                                 GetDataTableLookUp(iref)))
                    {
                        var name = nameAndValue.Value.Name;
                        // HIERARCH records are each followed by an IEND card, so the output
                        // terminates each hierarchy block.
                        var contentsIsLengthFirst = name == "HIERARCH";
                        if (tableOfContents.TryGetValue(name, out var dataGroupTable))
                        {
                            var dataGroupTableArray = DataGroupTableArrayFactory.Create();
                            dataGroupTableArray.FirstTimeRead = true;
                            // The dimension card is written only when the type was allocated with
                            // a count above zero, and only if CoreDefinitions returns one.
                            if (nameAndValue.Value.Count > 0)
                            {
                                // The lookup's three index bounds, passed to CoreDefinitions to
                                // form the values of the dimension card.
                                var dimensions = new double[]
                                {
                                    nameAndValue.Value.FirstIndex, nameAndValue.Value.SecndIndex,
                                    nameAndValue.Value.ThirdIndex
                                };

                                double[] dimMinusDataTypeDefinition = null;
                                if (CoreDefinitions.MinusDataTypeDefinition(name, dimensions,
                                        out dimMinusDataTypeDefinition))
                                {
                                    sifWriter.WriteCard(name, dimMinusDataTypeDefinition);
                                }
                            }

                            // True for types that are not length-first; it is passed to WriteCard
                            // for each record of the group, in both branches below.
                            var useReverseSort = !CoreDefinitions.IsLengthFirstDataType(name);

                            if (contentsIsLengthFirst)
                            {
                                List<ISifData> sifData;
                                // Records are read in blocks of blockSize until an empty block
                                // comes back.
                                do
                                {
                                    // Each call returns up to blockSize positions from the group
                                    // table and goes on from where the previous call stopped; the
                                    // loop ends when a block yields no records.
                                    var setPositions =
                                        dataGroupTableArray.CreateSetInsertionOrderOfNonZeroPositions(
                                            ref sinReader, dataGroupTable, blockSize);
                                    sifData =
                                        DataGroupContents.GetAllFromListOfPositions(ref sinReader,
                                            dataGroupTable, setPositions);

                                    foreach (var data in sifData)
                                    {
                                        sifWriter.WriteCard(data, useReverseSort);
                                        sifWriter.WriteCard(
                                            SifDataFactory.Create("IEND    ", new double[] { 1, 0, 0, 0 }),
                                            false);
                                    }
                                } while (sifData.Count != 0);
                            }
                            else
                            {
                                List<ISifData> sifData;
                                do
                                {
                                    var setPositions =
                                        dataGroupTableArray.CreateSetInsertionOrderOfNonZeroPositions(
                                            ref sinReader, dataGroupTable, blockSize);
                                    sifData =
                                        DataGroupContents.GetAllFromListOfPositions(ref sinReader,
                                            dataGroupTable, setPositions);

                                    foreach (var data in sifData)
                                    {
                                        sifWriter.WriteCard(data, useReverseSort);
                                    }
                                } while (sifData.Count != 0);
                            }

                            dataGroupTableArray.FirstTimeRead = true;
                        }
                    }


                    // The closing IEND card ends the output file. The SIF writer is then flushed
                    // and closed before the result is set to true.
                    sifWriter.WriteIend();
                    sifWriter.Flush();
                    sifWriter.Close();
                    result = true;
                }

                // After conversion the stream is closed and marked as closed.
                FileStream?.Close();
                _isNotClosed = false;
            }

            return result;
        }

        /// <summary>
        /// Converts every data type held by sifDataReader into a SIF file, in the order
        /// GenerateTheSifMergeOrderToC gives, and passes blockSize on to each ReadAll call. No SIN
        /// stream is involved. Any exception raised during the conversion is caught and reported as
        /// a false result.
        /// </summary>
        public static bool WriteSifFile(ISifDataReader sifDataReader, string filename,
            int blockSize = 10000)
        {
            try
            {
                var sifWriter = new SifWriter(new StreamWriter(filename).BaseStream);
                var lookUpTableNameSorted =
                    StaticHelper.GenerateTheSifMergeOrderToC(1, sifDataReader);

                foreach (var toc in lookUpTableNameSorted)
                {
                    // Names are upper-cased and padded to 8 characters to match stored data type
                    // names.
                    var name = toc.Value.Name.ToUpperInvariant().PadRight(8);
                    sifDataReader.SetFirstTimeReadAll(name);
                    var dataRead = sifDataReader.ReadAll(name, blockSize);
                    var useReverseSort = !CoreDefinitions.IsLengthFirstDataType(name);

                    // The padded name can equal "HIERARCH" exactly because that word already has 8
                    // characters. HIERARCH cards are written with reverse sort off, whatever
                    // useReverseSort holds.
                    if (name == "HIERARCH")
                    {
                        // Each HIERARCH record is converted and followed by an IEND card.
                        foreach (var data in dataRead)
                        {
                            sifWriter.WriteCard(data, false);
                            sifWriter.WriteCard(
                                SifDataFactory.Create("IEND    ", new double[] { 1, 0, 0, 0 }), false);
                        }
                    }
                    else
                    {
                        // Other types use reverse sort when they are not length-first.
                        foreach (var data in dataRead)
                        {
                            sifWriter.WriteCard(data, useReverseSort);
                        }
                    }
                }

                // A closing IEND card follows the last data type.
                sifWriter.WriteIend();
                sifWriter.Flush();
                sifWriter.Close();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the allocated index bounds of a data type in super element iref: one value for
        /// HIERARCH, three for other types, and an empty array when the type was never added. An
        /// iref outside the lookup list makes ElementAt throw.
        /// </summary>
        public long[] GetDataTypeDimension(int iref, string name)
        {
            if (GetDataTableLookUp(iref).TryGetValue(name, out var tableLookUp))
            {
                if (CoreDefinitions.GetSinDataTypeDefinitionCode(name) ==
                    CoreDefinitions.SinDataIndexType.HIERARCH)
                {
                    // HIERARCH stores -1 dimensions, so the size reported is clamped to at least
                    // 0.
                    return new long[] { Math.Max(0, tableLookUp.FirstIndex) };
                }

                return new long[] { tableLookUp.FirstIndex, tableLookUp.SecndIndex, tableLookUp.ThirdIndex };
            }

            return Array.Empty<long>();
        }

        /// <summary>
        /// Registers the count and index bounds of one data type for super element iref, creating
        /// that super element's lookup if needed. With standardUsage, the data group table and its
        /// zero-filled slot array are laid out at the cursor at once, which needs the pointer table
        /// made by BuildHeader. Without it, only the lookup entry is added, and WriteDataTypes does
        /// the layout later.
        /// </summary>
        public void AddDataTypeDimension(int iref, string name, long count, int firstDimension,
            int secndDimension, int thirdDimension, bool standardUsage)
        {
            SetDataTableLookUpIfDoesNotExist(iref,
                new CachedKeyValueSortedDictionary<string, IDataTypeTableLookUp<int>>());
            var dataLookUpTable = GetDataTableLookUp(iref);

            if (!dataLookUpTable.ContainsKey(name))
            {
                if (CoreDefinitions.GetSinDataTypeDefinitionCode(name) ==
                    CoreDefinitions.SinDataIndexType.HIERARCH)
                {
                    // HIERARCH has no index dimensions, so all three are forced to -1.
                    firstDimension = -1;
                    secndDimension = -1;
                    thirdDimension = -1;
                }

                // Created after the HIERARCH override, so the lookup and the table built from it
                // both hold -1 dimensions for that type.
                var tableLookUp = DataTypeTableLookUpFactory.Create<int>(name, count, firstDimension,
                    secndDimension,
                    thirdDimension);

                if (standardUsage)
                {
                    // Buffered data is flushed before new tables are laid out, because table
                    // creation writes zeros straight to the stream.
                    if (_useInternalWriterBuffer)
                    {
                        _sinWriterBuffer.Flush(true);
                    }

                    // GetPointerTableAndArray throws when BuildHeader has not created a pointer
                    // table for iref, so the header has to be built before any standard addition.
                    InitiateDataGroupTableArray(name, tableLookUp, GetPointerTableAndArray(iref));
                }

                // The lookup entry is added only after the table is laid out, so if the layout
                // throws, the name is not registered.
                dataLookUpTable.Add(name, tableLookUp);
                return;
            }

            // Adding the same data type twice for one super element throws.
            throw new ApplicationException("SinWriter.AddDataTypeDimension -- Data type = " + name +
                                           " -- is already added for Super Element = " +
                                           iref.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Writes one card of type name to super element iref. It goes through the same private
        /// path as a list of cards, using the cached single-slot list.
        /// </summary>
        public void WriteDataType(int iref, string name, double[] sifVal, bool shiftRight)
        {
            // Comparing against the cached name skips a CoreDefinitions lookup for runs of cards
            // of the same type.
            if (!name.Equals(_cachedIsLengthFirst.Name))
            {
                _cachedIsLengthFirst = (name, CoreDefinitions.IsLengthFirstDataType(name));
            }

            // A right shift is applied only to types that are not length-first, and only when
            // shiftRight is set.
            _cachedSifCardList[0] = shiftRight
                ? _cachedIsLengthFirst.IsLengthFirst
                    ? SifDataFactory.Create(name, sifVal)
                    : SifDataFactory.Create(name, CoreDefinitions.ResizeAndShiftRight(sifVal))
                : SifDataFactory.Create(name, sifVal);

            WriteDataType(iref, name, _cachedSifCardList);
        }

        /// <summary>
        /// Builds one card with the numbers 4, dataTypeIndex, 0, 0 and the given text lines, then
        /// writes it like any other card. The text is encoded later, when the record bytes are
        /// built for its group.
        /// </summary>
        public void WriteTdText(int iref, string name, long dataTypeIndex, List<string> sifText)
        {
            var name1 = name;
            var sifData = new List<ISifData>
            {
                SifDataFactory.Create(name1, new double[] { 4, dataTypeIndex, 0, 0 }, sifText)
            };

            WriteDataType(iref, name1, sifData);
        }

        /// <summary>
        /// The card carries five numbers, so Data[3] and Data[4] exist for CreateNonIndexedTextData
        /// to fill in with the line count and the width.
        /// </summary>
        public void WriteTextDate(int iref, string name, long dataTypeIndex, List<string> sifText)
        {
            var name1 = name;
            var data = new List<ISifData>
            {
                SifDataFactory.Create(name1, new double[] { 5, 1, 0, 0, 0 }, sifText)
            };

            WriteDataType(iref, name1, data);
        }

        public void WriteListOfDataTypes(int iref, string name, List<ISifData> listOfData)
        {
            WriteDataType(iref, name, listOfData);
        }

        /// <summary>
        /// Bulk write from a SIF model. For each super element that has both a pointer table and a
        /// lookup, all of its data group tables are laid out at the cursor and every group's
        /// records are copied from model; after that, all group table headers are written.
        /// BuildHeader must run first, because the pointer tables come from it.
        /// </summary>
        public void WriteDataTypes(ISifDataReader model)
        {
            // Super element references run from 1 up to the number of pointer tables; lookups
            // beyond that count are not visited.
            for (var superElementIref = 1; superElementIref <= _pointerTableAndArray.Count; superElementIref++)
            {
                if (HasPointerTableAndArray(superElementIref) && HasDataTableLookUp(superElementIref))
                {
                    var tableLookUpForDataGroup = GetDataTableLookUp(superElementIref);
                    var pointerTableAndArray = GetPointerTableAndArray(superElementIref);
                    // This replaces the super element's DataGroupTablesDictionary, so groups laid
                    // out earlier through AddDataTypeDimension are no longer listed for it.
                    InitiateAllDataGroupTableArrays(tableLookUpForDataGroup, pointerTableAndArray);
                    WriteAllDataTypesAndDataTypeTableArrays(pointerTableAndArray, model);
                }
            }

            // Called once after all super elements, so the headers are produced from the state
            // left by every record written above.
            WriteDataGroupTables();
        }

        /// <summary>
        /// Full mode: result blocks for every super element that has a lookup, and pointer tables
        /// created from the lookup entry counts, with their space reserved now. Data types must
        /// therefore be added before this call.
        /// </summary>
        public void BuildHeader()
        {
            GenerateStaticPartOfHeader();
            GenerateDynamicPartOfHeader();
            FinishHeader(false);
        }

        /// <summary>
        /// Single-super-element mode: one result block for superElementReference, an empty lookup
        /// if none exists, and a pointer table with no space reserved. Data types are then added
        /// with standardUsage, and WritePointerTable places the pointer table after the data.
        /// </summary>
        public void BuildHeader(int superElementReference)
        {
            GenerateStaticPartOfHeader();
            GenerateDynamicPartOfHeader(superElementReference);
            FinishHeader(true);
        }

        /// <summary>
        /// Writes the header of every data group table to the address recorded for it in
        /// PointerTableArray. The header bytes are produced at this call from each table's current
        /// state. A group with no recorded address throws.
        /// </summary>
        public void WriteDataGroupTables()
        {
            for (var superElementIref = 1; superElementIref <= _pointerTableAndArray.Count; superElementIref++)
            {
                if (HasPointerTableAndArray(superElementIref))
                {
                    var pointerTableAndArray = GetPointerTableAndArray(superElementIref);
                    foreach (var dataGroupTableEntry in
                             pointerTableAndArray.DataGroupTablesDictionary)
                    {
                        if (pointerTableAndArray.PointerTableArray.TryGetValue(
                                dataGroupTableEntry.Key, out var valueOfEntry))
                        {
                            // This writes through _sinDataTypeWriter directly rather than the
                            // buffer, so the group headers reach the stream even while record data
                            // is still buffered.
                            _sinDataTypeWriter.Write(valueOfEntry,
                                dataGroupTableEntry.Value.GetHeaderData());
                        }
                        else
                        {
                            throw new ApplicationException(
                                "SinWriter.WriteDataGroupTables -- No address found for data group = " +
                                dataGroupTableEntry.Key.ToString(CultureInfo.InvariantCulture));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Assembles the header blocks in order (norsam, allocate, the optional file name block,
        /// each result block and the closing block) and writes them to FileStream through a header
        /// writer. The allocate fields are filled from the current norsam MRC, so the call belongs
        /// after the last data and pointer table writes. It throws when BuildHeader has not created
        /// the norsam or allocate block.
        /// </summary>
        public void WriteHeader()
        {
            _byteList.AddRange(_norsam.GetHeaderData());
            if (_norsam is INorsamAccess norsamAccess)
            {
                // Update the data in the allocate block data
                var mrc = norsamAccess.MRC;
                if (_allocate is IAllocateHeader allocateHeader)
                {
                    const int pointerTableOffset = 0;
                    const int lengthOfTable = 0;
                    const int firstFreeOffset = 1025;

                    // IPFILE counts 4-byte words: 5 plus the words of the header bytes gathered so
                    // far.
                    allocateHeader.IPFILE = 5 + _byteList.Count / 4;
                    allocateHeader.IALOP = 2;
                    allocateHeader.IPSL = pointerTableOffset;
                    allocateHeader.IPSEL = lengthOfTable;
                    // The allocate block records MRC + 1 as the first block past the data written
                    // so far.
                    allocateHeader.IPBEL = mrc + 1;
                    allocateHeader.IPLU = firstFreeOffset;
                    allocateHeader.IPAFI = 0;
                }
                else
                {
                    throw new ApplicationException(
                        "SinWriter.WriteHeader - Allocate header data is not defined.");
                }
            }
            else
            {
                throw new ApplicationException(
                    "SinWriter.WriteHeader - Norsam header data is not defined.");
            }

            _byteList.AddRange(_allocate.GetHeaderData());
            // Checked the same way as in GenerateStaticPartOfHeader, where _filename is created
            // under this flag.
            if (SinDecoderLibOperation.WriteFileNameOntoSinFile)
            {
                _byteList.AddRange(_filename.GetHeaderData());
            }

            foreach (var result in _result)
            {
                _byteList.AddRange(result.Value.GetHeaderData());
            }

            _byteList.AddRange(_iend.GetHeaderData());

            IHeaderWriter writer = HeaderWriterFactory.Create();
            writer.AddDataToHeader(_byteList);
            writer.Write(FileStream);
        }

        /// <summary>
        /// Finishes single-super-element mode. For each result block that has a pointer table, it
        /// records the current MRC as IPFILE, places the pointer table at the highest valid
        /// address, reserves space for the table and then its pointer array, and writes both.
        /// </summary>
        public void WritePointerTable()
        {
            foreach (var entry in _result)
            {
                if (HasPointerTableAndArray(entry.Key))
                {
                    var pointerTableArray = GetPointerTableAndArray(entry.Key);
                    if (entry.Value is IResultsAccess resultsAccess)
                    {
                        // The pointer table goes after all data written so far, so this must run
                        // after the last data write. Otherwise later records would overwrite it.
                        SetIpFile(entry.Key, MRC);

                        SetPointerToPointerTableForThisSuperElement(entry.Key,
                            HighestAddressInFileContainingValidData);
                        // Space for the pointer table is reserved before its array, so the array
                        // starts at the next aligned address after the table.
                        _nextPositionAtSinFile += pointerTableArray.PointerTable.SizeOfWrittenData;
                        UpdateNextFreePositionAtSinAndMrc();

                        if (pointerTableArray.PointerTable is IPointerTable pointerTable)
                        {
                            // Sets the array address and IPTAB, then reserves (NGFILE + 1) * 8
                            // bytes for the array.
                            PrepareForPointerTableArray(pointerTable);

                            _sinDataTypeWriter.Write(resultsAccess.PointerToPointerTableForThisSuperElement,
                                pointerTableArray.PointerTable.GetHeaderData());

                            _sinDataTypeWriter.Write(pointerTable.PointerToArrayOfPointers,
                                pointerTableArray.GetByteListPointerTableArray());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Full-mode counterpart of WritePointerTable. The addresses were fixed in
        /// BuildPointerTableAll and AllocateSpaceForPointerTableArray, so this only writes each
        /// pointer table and its array to them and reserves nothing.
        /// </summary>
        public void WritePointerTableAll()
        {
            foreach (var entry in _result)
            {
                if (HasPointerTableAndArray(entry.Key))
                {
                    var pointerTableArray = GetPointerTableAndArray(entry.Key);
                    if (entry.Value is IResultsAccess resultsAccess)
                    {
                        _sinDataTypeWriter.Write(resultsAccess.PointerToPointerTableForThisSuperElement,
                            pointerTableArray.PointerTable.GetHeaderData());
                        if (pointerTableArray.PointerTable is IPointerTable pointerTable)
                        {
                            _sinDataTypeWriter.Write(pointerTable.PointerToArrayOfPointers,
                                pointerTableArray.GetByteListPointerTableArray());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Name stored in the file name header block. GenerateStaticPartOfHeader reads it, so it
        /// has to be set before BuildHeader when the file name flag is on.
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// Same as Dispose, including the one-time guard.
        /// </summary>
        public void Close()
        {
            Dispose();
        }

        /// <summary>
        /// The stream given to the constructor; it is also zero-filled directly here and read back
        /// in WriteSifFile.
        /// </summary>
        public Stream FileStream { get; }

        /// <summary>
        /// Closes the buffer, then flushes and disposes the stream. After WriteSifFile has run,
        /// _isNotClosed is already false, so this does nothing.
        /// </summary>
        public void Dispose()
        {
            // Closing is guarded so repeated Close or Dispose calls release the stream only once.
            lock (this)
            {
                if (_isNotClosed)
                {
                    _sinWriterBuffer?.Close();
                    FileStream?.Flush();
                    FileStream?.Dispose();
                    _isNotClosed = false;
                }
            }
        }

        /// <summary>
        /// Reads -1 when the norsam block is missing or lacks INorsamAccess, and a set in that
        /// state is ignored. UpdateNextFreePositionAtSinAndMrc keeps it in converted address form,
        /// in step with the cursor.
        /// </summary>
        public long MRC
        {
            get
            {
                switch (_norsam)
                {
                    case null:
                        return -1;
                    case INorsamAccess norsamAccess:
                        return norsamAccess.MRC;
                    default:
                        return -1;
                }
            }
            set
            {
                if (_norsam is INorsamAccess norsamAccess)
                {
                    norsamAccess.MRC = value;
                }
            }
        }

        /// <summary>
        /// Byte address of the current end of valid data, kept equal to the aligned cursor; it
        /// reads -1, and sets are ignored, before the norsam block exists.
        /// </summary>
        public long HighestAddressInFileContainingValidData
        {
            get
            {
                switch (_norsam)
                {
                    case null:
                        return -1;
                    case INorsamAccess norsamAccess:
                        return norsamAccess.HighestAddressInFileContainingValidData;
                    default:
                        return -1;
                }
            }
            set
            {
                if (_norsam is INorsamAccess norsamAccess)
                {
                    norsamAccess.HighestAddressInFileContainingValidData = value;
                }
            }
        }

        /// <summary>
        /// Sets IPFILE in the result block of super element iref; an unknown iref, or a block
        /// without IResultsAccess, is ignored.
        /// </summary>
        public void SetIpFile(int iref, long ipfile)
        {
            if (!_result.TryGetValue(iref, out var headerData))
            {
                return;
            }

            if (headerData is IResultsAccess resultsAccess)
            {
                resultsAccess.IPFILE = ipfile;
            }
        }

        /// <summary>
        /// Returns -1 for an unknown iref or for a block without IResultsAccess.
        /// </summary>
        public long GetIpFile(int iref)
        {
            if (!_result.TryGetValue(iref, out var headerData))
            {
                return -1;
            }

            return headerData is IResultsAccess resultsAccess ? resultsAccess.IPFILE : -1;
        }

        private CachedKeyValueSortedDictionary<string, IDataTypeTableLookUp<int>>
            GetDataTableLookUp(int iref)
        {
            // Super element references are 1-based, so the list index is iref - 1.
            return _dataLookUpTable.ElementAt(iref - 1);
        }

        /// <summary>
        /// Like GetDataTableLookUp, this reads position iref - 1, and an iref outside 1..Count
        /// throws.
        /// </summary>
        private IPointerTableAndArray GetPointerTableAndArray(int iref)
        {
            return _pointerTableAndArray.ElementAt(iref - 1);
        }

        /// <summary>
        /// For a positive iref, the count test comes first so that ElementAt is never asked for a
        /// position past the end of the list.
        /// </summary>
        private bool HasDataTableLookUp(int iref)
        {
            return _dataLookUpTable.Count >= iref && !(GetDataTableLookUp(iref)).Equals(null);
        }

        /// <summary>
        /// Same pattern as HasDataTableLookUp, applied to pointer tables.
        /// </summary>
        private bool HasPointerTableAndArray(int iref)
        {
            return _pointerTableAndArray.Count >= iref && !(GetPointerTableAndArray(iref)).Equals(null);
        }

        private void SetDataTableLookUpIfDoesNotExist(int iref,
            CachedKeyValueSortedDictionary<string, IDataTypeTableLookUp<int>> dataTableLookUp)
        {
            if (!HasDataTableLookUp(iref))
            {
                // Insert at iref - 1 assumes the references arrive in order without gaps;
                // otherwise Insert throws or shifts the existing entries.
                _dataLookUpTable.Insert(iref - 1, dataTableLookUp);
            }
        }

        /// <summary>
        /// Stamps the reference on the object and inserts it at iref - 1, under the same in-order
        /// assumption as SetDataTableLookUpIfDoesNotExist.
        /// </summary>
        private void SetPointerTableAndArray(int iref, IPointerTableAndArray pointerTableAndArray)
        {
            pointerTableAndArray.PointerTableReference = iref;
            _pointerTableAndArray.Insert(iref - 1, pointerTableAndArray);
        }

        /// <summary>
        /// Sends cards to the indexed or non-indexed writer according to the group's type code. The
        /// group must already be in the super element's DataGroupTablesDictionary, or this throws;
        /// an entry that is not an IDataGroupTable returns without writing anything.
        /// </summary>
        private void WriteDataType(int iref, string name, List<ISifData> sifData)
        {
            if (GetPointerTableAndArray(iref).DataGroupTablesDictionary.TryGetValue(name,
                    out var dataGroupTableData))
            {
                if (dataGroupTableData is not IDataGroupTable dataGroupTable)
                {
                    return;
                }

                // Codes 0, 20 and 40 mark non-indexed data groups, which get sequential slots
                // instead of index-addressed ones.
                switch (dataGroupTable.DataGroupTableTypeDefinitionCode)
                {
                    case 0L:
                    case 20L:
                    case 40L:
                        WriteNonIndexedData(iref, dataGroupTable, sifData);

                        break;
                    default:
                        WriteIndexedData(iref, dataGroupTable, sifData);

                        break;
                }
            }
            else
            {
                throw new ApplicationException("Unable to write datatype " + name +
                                               ". A pointer table is not established.");
            }
        }

        /// <summary>
        /// Indexed records go to slots chosen by their index values, and the assigned count then
        /// grows by the number of cards passed in. A group name with no lookup entry writes
        /// nothing.
        /// </summary>
        private void WriteIndexedData(int iref, IDataGroupTable dataGroupTable,
            List<ISifData> sifData)
        {
            // Indexed lookups trim the group name, but non-indexed lookups do not.
            if (GetDataTableLookUp(iref).TryGetValue(dataGroupTable.DataGroupName.Trim(), out var lookUp))
            {
                CreateAddressesAndWriteIndexedData(lookUp, dataGroupTable, sifData);
                lookUp.UpdateAssignedCount(sifData.Count);
            }
        }

        /// <summary>
        /// Appends cards after the records already stored for this group, using AssignedCount as
        /// the starting slot, then raises the count and the highest first index seen. A name with
        /// no lookup entry writes nothing.
        /// </summary>
        private void WriteNonIndexedData(int iref, IDataGroupTable dataGroupTable,
            List<ISifData> sifData)
        {
            if (GetDataTableLookUp(iref).TryGetValue(dataGroupTable.DataGroupName, out var lookUp))
            {
                // Non-indexed groups cannot take more records than were allocated; a batch that
                // would go past the count is rejected whole.
                if (lookUp.AssignedCount + sifData.Count > lookUp.Count)
                {
                    throw new ApplicationException(
                        $"Error when writing datatype {dataGroupTable.DataGroupName}. Maximum number of data arrays reached. Allocated count = {lookUp.Count}, Assigned count = {lookUp.AssignedCount}.");
                }

                // With Count 10 and AssignedCount 8, a batch of 2 starts at slot 8 and fills the
                // table, while a batch of 3 would have thrown above.
                CreateAddressesAndWriteNonIndexedData(dataGroupTable, sifData, lookUp.AssignedCount);
                lookUp.UpdateAssignedCountAndMaxFirstIndex(sifData.Count, GetMaxFirstIndex(sifData));
            }
        }

        /// <summary>
        /// Largest first index among the cards, read for every card with the index layout of the
        /// first card's type. An empty list, or a type with no index info, gives 0. For example,
        /// first indices 3, 7 and 5 give 7.
        /// </summary>
        private int GetMaxFirstIndex(List<ISifData> sifData)
        {
            var res = 0;
            if (sifData.Count > 0 && CoreDefinitions.GetIndexToIndexInfo(sifData[0].Ident, out var indexToIndexInfo))
            {
                if (!CoreDefinitions.IsLengthFirstDataType(sifData[0].Ident))
                {
                    // The index position is shifted for types that are not length-first, matching
                    // CreateAddressesAndWriteIndexedData.
                    indexToIndexInfo[0]++;
                }
                foreach (var data in sifData)
                {
                    var indexInfo =
                        CoreDefinitions.GetIndexInfo(data.Data, indexToIndexInfo);
                    // Only the first of the three index values is compared.
                    res = Math.Max(res, indexInfo[0]);
                }
            }
            return res;
        }

        /// <summary>
        /// Sets the pointer table address in the result block of super element iref; an unknown
        /// iref, or a block without IResultsAccess, is ignored.
        /// </summary>
        private void SetPointerToPointerTableForThisSuperElement(int iref,
            long pointerToPointerTableForThisSuperElement)
        {
            if (!_result.TryGetValue(iref, out var headerData))
            {
                return;
            }

            if (headerData is IResultsAccess resultsAccess)
            {
                resultsAccess.PointerToPointerTableForThisSuperElement =
                    pointerToPointerTableForThisSuperElement;
            }
        }

        /// <summary>
        /// Places the norsam, allocate and optional file name blocks one after another, starting at
        /// the current cursor, which is 0 on the first BuildHeader call. Only their sizes move the
        /// cursor here; their bytes are produced later, in WriteHeader.
        /// </summary>
        private void GenerateStaticPartOfHeader()
        {
            _norsam = NorsamHeaderFactory.CreateWriter(_nextPositionAtSinFile, 1, 2, -1);
            _nextPositionAtSinFile += _norsam.SizeOfWrittenData;

            _allocate = AllocateHeaderFactory.CreateWriter(_nextPositionAtSinFile);
            _nextPositionAtSinFile += _allocate.SizeOfWrittenData;
            if (SinDecoderLibOperation.WriteFileNameOntoSinFile)
            {
                _filename = FileNameHeaderFactory.CreateWriter(_nextPositionAtSinFile, FileName);
                _nextPositionAtSinFile += _filename.SizeOfWrittenData;
            }
        }

        /// <summary>
        /// One result block per super element that has a lookup, in increasing iref order, each
        /// placed right after the one before it.
        /// </summary>
        private void GenerateDynamicPartOfHeader()
        {
            for (var iref = 1; iref <= _dataLookUpTable.Count; iref++)
            {
                if (HasDataTableLookUp(iref))
                {
                    var result = ResultHeaderFactory.CreateWriter(_nextPositionAtSinFile, iref);
                    _result.Add(iref, result);

                    _nextPositionAtSinFile += result.SizeOfWrittenData;
                }
            }
        }

        /// <summary>
        /// The empty lookup, created only when none exists, lets HasDataTableLookUp see this super
        /// element before any data type is added.
        /// </summary>
        private void GenerateDynamicPartOfHeader(int superElementReference)
        {
            SetDataTableLookUpIfDoesNotExist(superElementReference,
                new CachedKeyValueSortedDictionary<string, IDataTypeTableLookUp<int>>());
            var result = ResultHeaderFactory.CreateWriter(_nextPositionAtSinFile, superElementReference);
            _result.Add(superElementReference, result);

            _nextPositionAtSinFile += result.SizeOfWrittenData;
        }

        /// <summary>
        /// Closes the header area with the IEND block, moves the cursor to the start of data, sets
        /// MRC and the highest valid address from it, then builds the pointer tables for the chosen
        /// mode.
        /// </summary>
        private void FinishHeader(bool zeroOutPointerTableCounters)
        {
            _iend = IendHeaderFactory.CreateWriter();
            _nextPositionAtSinFile += _iend.SizeOfWrittenData;
            // The whole header has to fit in the first 8192 bytes, because data always starts at
            // the aligned address following that boundary.
            if (_nextPositionAtSinFile > 8192L)
            {
                throw new Exception("Header area on SIN-file is too large.");
            }

            var startOfData = StaticHelper.GetValid8BytesAddressGivenTentativeAddress(8192L);
            _nextPositionAtSinFile = startOfData;

            // MRC is stored in the converted address form, not as a byte offset.
            MRC = StaticHelper.GetConvertedAddressInverse(startOfData);
            // Right after the header, the end of valid data is the start of data itself.
            HighestAddressInFileContainingValidData = _nextPositionAtSinFile;

            if (zeroOutPointerTableCounters)
            {
                // In the per-super-element mode the pointer tables start empty at (-1,-1), and
                // space is reserved later in WritePointerTable. In full mode the tables are sized
                // from the lookup counts now.
                BuildPointerTableStd();
            }
            else
            {
                BuildPointerTableAll();
            }
        }

        /// <summary>
        /// Creates an empty pointer table (-1, -1) for each result block without moving the cursor;
        /// WritePointerTable places these tables later.
        /// </summary>
        private void BuildPointerTableStd()
        {
            foreach (var result in _result)
            {
                var pointerTableArray = PointerTableAndArrayFactory.Create();
                pointerTableArray.PointerTable = PointerTableFactory.CreateWriter(-1, -1);

                SetPointerTableAndArray(result.Key, pointerTableArray);
            }
        }

        /// <summary>
        /// For each result block, records the current MRC and end of data in it, then creates a
        /// pointer table there with the lookup's entry count and moves the cursor past it. Each
        /// table moves MRC on, so later super elements record larger values. The pointer arrays of
        /// all super elements are reserved afterwards, one after another, in
        /// AllocateSpaceForPointerTableArray.
        /// </summary>
        private void BuildPointerTableAll()
        {
            foreach (var result in _result)
            {
                SetIpFile(result.Key, MRC);
                SetPointerToPointerTableForThisSuperElement(result.Key,
                    HighestAddressInFileContainingValidData);

                if (HasDataTableLookUp(result.Key))
                {
                    var lookUpTable = GetDataTableLookUp(result.Key);
                    var pointerTableArray = PointerTableAndArrayFactory.Create();
                    pointerTableArray.PointerTable = PointerTableFactory.CreateWriter(MRC, -1, lookUpTable.Count);
                    _nextPositionAtSinFile += pointerTableArray.PointerTable.SizeOfWrittenData;
                    UpdateNextFreePositionAtSinAndMrc();

                    SetPointerTableAndArray(result.Key, pointerTableArray);
                }
                else
                {
                    throw new ApplicationException(
                        "SinWriter.BuildHeader.FinishHeader.BuildPointerTable -- No data exists for Super Element with reference IREF = " +
                        result.Key.ToString(CultureInfo.InvariantCulture));
                }
            }

            AllocateSpaceForPointerTableArray();
        }

        /// <summary>
        /// Walks the pointer tables in iref order and reserves each array at the current end of
        /// data, after all the pointer tables themselves.
        /// </summary>
        private void AllocateSpaceForPointerTableArray()
        {
            for (var iref = 1; iref <= _pointerTableAndArray.Count; iref++)
            {
                var pointerTableArray = GetPointerTableAndArray(iref);

                if (pointerTableArray.PointerTable is IPointerTable pointerTable)
                {
                    PrepareForPointerTableArray(pointerTable);
                    pointerTableArray.PointerTableReference = iref;
                }
            }
        }

        /// <summary>
        /// Points the array at the current end of data, stores MRC as IPTAB, and reserves (NGFILE +
        /// 1) * 8 bytes. For example, NGFILE 10 reserves 88 bytes, after which the cursor and MRC
        /// move on.
        /// </summary>
        private void PrepareForPointerTableArray(IPointerTable pointerTable)
        {
            pointerTable.PointerToArrayOfPointers = HighestAddressInFileContainingValidData;
            pointerTable.IPTAB = MRC;

            //Reserve space for PointerTableArray.
            _nextPositionAtSinFile += (pointerTable.NGFILE + 1) * 8;

            UpdateNextFreePositionAtSinAndMrc();
        }

        /// <summary>
        /// Lays out one data group, with its header at the cursor and its zero-filled slot array
        /// right after, then registers it so that WriteDataType can find it by name.
        /// </summary>
        private void InitiateDataGroupTableArray(string name,
            IDataTypeTableLookUp<int> tableLookUpForDataGroup, IPointerTableAndArray pointerTableAndArray)
        {
            SetIPH_i_and_CreateDataGroupTable(name, tableLookUpForDataGroup, pointerTableAndArray,
                out var dataGroupTable);

            SetIPTAB_i_and_FinalizeDataGroupTable(dataGroupTable);

            //Finalize dataGroupTables
            pointerTableAndArray.DataGroupTablesDictionary.Add(name, dataGroupTable);
        }

        /// <summary>
        /// Lays out every data group of one super element: all headers first, then all slot arrays.
        /// It then replaces the super element's DataGroupTablesDictionary with the new tables.
        /// </summary>
        private void InitiateAllDataGroupTableArrays(
            CachedKeyValueSortedDictionary<string, IDataTypeTableLookUp<int>>
                dataTypeNameAndDataLookUpTable,
            IPointerTableAndArray pointerTableAndArray)
        {
            var dataGroupTables = new CachedKeyValueSortedDictionary<string, IHeaderData>();

            SetIPH_i_and_CreateAllDataGroupTables(dataTypeNameAndDataLookUpTable, pointerTableAndArray,
                dataGroupTables);

            SetIPTAB_i_and_FinalizeAllDataGroupTables(dataGroupTables);

            //Finalize dataGroupTables
            pointerTableAndArray.DataGroupTablesDictionary = dataGroupTables;
            // This final alignment also brings MRC up to date when there are no groups, since in
            // that case the slot loop never updates it.
            UpdateNextFreePositionAtSinAndMrc();
        }

        /// <summary>
        /// Copies each group's records from the model into the tables just laid out, with one
        /// ReadAll per block. Groups with zero slots, or with no entry in the model's table of
        /// contents, are skipped.
        /// </summary>
        private void WriteAllDataTypesAndDataTypeTableArrays(IPointerTableAndArray pointerTableAndArray,
            ISifDataReader model)
        {
            var tableOfContentsSorted = model.GetToc();
            foreach (var dataGroupTableIHeaderData in pointerTableAndArray.DataGroupTablesDictionary)
            {
                if (dataGroupTableIHeaderData.Value is IDataGroupTable dataGroupTable)
                {
                    var numberOfDataGroups = (int)dataGroupTable.NumberOfDataGroups;
                    // Records are read from the model in blocks of 1000 plus the remainder. For
                    // example, 2500 groups gives two blocks and 500 leftovers.
                    var setOfIndices = numberOfDataGroups / 1000;
                    var leftOvers = numberOfDataGroups % 1000;

                    if (setOfIndices > 0 || leftOvers > 0)
                    {
                        // The model's entry, not the writer's own lookup, supplies the bounds and
                        // indices used for indexed records.
                        if (tableOfContentsSorted.TryGetValue(dataGroupTable.DataGroupName,
                                out var lookUpTable))
                        {
                            switch (dataGroupTable.DataGroupTableTypeDefinitionCode)
                            {
                                case 0L:
                                case 20L:
                                case 40L:
                                    WriteDataTypesNonIndexed(setOfIndices, leftOvers, dataGroupTable,
                                        model);

                                    break;
                                default:
                                    WriteDataTypesIndexed(lookUpTable, setOfIndices, leftOvers,
                                        dataGroupTable, model);

                                    break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Here numberOfDataGroups is the count of full 1000-record blocks; each is read with one
        /// ReadAll, followed by a single read for the leftovers.
        /// </summary>
        private void WriteDataTypesNonIndexed(int numberOfDataGroups, int leftOvers,
            IDataGroupTable dataGroupTable, ISifDataReader model)
        {
            if (numberOfDataGroups > 0)
            {
                for (var setOfIndices = 0; setOfIndices < numberOfDataGroups; setOfIndices++)
                {
                    var data = model.ReadAll(dataGroupTable.DataGroupName, 1000, out _);
                    CreateAddressesAndWriteNonIndexedData(dataGroupTable, data);
                }
            }

            if (leftOvers > 0)
            {
                var data = model.ReadAll(dataGroupTable.DataGroupName, leftOvers,
                    out _);

                CreateAddressesAndWriteNonIndexedData(dataGroupTable, data);
            }
        }

        /// <summary>
        /// Uses the same block scheme as WriteDataTypesNonIndexed. Each record's slot comes from
        /// its index values, so the block boundaries do not affect where records are placed.
        /// </summary>
        private void WriteDataTypesIndexed(ITableOfContents<int> lookUpTable, int numberOfDataGroups,
            int leftOvers, IDataGroupTable dataGroupTable, ISifDataReader model)
        {
            if (numberOfDataGroups > 0)
            {
                for (var setOfIndices = 0; setOfIndices < numberOfDataGroups; setOfIndices++)
                {
                    var data = model.ReadAll(dataGroupTable.DataGroupName, 1000, out _);

                    CreateAddressesAndWriteIndexedData(lookUpTable, dataGroupTable, data);
                }
            }

            if (leftOvers > 0)
            {
                var data = model.ReadAll(dataGroupTable.DataGroupName, leftOvers,
                    out _);
                
                CreateAddressesAndWriteIndexedData(lookUpTable, dataGroupTable, data);
            }
        }

        /// <summary>
        /// Encodes a non-indexed text card: the numbers, with Data[0], Data[3] and Data[4] updated,
        /// followed by one fixed-width slot per text line. A card with a null TextList adds no
        /// bytes at all.
        /// </summary>
        private void CreateNonIndexedTextData(ISifData sifData, List<byte> byteList)
        {
            if (sifData.TextList != null)
            {
                var sifVal = sifData.Data;

                var count = sifData.TextList.Count;

                if (count > 0)
                {
                    var maxLength = MaxTextLengthDateText;
                    var numberOfBytes = StaticHelper.GetNwordFromNchar(maxLength);

                    // Each text line adds numberOfBytes to the record length in sifVal[0]. Data[3]
                    // and Data[4] are set to the line count and the fixed width of 72, so every
                    // line has the same slot size.
                    sifVal[0] += count * numberOfBytes;
                    sifVal[3] = count;
                    sifVal[4] = maxLength;

                    byteList.AddRange(CoreDefinitions.GetFloatsFromData(sifVal));
                    // Each line is written with 8 leading spaces, then truncated to 72 characters.
                    // This leaves 64 usable characters per line.
                    var escapeSpace = string.Empty.PadLeft(8);
                    var maxLengthAndBytesList = new List<byte>();

                    foreach (var s in sifData.TextList)
                    {
                        maxLengthAndBytesList.AddRange(
                            StaticHelper.GetNcharNwordBytes(maxLength, numberOfBytes));

                        var s2 = escapeSpace + StaticHelper.GetCleanString(s).TrimEnd();
                        // Padding to (numberOfBytes - 1) * 4 characters first makes the string
                        // long enough for the 72-character cut, provided that padded width is at
                        // least 72.
                        s2 = s2.PadRight((numberOfBytes - 1) * 4).Substring(0, maxLength);

                        // Encoding.ASCII gives one byte per character, so the byte count equals
                        // the padded character count.
                        maxLengthAndBytesList.AddRange(Encoding.ASCII.GetBytes(s2));
                    }

                    byteList.AddRange(maxLengthAndBytesList);
                }
                else
                {
                    // An empty text list keeps the record length unchanged and zeroes the two text
                    // descriptors.
                    sifVal[3] = 0;
                    sifVal[4] = 0;

                    byteList.AddRange(CoreDefinitions.GetFloatsFromData(sifVal));
                }
            }
        }

        /// <summary>
        /// Encodes a TD text card only when it has a text list. With a null list nothing is added
        /// here, and byteList keeps only the prefix the caller put in.
        /// </summary>
        private void CreateIndexedTdTextData(ISifData sifData, List<byte> byteList)
        {
            if (sifData.TextList != null)
            {
                var sifVal = sifData.Data;

                var count = sifData.TextList.Count;

                CreateIndexedTdTextDataBase(count, sifData.TextList, sifVal, byteList);
            }
        }

        /// <summary>
        /// The first text line gets its own width, up to 64 characters, and later lines share a
        /// second width set in CreateTdTextDataAdditionalLines. The numeric values are written
        /// first, followed by the encoded lines.
        /// </summary>
        private void CreateIndexedTdTextDataBase(int textListCount, List<string> textList, double[] sifVal,
            List<byte> byteList)
        {
            if (textListCount > 0)
            {
                // The cleaned string is measured, so the stored width counts the text after
                // GetCleanString.
                var s1 = StaticHelper.GetCleanString(textList[0]);
                // The first line is limited to 64 characters, and Data[2] stores 100 plus its
                // length. For example, a 20-character title gives 120.
                var maxLength = Math.Min(s1.Length, _maxTextLength);
                var numberOfBytes = StaticHelper.GetNwordFromNchar(maxLength);

                // The record length in Data[0] grows by numberOfBytes for the first line.
                sifVal[0] += numberOfBytes;
                // This is the first-line encoding; CreateTdTextDataAdditionalLines uses Data[3]
                // the same way for the other lines.
                sifVal[2] = 100 + maxLength;

                var maxLengthAndBytesList = new List<byte>();
                maxLengthAndBytesList.AddRange(
                    StaticHelper.GetNcharNwordBytes(maxLength, numberOfBytes));
                // s1 is cut to maxLength before it is padded, so a 70-character title keeps only
                // its first 64 characters.
                maxLengthAndBytesList.AddRange(
                    Encoding.ASCII.GetBytes(s1.Substring(0, maxLength).PadRight((numberOfBytes - 1) * 4)));

                if (textListCount > 1)
                {
                    CreateTdTextDataAdditionalLines(_maxTextLength, sifVal, textList,
                        maxLengthAndBytesList);
                }
                else
                {
                    sifVal[3] = 0;
                }

                // The numbers are converted only after the text steps have updated Data[0],
                // Data[2] and Data[3].
                byteList.AddRange(CoreDefinitions.GetFloatsFromData(sifVal));
                byteList.AddRange(maxLengthAndBytesList);
            }
            else
            {
                // With no text, both text descriptors are zeroed and only the numeric part is
                // written.
                sifVal[2] = 0;
                sifVal[3] = 0;

                byteList.AddRange(CoreDefinitions.GetFloatsFromData(sifVal));
            }
        }

        /// <summary>
        /// Lines after the first are trimmed and cleaned, then all share one width: the longest of
        /// them, capped at maxTextLength. A set of extra lines that are empty or all blank gives
        /// width 0.
        /// </summary>
        private void CreateTdTextDataAdditionalLines(int maxTextLength, double[] arrayFromSifData,
            IReadOnlyList<string> textList,
            List<byte> listOfTextBytes)
        {
            var maxLength = 0;
            var lines = new List<string>();
            for (var i = 1; i < textList.Count; i++)
            {
                var s1 = StaticHelper.GetCleanString(textList[i].Trim());
                maxLength = Math.Max(maxLength, s1.Length);
                lines.Add(s1);
            }

            maxLength = Math.Min(maxLength, maxTextLength);
            var numberOfBytes = StaticHelper.GetNwordFromNchar(maxLength);

            //Exclude first line.
            var numberOfLines = textList.Count - 1;

            // Data[0] grows by the same per-line size for each extra line.
            arrayFromSifData[0] += numberOfBytes * numberOfLines;
            // Data[3] encodes lines*100 + width. For example, 3 extra lines with a widest line of
            // 40 characters gives 340. All extra lines share the widest width, capped at 64.
            arrayFromSifData[3] = numberOfLines * 100 + maxLength;

            foreach (var s in lines)
            {
                listOfTextBytes.AddRange(StaticHelper.GetNcharNwordBytes(maxLength, numberOfBytes));
                // Lines longer than the shared width are cut to it, and shorter ones are padded.
                listOfTextBytes.AddRange(Encoding.ASCII.GetBytes(s.Substring(0, Math.Min(s.Length, maxLength)).PadRight((numberOfBytes - 1) * 4)));
            }
        }

        /// <summary>
        /// Writes each card at the cursor, stores its address in the next slot of the group table,
        /// and reports the card to the group table.
        /// </summary>
        private void CreateAddressesAndWriteNonIndexedData(IDataGroupTable dataGroupTable,
            List<ISifData> data, int numberOfDataSetsStored = 0)
        {
            // Non-indexed records fill the table slots in order. The starting slot is offset by
            // the count already stored, so repeated calls add to the table rather than overwrite
            // it.
            var dataGroupIndexAddress =
                dataGroupTable.DataGroupTableAddress + numberOfDataSetsStored * 8L;

            foreach (var sifData in data)
            {
                // Each record goes to the current end of data; the slot holding its address is
                // written first, then the record.
                long nextAddress = _nextPositionAtSinFile;

                PrepareNonIndexedAddresses(dataGroupIndexAddress, nextAddress);

                var byteList = new List<byte>();
                // The text encoding depends on the group name, not on whether the card carries
                // text.
                if (CoreDefinitions.IsSifBasicTextDataType(dataGroupTable.DataGroupName))
                {
                    CreateNonIndexedTextData(sifData, byteList);
                }
                else
                {
                    byteList.AddRange(CoreDefinitions.GetFloatsFromData(sifData.Data));
                }
                if (_useInternalWriterBuffer)
                {
                    // The byte list is padded before it is buffered; the unbuffered path writes it
                    // without that padding.
                    SinWriterBuffer.ExtendTheByteList(byteList);
                    _sinWriterBuffer.AddByteList(nextAddress, byteList.ToArray());
                }
                else
                {
                    _sinDataTypeWriter.Write(nextAddress, byteList);
                }

                // The cursor advances by the bytes actually written and is then re-aligned, so
                // both padded and unpadded lengths end on an 8-byte address.
                _nextPositionAtSinFile += byteList.Count;
                UpdateNextFreePositionAtSinAndMrc();

                // Non-indexed records always report the index {-1,-1,-1} to the data group table.
                dataGroupTable.UpdateAssignedDimension(_indexInfoForNonIndexedData);

                // The next card uses the following 8-byte slot; for example, the third card of a
                // batch that starts at slot 0 goes to the table address plus 16.
                dataGroupIndexAddress += 8;
            }
        }

        /// <summary>
        /// Writes the stored form of nextAddress, from GetConvertedAddress3Inverse, into one slot
        /// of the group table, through the buffer or directly.
        /// </summary>
        private void PrepareNonIndexedAddresses(long dgTabArrayAddress, long nextAddress)
        {
            var nextSifAddressData3AsBytes =
                BitConverter.GetBytes(StaticHelper.GetConvertedAddress3Inverse(nextAddress));
            if (_useInternalWriterBuffer)
            {
                _sinWriterBuffer.AddAddress(dgTabArrayAddress, nextSifAddressData3AsBytes);
            }
            else
            {
                _sinDataTypeWriter.Write(dgTabArrayAddress, nextSifAddressData3AsBytes);
            }
        }

        /// <summary>
        /// Writes each card at the cursor and stores its address in the slot chosen by the card's
        /// index values, after checking those values against the bounds in lookUpTable. An exceeded
        /// bound throws, naming the index and the table size.
        /// </summary>
        private void CreateAddressesAndWriteIndexedData(ITableOfContents<int> lookUpTable,
            IDataGroupTable dataGroupTable, List<ISifData> data)
        {
            // Array.Initialize does not clear an int array; it runs value-type constructors only,
            // so entries keep values from the previous call until the loop below overwrites all
            // three positions.
            _indexInfoBuffer.Initialize();

            foreach (var sifData in data)
            {
                bool successfulAttempt;
                // The cached DataTypeInfo is reused when the group name matches the last call,
                // which avoids repeated CoreDefinitions lookups for long runs of records of one
                // data type.
                if (dataGroupTable.DataGroupName == _cachedInfo.Name)
                {
                    successfulAttempt = true;
                }
                else
                {
                    successfulAttempt =
                        CoreDefinitions.GetIndexToIndexInfo(dataGroupTable.DataGroupName,
                            out var indexToIndexInfo);
                    _cachedInfo = new DataTypeInfo(dataGroupTable.DataGroupName,
                        CoreDefinitions.IsLengthFirstDataType(dataGroupTable.DataGroupName),
                        indexToIndexInfo,
                        CoreDefinitions.GetInfoAboutIndexInfo(dataGroupTable.DataGroupName),
                        CoreDefinitions.IsSifDataTypeWithReversedIndexSetOrder(
                            dataGroupTable.DataGroupName), CoreDefinitions.IsSifTdTextDataType(
                            dataGroupTable.DataGroupName));
                }

                if (successfulAttempt)
                {
                    for (var i = 0; i < 3; i++)
                    {
                        var pos = _cachedInfo.IndexToIndexInfo[i];
                        if (pos > -1)
                        {
                            if (!_cachedInfo.IsLengthFirst)
                            {
                                // For types that are not length-first the index positions are
                                // shifted by one, because the first data value is not part of the
                                // index layout.
                                pos++;
                            }
                            else
                            {
                                // For length-first types a negative first value ends the whole
                                // batch with a return, not just this record, so later records in
                                // the list are not written.
                                if ((int)sifData[0] < 0)
                                {
                                    return;
                                }
                            }

                            // Values are truncated to int before they are used as index values.
                            _indexInfoBuffer[i] = (int)sifData.Data[pos];
                        }
                        else
                        {
                            _indexInfoBuffer[i] = -1;
                        }
                    }

                    // Check if index exceeds the bounds of the table of contents.
                    if (_indexInfoBuffer[0] > lookUpTable.FirstIndex ||
                        _indexInfoBuffer[1] > lookUpTable.SecndIndex ||
                        _indexInfoBuffer[2] > lookUpTable.ThirdIndex)
                    {
                        // For example, bounds (10, 5, -1) with index (11, 2, -1) throw, while an
                        // unused position of -1 never exceeds a bound of -1.
                        switch (lookUpTable.IndexType)
                        {
                            case SifIndexType.FirstIndex:
                                throw new ApplicationException(
                                    $"Error when writing datatype {sifData.Ident}. Id exceeds pointer table size. Id = ({_indexInfoBuffer[0]}), pointer table size =({lookUpTable.FirstIndex}).");
                            case SifIndexType.FirstSecndIndex:
                                throw new ApplicationException(
                                    $"Error when writing datatype {sifData.Ident}. Id exceeds pointer table size. Id = ({_indexInfoBuffer[0]},{_indexInfoBuffer[1]}), pointer table size =({lookUpTable.FirstIndex},{lookUpTable.SecndIndex}).");
                            case SifIndexType.FirstSecndThirdIndex:
                                throw new ApplicationException(
                                    $"Error when writing datatype {sifData.Ident}. Id exceeds pointer table size. Id = ({_indexInfoBuffer[0]},{_indexInfoBuffer[1]},{_indexInfoBuffer[2]}), pointer table size =({lookUpTable.FirstIndex},{lookUpTable.SecndIndex},{lookUpTable.ThirdIndex}).");
                        }
                    }

                    // Each record is placed at the current end of data, and that address goes into
                    // the data group table slot before the record bytes are written.
                    long nextAddress = _nextPositionAtSinFile;

                    // Writes the record's address into its slot first. For types repeated on
                    // index, the slot's previous content comes back in previousWriteAddress.
                    PrepareAddressesAndAddNonTextDataToList(lookUpTable, dataGroupTable, _cachedInfo,
                        _indexInfoBuffer, out var previousWriteAddress, nextAddress);

                    byte[] dataToWrite;
                    if (_cachedInfo.IsSifTdTextDataType)
                    {
                        // For repeated-on-index types the record starts with the 8 bytes that were
                        // held before in the table slot, so the records form a chain. Otherwise
                        // the prefix is empty.
                        var contentsBuffer = new List<byte>(previousWriteAddress);
                        // The text is appended after the prefix, and the whole record is then
                        // padded.
                        CreateIndexedTdTextData(sifData, contentsBuffer);
                        SinWriterBuffer.ExtendTheByteList(contentsBuffer);
                        dataToWrite = contentsBuffer.ToArray();
                    }
                    else
                    {
                        // The length is rounded up to the next multiple of 8 so the next record
                        // starts on a valid 8-byte address. For example, 8 chain bytes plus 5
                        // floats of 4 bytes gives 28, which is padded to 32.
                        long length = previousWriteAddress.Length + sifData.Data.Length * 4;
                        if (length % 8 != 0)
                        {
                            length += (StaticHelper.GetValid8BytesAddressGivenTentativeAddress(length) -
                                       length);
                        }

                        dataToWrite = new byte[length];

                        Buffer.BlockCopy(previousWriteAddress, 0, dataToWrite, 0,
                            previousWriteAddress.Length);
                        // The floats go after the prefix, and any padding bytes stay zero from the
                        // new array.
                        CoreDefinitions.GetFloatsFromData(sifData.Data, ref dataToWrite,
                            previousWriteAddress.Length);
                    }

                    if (_useInternalWriterBuffer)
                    {
                        _sinWriterBuffer.AddByteList(nextAddress, dataToWrite);
                    }
                    else
                    {
                        _sinDataTypeWriter.Write(nextAddress, dataToWrite);
                    }

                    // The cursor advances by the padded length, so the end of data stays 8-byte
                    // aligned.
                    _nextPositionAtSinFile += dataToWrite.Length;
                    UpdateNextFreePositionAtSinAndMrc();

                    // Records the index values of this card in the group table.
                    dataGroupTable.UpdateAssignedDimension(_indexInfoBuffer);
                }
            }
        }

        /// <summary>
        /// Finds the slot for the index values and writes the new record's address into it. For
        /// types not repeated on index, the slot is simply overwritten, so a later card with the
        /// same index replaces the earlier address, and the prefix stays empty.
        /// </summary>
        private void PrepareAddressesAndAddNonTextDataToList(ITableOfContents<int> lookUpTable,
            IDataGroupTable dataGroupTable, DataTypeInfo cachedInfo, int[] indexInfo,
            out byte[] prevAddressAsBytes,
            long nextAddress)
        {
            // The slot address is the table base plus an offset worked out from the index values
            // and the table dimensions, in steps of 8 bytes.
            var dataGroupIndexAddress = dataGroupTable.DataGroupTableAddress +
                                        DataGroupTableDimensionHelpers.GetAddressIncrement8BytesAddress(
                                            cachedInfo.NumberOfIndices, cachedInfo.IsReversedIndexSetOrder,
                                            dataGroupTable.DataGroupName, lookUpTable.AllIndices, indexInfo);

            if (CoreDefinitions.IsDataTypeRepeatedOnIndex(dataGroupTable
                    .DataGroupTableTypeDefinitionCode))
            {
                // The stored address is nextAddress + 8, which skips the 8-byte chain prefix so
                // that it points at the record data itself.
                var currentSifAddressData3AsBytes =
                    BitConverter.GetBytes(StaticHelper.GetConvertedAddress3Inverse(nextAddress + 8));

                if (_useInternalWriterBuffer)
                {
                    // The buffered path hands back the previous slot content keyed by name and
                    // index, so the chain still holds together while earlier addresses are
                    // unflushed.
                    _sinWriterBuffer.AddAddress(dataGroupTable.DataGroupName,
                        SifIndexFactory.Create(indexInfo[0], indexInfo[1], indexInfo[2]),
                        dataGroupIndexAddress,
                        currentSifAddressData3AsBytes, out prevAddressAsBytes);
                }
                else
                {
                    // The direct writer returns the previous slot bytes from the stream as it
                    // writes the new ones.
                    _sinDataTypeWriter.Write(dataGroupIndexAddress, currentSifAddressData3AsBytes,
                        out prevAddressAsBytes);
                }
            }
            else
            {
                prevAddressAsBytes = Array.Empty<byte>();
                var currentSifAddressData3AsBytes =
                    BitConverter.GetBytes(StaticHelper.GetConvertedAddress3Inverse(nextAddress));
                if (_useInternalWriterBuffer)
                {
                    _sinWriterBuffer.AddAddress(dataGroupIndexAddress, currentSifAddressData3AsBytes);
                }
                else
                {
                    _sinDataTypeWriter.Write(dataGroupIndexAddress, currentSifAddressData3AsBytes);
                }
            }
        }

        private void SetIPH_i_and_CreateDataGroupTable(string name,
            IDataTypeTableLookUp<int> dataTypeNameAndDataLookUpTable, IPointerTableAndArray pointerTableAndArray, out IHeaderData dataGroupTable)
        {
            // The data group table header goes at the current end of data and its address is
            // recorded in the pointer table array. Its slot array then follows directly after it.
            var iph_i = _nextPositionAtSinFile;
            // The header address is recorded under the group name, so WriteDataGroupTables can
            // later find where to write it.
            pointerTableAndArray.AddToPointerTableArray(name, iph_i);

            var newDataGroupTable =
                DataGroupTableFactory.Create(name, dataTypeNameAndDataLookUpTable);

            _nextPositionAtSinFile += newDataGroupTable.SizeOfWrittenData;
            // Only the cursor is aligned here; MRC is updated after the slot array, in
            // SetIPTAB_i_and_FinalizeDataGroupTable.
            UpdateNextFreePositionAtSin();

            dataGroupTable = newDataGroupTable;
        }

        /// <summary>
        /// Places the slot array of one group at the current cursor and reserves NumberOfDataGroups
        /// * 8 bytes for it; for example, 100 slots take 800 bytes.
        /// </summary>
        private void SetIPTAB_i_and_FinalizeDataGroupTable(IHeaderData dataGroupTable)
        {
            var iptab_i = _nextPositionAtSinFile;
            if (dataGroupTable is IDataGroupTable iDataGroupTable)
            {
                iDataGroupTable.DataGroupTableAddress = iptab_i;

                // Each data group needs 8 bytes for one address slot. The slots are zero-filled on
                // disk right away, so a slot that is never written reads back as zero.
                _nextPositionAtSinFile += iDataGroupTable.NumberOfDataGroups * 8;
                WriteZerosToFileStream(iptab_i, iDataGroupTable.NumberOfDataGroups);

                UpdateNextFreePositionAtSinAndMrc();
            }
        }

        private void SetIPH_i_and_CreateAllDataGroupTables(
            CachedKeyValueSortedDictionary<string, IDataTypeTableLookUp<int>>
                dataTypeNameAndDataLookUpTable, IPointerTableAndArray pointerTableAndArray,
            CachedKeyValueSortedDictionary<string, IHeaderData> dataGroupTables)
        {
            // Every header is placed at the aligned end of the previous one. All headers come
            // first, and the slot arrays are placed after them in
            // SetIPTAB_i_and_FinalizeAllDataGroupTables.
            var iph_i = _nextPositionAtSinFile;

            foreach (var item in dataTypeNameAndDataLookUpTable)
            {
                // Adds to PointerTableArray directly, while the single-group path goes through
                // AddToPointerTableArray.
                pointerTableAndArray.PointerTableArray.Add(item.Key, iph_i);

                var newDataGroupTable = DataGroupTableFactory.Create(item.Key, item.Value);

                _nextPositionAtSinFile += newDataGroupTable.SizeOfWrittenData;

                UpdateNextFreePositionAtSin();
                iph_i = _nextPositionAtSinFile;
                dataGroupTables.Add(item.Key, newDataGroupTable);
            }
        }

        /// <summary>
        /// Places the slot arrays of all groups one after another at aligned addresses; each is
        /// zero-filled and recorded as its group's DataGroupTableAddress.
        /// </summary>
        private void SetIPTAB_i_and_FinalizeAllDataGroupTables(
            CachedKeyValueSortedDictionary<string, IHeaderData> dataGroupTables)
        {
            var iptab_i = _nextPositionAtSinFile;
            foreach (var dataGroupTableEntry in dataGroupTables)
            {
                if (dataGroupTableEntry.Value is IDataGroupTable iDataGroupTable)
                {
                    iDataGroupTable.DataGroupTableAddress = iptab_i;

                    _nextPositionAtSinFile += iDataGroupTable.NumberOfDataGroups * 8;
                    WriteZerosToFileStream(iptab_i, iDataGroupTable.NumberOfDataGroups);

                    UpdateNextFreePositionAtSinAndMrc();
                    iptab_i = _nextPositionAtSinFile;
                }
            }
        }

        /// <summary>
        /// Leaves the FileStream position at the end of the zeros. A count of 0 still seeks but
        /// writes nothing.
        /// </summary>
        private void WriteZerosToFileStream(long address, long count)
        {
            // This writes straight to FileStream, bypassing the writer buffer, so the zeroed area
            // must be laid down before buffered data for these slots is flushed.
            FileStream.Seek(address, SeekOrigin.Begin);
            var zeroLong = BitConverter.GetBytes(0L);

            var byteArray = new byte[4096];
            for (var i = 0; i < byteArray.Length; i += 8)
            {
                Array.Copy(zeroLong, 0, byteArray, i, 8);
            }

            long totalSize = 0;
            while (totalSize < count * 8)
            {
                // The writes are split into chunks of at most 4096 bytes. For example, 600 slots
                // gives 4800 bytes, written as 4096 and then 704.
                int bytesToWrite = (int) Math.Min(byteArray.Length, count*8-totalSize);
                // Each chunk is written at the stream's current position, so the chunks follow one
                // another from address onwards.
                FileStream.Write(byteArray, 0, bytesToWrite);
                totalSize += bytesToWrite;
            }
        }

        /// <summary>
        /// Aligns the cursor up to an 8-byte address without touching MRC; the header layout steps
        /// use this form.
        /// </summary>
        private void UpdateNextFreePositionAtSin()
        {
            var valid8BytesAddress =
                StaticHelper.GetValid8BytesAddressGivenTentativeAddress(_nextPositionAtSinFile);
            _nextPositionAtSinFile = valid8BytesAddress;
        }

        /// <summary>
        /// MRC and the highest valid address always follow the aligned cursor, so the header
        /// describes the file as it is written.
        /// </summary>
        private void UpdateNextFreePositionAtSinAndMrc()
        {
            UpdateNextFreePositionAtSin();
            MRC = StaticHelper.GetConvertedAddressInverse(_nextPositionAtSinFile);
            HighestAddressInFileContainingValidData = _nextPositionAtSinFile;
        }
    }
}
