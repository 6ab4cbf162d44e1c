/*
 * Builds an in-memory model of a SIN data stream and answers card reads against it. CreateModel
 * wraps the reader's stream in backing storage and parses its data group tables, unless a static
 * switch hands the stream to a super element administrator instead. Each table is then routed by
 * its SIN index type. Non-indexed types are registered for lookup, and indexed types get bucket
 * files built by walking the table's addresses in chunks and recording a position under each
 * index. The read methods trim and upper-case the card name, then read either through base-class
 * buckets or directly from stored positions. CreateModel must run before any read, and Dispose
 * closes everything exactly once.
 */
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.Decoder;

public class SinModelFileAdministrator : SifModelFileAdministratorBase<ISifData, ISifBucketFileAdministrator>,
                                         ISifModelFileAdministrator, IDisposable
{
    /// <summary>
    /// Assigned by the public CreateModel and passed by ref to the table-array helpers, so those
    /// helpers can replace it. Disposed last in Dispose.
    /// </summary>
    private Stream _sinFileStream;

    /// <summary>
    /// Keyed by normalized card name. The SortedDictionary is created on first access to Value.
    /// ReadAll adds one table array per card and reuses it on later calls, and SetFirstTimeReadAll
    /// flags that same object.
    /// </summary>
    private readonly Lazy<SortedDictionary<string, IDataGroupTableArray>>
        _dataGroupTableArrays = new();

    /// <summary>
    /// Null until CreateModel(reader) succeeds past the empty-stream check; every non-indexed read
    /// goes through it.
    /// </summary>
    private IBackingStorage _backingStorageSin;

    /// <summary>
    /// Null until the single-super-element path of CreateModel parses the tables. Every read here
    /// checks for null first and then returns an empty or false result.
    /// </summary>
    private CachedKeyValueSortedDictionary<string, IDataGroupTable> _listOfDataGroupTables;
    /// <summary>
    /// Assigned only when SinDecoderLibOperation allows more than one super element; the table
    /// dictionary then stays null.
    /// </summary>
    private ISinSuperElementModelAdministrator _sinSuperElementModelAdministrator;
    /// <summary>
    /// Passed to both bucket factories in the argument position that GetBucketFileAdministrator
    /// calls fileNumber.
    /// </summary>
    private readonly int _ihref;
    private readonly IUserDataTypes _userDataTypes;

    /// <summary>
    /// True from construction. Dispose clears it, so a second Dispose or Close does nothing.
    /// </summary>
    private bool _isNotClosed;

    /// <summary>
    /// Holds the last normalized name seen by ReadExt, together with whether that name is indexed.
    /// The initial value only forces the first call to compute the flag; a first card literally
    /// named that way would keep the default false.
    /// </summary>
    private string _cachedName = "DOESNOTEXIST";
    private bool _cachedIsIndexed;

    /// <summary>
    /// maxNumberOfSetsInBuffer defaults to 0 and is only forwarded to the base class. No model
    /// exists until CreateModel is called.
    /// </summary>
    public SinModelFileAdministrator(string userFolder, IUserDataTypes userDataTypes,
                                     IBucketIndexAdministrator bucketIndexAdministration,
                                     int ihref, int maxNumberOfSetsInBuffer = 0) :
                                     base(userFolder, bucketIndexAdministration, maxNumberOfSetsInBuffer)
    {
        _isNotClosed = true;
        _ihref = ihref;
        _userDataTypes = userDataTypes;
    }

    /// <summary>
    /// Called by the base class with a bucket administrator it already holds. A missing model or
    /// unknown name yields an empty array rather than an exception, and otherwise the table found
    /// for the name is handed to GetData.
    /// </summary>
    protected override double[] GetNonStructuredDataBucketFileAdministrator(string name,
                                                                           ISifBucketFileAdministrator bucketFileAdm,
                                                                           ISifIndex id)
    {
        if (_listOfDataGroupTables == null ||
            !_listOfDataGroupTables.TryGetValue(name, out IDataGroupTable dataGroupTable))
        {
            return new double[0];
        }

        return bucketFileAdm.GetData(id, dataGroupTable, true, false);
    }

    /// <summary>
    /// Same lookup as above, but for card lists. The success flag from GetDataCard is discarded, so
    /// only the returned list tells the caller anything.
    /// </summary>
    protected override List<ISifData> GetCardDataBucketFileAdministrator(string name,
                                                                         ISifBucketFileAdministrator bucketFileAdm,
                                                                         ISifIndex id)
    {
        if (_listOfDataGroupTables == null ||
            !_listOfDataGroupTables.TryGetValue(name, out IDataGroupTable dataGroupTable))
        {
            return [];
        }

        return bucketFileAdm.GetDataCard(id, dataGroupTable, true, out var _);
    }


    /// <summary>
    /// Returns 3 for an empty stream, otherwise the status of the private CreateModel. That status
    /// is 0 on success, 1 when a repeated IDENT definition stopped processing, -3 when none was
    /// found, or a non-zero code from the header parse. The stream is stored before the length
    /// check, so Dispose still disposes it when 3 is returned. Stream.Length needs a seekable
    /// stream.
    /// </summary>
    public int CreateModel(ISifModelReader reader, bool oldPtab = false)
    {
        _sinFileStream = reader.SinFileStream;

        if (_sinFileStream.Length <= 0)
        {
            return 3;
        }

        // Must be created before the private CreateModel, because registering IDENT in
        // AddDataTypeNonIndexed reads cards through this storage.
        _backingStorageSin = BackingStorageFactory.CreateSin(_sinFileStream);

        return CreateModel(oldPtab);
    }

    /// <summary>
    /// Normalizes the name, so " coord " and "COORD" both become "COORD" and the second call reuses
    /// the cached flag instead of asking CoreDefinitions again. Non-zero index info goes to the
    /// base indexed read. Zero reads every stored position of the card and ignores id and
    /// indexType.
    /// </summary>
    public double[] ReadExt(string cardName, long[] id, SifIndexType indexType)
    {
        var name = cardName.Trim().ToUpperInvariant();

        if (!name.Equals(_cachedName))
        {
            _cachedName = name;
            _cachedIsIndexed = CoreDefinitions.GetInfoAboutIndexInfo(name) != 0;
        }

        return _cachedIsIndexed ? ReadExtBase(name, id, indexType) : ReadExtNonIndexed(name);
    }

    /// <summary>
    /// Basic text types are read in full from stored positions, ignoring id and indexType. Every
    /// other type goes through ReadTextBase, which supports only zero and one index.
    /// </summary>
    public bool ReadText(string cardName, long[] id, SifIndexType indexType, out string text)
    {
        var name = cardName.Trim().ToUpperInvariant();

        return CoreDefinitions.IsSifBasicTextDataType(name)
                   ? ReadTextNonIndexed(name, out text)
                   : ReadTextBase(name, id, indexType, out text);
    }

    /// <summary>
    /// List form of ReadText with the same routing. For non-basic types only id[0] is used, cast to
    /// int.
    /// </summary>
    public List<ISifData> ReadText(string cardName, long[] id)
    {
        var name = cardName.Trim().ToUpperInvariant();

        return CoreDefinitions.IsSifBasicTextDataType(name)
                   ? ReadTextNonIndexed(name)
                   : ReadTextBase(name, id);
    }


    /// <summary>
    /// Only affects cards that a previous ReadAll already gave a table array to; unknown names are
    /// ignored. Touching Value creates the dictionary if it does not exist yet.
    /// </summary>
    public void SetFirstTimeReadAll(string cardName)
    {
        if (_dataGroupTableArrays.Value.TryGetValue(cardName.Trim().ToUpperInvariant(), out var dataGroupTableArray))
        {
            dataGroupTableArray.FirstTimeRead = true;
        }
    }

#pragma warning disable IDE0060 // Remove unused parameter
    /// <summary>
    /// indexType is accepted but not read. noMoreData becomes true only when the batch returned is
    /// null or empty, so callers loop until an empty batch arrives.
    /// </summary>
    public List<ISifData> ReadAll(string cardName, SifIndexType indexType, long blockSize, out bool noMoreData)
#pragma warning restore IDE0060 // Remove unused parameter
    {
        noMoreData = false;
        var name = cardName.Trim().ToUpperInvariant();

        var _ = CoreDefinitions.GetInfoAboutIndexInfo(name);

        var listOfSifData = ReadAllFromBackingStorage(name, blockSize);

        if (listOfSifData is null || listOfSifData.Count == 0)
        {
            noMoreData = true;
        }

        return listOfSifData;
    }

    /// <summary>
    /// Index info of zero returns all cards of the name and ignores id. Any other value goes
    /// through the base indexed read with id and indexType.
    /// </summary>
    public List<ISifData> ReadCard(string cardName, long[] id, SifIndexType indexType)
    {
        var name = cardName.Trim().ToUpperInvariant();

        return CoreDefinitions.GetInfoAboutIndexInfo(name) == 0
                   ? ReadCardNonIndexed(name)
                   : ReadCardBase(name, id, indexType);
    }

    /// <summary>
    /// Same as Dispose, including the once-only guard.
    /// </summary>
    public void Close()
    {
        Dispose();
    }

    /// <summary>
    /// Returns an empty list when the model is missing or the name is unknown. A block size of 0
    /// means "the whole allocated word count", so one call asks for everything. For example,
    /// blockSize 200 asks the stored array for up to 200 words of non-zero positions on each call.
    /// </summary>
    private List<ISifData> ReadAllFromBackingStorage(string name, long blockSize)
    {
        if (_listOfDataGroupTables != null && _listOfDataGroupTables.TryGetValue(name, out var dataGroupTable))
        {
            if (!_dataGroupTableArrays.Value.TryGetValue(name, out var dataGroupTableArray))
            {
                // Created once per name and kept in the lazy dictionary, so later calls and
                // SetFirstTimeReadAll work on this same array.
                dataGroupTableArray = DataGroupTableArrayFactory.Create();
                _dataGroupTableArrays.Value.Add(name, dataGroupTableArray);
            }

            var dimension = blockSize == 0
                                ? StaticHelper.GetNumberOfWordsToReadAllocated(dataGroupTable)
                                : blockSize;

            var listOfPositions = dataGroupTableArray.CreateSetInsertionOrderOfNonZeroPositions(ref _sinFileStream,
                dataGroupTable, dimension);

            return DataGroupContents.GetAllFromListOfPositions(ref _sinFileStream, dataGroupTable, listOfPositions);
        }

        return new List<ISifData>();
    }

    /// <summary>
    /// ZeroIndex reads from the base class's non-indexed store. OneIndex needs three things: a
    /// parsed model, a table for the name and a bucket in ModelData. Any miss returns false with an
    /// empty text. Two and three indices throw.
    /// </summary>
    protected override bool ReadTextBase(string name, long[] id, SifIndexType indexType, out string text)
    {
        text = string.Empty;

        switch (indexType)
        {
        case SifIndexType.ZeroIndex:
            if (!DataNonIndexed.Value.TryGetValue(name, out var listOfSifCards))
            {
                return false;
            }

            text = StaticHelper.GetTextData(listOfSifCards);
            return true;

        case SifIndexType.OneIndex:
            if (_listOfDataGroupTables == null)
            {
                return false;
            }

            if (!_listOfDataGroupTables.TryGetValue(name, out var dataGroupTable))
            {
                return false;
            }

            if (!ModelData.TryGetValue(name, out var buffer))
            {
                return false;
            }

            // Only the first id entry is used, cast to int, and the lookup flags passed here
            // differ from the base-class path above.
            var listOfSifCards2 = buffer.GetDataCard(SifIndexFactory.Create((int)id[0]), dataGroupTable, false, out var success);

            if (!success)
            {
                return false;
            }

            text = StaticHelper.GetTextData(listOfSifCards2);

            return true;

        case SifIndexType.TwoIndex:
            throw new NotImplementedException(
                "SinModelFileAdministrator.ReadText.ReadTextBase -- Only zero index and one index are implemented for Text data types.");
        case SifIndexType.ThreeIndex:
            throw new NotImplementedException(
                "SinModelFileAdministrator.ReadText.ReadTextBase -- Only zero index and one index are implemented for Text data types.");
        default:
            throw new NotImplementedException(
                "SinModelFileAdministrator.ReadText.ReadTextBase -- Only zero index and one index are implemented for Text data types.");
        }
    }

    /// <summary>
    /// One-index form for card lists. Any missing model, table or bucket, or an unsuccessful
    /// GetDataCard, yields an empty list; id[0] is cast to int.
    /// </summary>
    protected override List<ISifData> ReadTextBase(string name, long[] id)
    {
        if (_listOfDataGroupTables == null)
        {
            return [];
        }

        if (!_listOfDataGroupTables.TryGetValue(name, out var dataGroupTable))
        {
            return [];
        }

        if (!ModelData.TryGetValue(name, out var buffer))
        {
            return [];
        }

        var result = buffer.GetDataCard(SifIndexFactory.Create((int)id[0]), dataGroupTable, false, out var success);

        return !success ? [] : result;
    }

    /// <summary>
    /// Reads every stored position of the card and flattens the cards into one double array. A
    /// missing model, an unknown name or no positions all give an empty array.
    /// </summary>
    private double[] ReadExtNonIndexed(string name)
    {
        if (_listOfDataGroupTables == null)
        {
            return new double[0];
        }

        if (!_listOfDataGroupTables.TryGetValue(name, out var dataGroupTable))
        {
            return new double[0];
        }

        // The three dimension outputs are not needed here; only the full address list is used.
        var listOfPositions = GetListOfPositions(dataGroupTable, out _, out _, out _);

        if (listOfPositions.Count <= 0)
        {
            return new double[0];
        }

        var listOfSifData = _backingStorageSin.GetDataListOfPositions(dataGroupTable, listOfPositions);

        return StaticHelper.ConvertToArray(listOfSifData);
    }

    /// <summary>
    /// Returns all cards for a non-indexed name straight from backing storage, or an empty list
    /// when the model, the name or its positions are missing.
    /// </summary>
    private List<ISifData> ReadCardNonIndexed(string name)
    {
        if (_listOfDataGroupTables == null)
        {
            return [];
        }

        if (!_listOfDataGroupTables.TryGetValue(name, out var dataGroupTable))
        {
            return [];
        }

        var listOfPositions = GetListOfPositions(dataGroupTable, out _, out _, out _);

        return listOfPositions.Count <= 0 ? [] : _backingStorageSin.GetDataListOfPositions(dataGroupTable, listOfPositions);
    }

    /// <summary>
    /// Joins all cards of the name into one text. Returns false with an empty text when nothing is
    /// found, and true even if the joined text is empty.
    /// </summary>
    private bool ReadTextNonIndexed(string name, out string text)
    {
        if (_listOfDataGroupTables != null && _listOfDataGroupTables.TryGetValue(name, out var dataGroupTable))
        {
            var listOfPositions = GetListOfPositions(dataGroupTable, out _, out _, out _);
            if (listOfPositions.Count > 0)
            {
                var listOfSifCards = _backingStorageSin.GetDataListOfPositions(dataGroupTable, listOfPositions);
                text = StaticHelper.GetTextData(listOfSifCards);

                return true;
            }
        }

        text = string.Empty;
        return false;
    }

    /// <summary>
    /// List form of the text read above, without joining the cards.
    /// </summary>
    private List<ISifData> ReadTextNonIndexed(string name)
    {
        if (_listOfDataGroupTables == null || !_listOfDataGroupTables.TryGetValue(name, out var dataGroupTable))
        {
            return [];
        }

        var listOfPositions = GetListOfPositions(dataGroupTable, out _, out _, out _);

        return listOfPositions.Count <= 0 ? [] : _backingStorageSin.GetDataListOfPositions(dataGroupTable, listOfPositions);
    }

    /// <summary>
    /// The static switch decides the whole model shape. With more than one super element allowed,
    /// only the super element administrator is built and the table dictionary stays null. Otherwise
    /// a non-zero status from parsing the table heads is returned before any buckets are built.
    /// </summary>
    private int CreateModel(bool oldPtab = false)
    {
        if (SinDecoderLibOperation.AllowForMoreThanOneSuperElementAtSinInputFile)
        {
            _sinSuperElementModelAdministrator = SinSuperElementModelAdministratorFactory.Create(_sinFileStream, _userDataTypes);
            return 0;
        }

        _listOfDataGroupTables = StaticHelper.CreateDataGroupHeadAddresses(_sinFileStream, _userDataTypes, out var status, oldPtab);

        return status != 0 ? status : CreateModelOneSuperElement(_listOfDataGroupTables);
    }

    /// <summary>
    /// Tables are visited in key order of the sorted dictionary. A status of 1 from a
    /// non-referenced table returns at once, leaving later tables unregistered, while tables
    /// handled earlier stay registered. Any other non-zero status is also returned at once. Invalid
    /// index types throw.
    /// </summary>
    private int CreateModelOneSuperElement(SortedDictionary<string, IDataGroupTable> listOfDataGroupTables)
    {
        foreach (var (_, dataGroupTable) in listOfDataGroupTables)
        {
            var sinDataIndexType = CoreDefinitions.GetSinDataIndexType(dataGroupTable.DataGroupTableTypeDefinitionCode);

            switch (sinDataIndexType)
            {
            case CoreDefinitions.SinDataIndexType.Zero:
            case CoreDefinitions.SinDataIndexType.OneWithOneReadact:
            case CoreDefinitions.SinDataIndexType.OneWithTwoReaderfts:

                var status = HandleNonReferencedDataAtSin(dataGroupTable.DataGroupName, dataGroupTable);

                switch (status)
                {
                // Status 1 comes only from AddDataTypeNonIndexed for IDENT.
                case 1:  // In case of old ptab - step on with next superelement, parts model, ect.
                    return 1;
                case 0:  // In case of old ptab and more than one existing use of a data group table/ids
                    break;
                default: // In case of other not terminating return values, just pass on
                    return status;
                }

                break;

            case CoreDefinitions.SinDataIndexType.One:
            case CoreDefinitions.SinDataIndexType.OneWhereOneEqualBlock:
            case CoreDefinitions.SinDataIndexType.OneWhereOneEqualOneGroup:
            case CoreDefinitions.SinDataIndexType.OneWhereOneEqualSuperElement:
                AddDataTypeIndexedOne(dataGroupTable.DataGroupName,
                                      sinDataIndexType,
                                      SifIndexType.OneIndex,
                                      dataGroupTable);
                break;
            case CoreDefinitions.SinDataIndexType.Two:
            case CoreDefinitions.SinDataIndexType.OneWhereOneEqualElementTypCoord:
            case CoreDefinitions.SinDataIndexType.OneWhereOneEqualTwoGroups:
            case CoreDefinitions.SinDataIndexType.WithExtraDataTypRows:
                AddDataTypeIndexedTwo(dataGroupTable.DataGroupName,
                                      sinDataIndexType,
                                      SifIndexType.TwoIndex,
                                      dataGroupTable);
                break;
            case CoreDefinitions.SinDataIndexType.Three:
                AddDataTypeIndexedThree(dataGroupTable.DataGroupName,
                                        sinDataIndexType,
                                        SifIndexType.ThreeIndex,
                                        dataGroupTable);
                break;
            case CoreDefinitions.SinDataIndexType.WithAnyKindOfRepetitionMultipleTimes:
                AddDataTypeIndexedRepeated(dataGroupTable.DataGroupName,
                                           sinDataIndexType,
                                           dataGroupTable);
                break;
            case CoreDefinitions.SinDataIndexType.Invalid:
                throw new NotImplementedException(
                    "SinModelFileAdministrator.CreateModel - No Index type defined - cannot happen error.");
            }
        }

        return 0;
    }

    /// <summary>
    /// Factory hook that lets the base class create SIN bucket files with the same arguments this
    /// class uses.
    /// </summary>
    protected override ISifBucketFileAdministrator GetBucketFileAdministrator(string userPath, string name, int fileNumber,
                                                                              Stream sinFileStream,
                                                                              int maximalNumberOfEntriesInABucket,
                                                                              int maximalDataSizeInMemory)
    {
        return SifBucketFileFactory.CreateSin(userPath, name, fileNumber, sinFileStream, maximalNumberOfEntriesInABucket,
                                              maximalDataSizeInMemory);
    }

    /// <summary>
    /// Chooses by the index info of the normalized name. Zero registers the table as non-indexed,
    /// passing on 1 and error codes. One builds buckets whose index is read from the card data
    /// itself. Any other count throws, since this data has no reference index.
    /// </summary>
    private int HandleNonReferencedDataAtSin(string dataTypeName, IDataGroupTable dataGroupTable)
    {
        var name = dataTypeName.Trim().ToUpperInvariant();

        switch (CoreDefinitions.GetInfoAboutIndexInfo(name))
        {
        case 0:
            var status = AddDataTypeNonIndexed(name, dataGroupTable, SifIndexType.ZeroIndex);
            if (status == 1)
            {
                // More than one use of data group table/ids. Need to only use one data group table/ids
                return 1; // Ignore the rest of the super element model in OldPtab files
            }

            if (status != 0) // Any other value then indicate an error on return
            {
                return status;
            }

            break;
        case 1:
            AddDataTypeIndexedOneReadData(name, SifIndexType.OneIndex, dataGroupTable);
            break;
        default:
            throw new NotImplementedException(
                "SinModelFileAdministrator.HandleNonReferencedData -- No sin no reference data has two or three sif indices -- Data type name = " +
                dataTypeName);
        }

        return 0;
    }

    /// <summary>
    /// Only OneIndex is accepted. The true flag makes CreateBuckets take
    /// CreateBucketOneIndexReadData, which sorts cards by an index word inside each card.
    /// </summary>
    private void AddDataTypeIndexedOneReadData(string name, SifIndexType sifIndexType, IDataGroupTable dataGroupTable)
    {
        if (sifIndexType == SifIndexType.OneIndex)
        {
            CreateBuckets(name, sifIndexType, dataGroupTable, true);
            return;
        }

        throw new ApplicationException(
            "SinModelFileAdministrator.AddDataTypeIndexedOneReadData -- Wrong index info for data type = " +
            name + " given -- SifIndexType = " + sifIndexType);
    }

    /// <summary>
    /// Builds one-index buckets only when both the SIN index type and the requested index type
    /// agree; any mismatch throws with both values in the message. The name is normalized before it
    /// becomes a bucket and lookup key.
    /// </summary>
    private void AddDataTypeIndexedOne(string dataTypeName, CoreDefinitions.SinDataIndexType sinDataIndexType,
                                       SifIndexType sifIndexType, IDataGroupTable dataGroupTable)
    {
        switch (sinDataIndexType)
        {
        case CoreDefinitions.SinDataIndexType.One:
        case CoreDefinitions.SinDataIndexType.OneWhereOneEqualBlock:
        case CoreDefinitions.SinDataIndexType.OneWhereOneEqualOneGroup:
        case CoreDefinitions.SinDataIndexType.OneWhereOneEqualSuperElement:
            if (sifIndexType == SifIndexType.OneIndex)
            {
                var name = dataTypeName.Trim().ToUpperInvariant();
                CreateBuckets(name, sifIndexType, dataGroupTable);
                return;
            }

            break;
        }

        throw new ApplicationException("SinModelFileAdministrator.AddDataTypeIndexedOne -- Wrong index info for data type = " +
                                       dataTypeName +
                                       " given -- SifIndexType = " + sifIndexType + " and CoreDefinitions.SinDataIndexType = " +
                                       sinDataIndexType);
    }

    /// <summary>
    /// Two-index counterpart of the check above. Four SIN index types are accepted, and each must
    /// come with TwoIndex.
    /// </summary>
    private void AddDataTypeIndexedTwo(string dataTypeName, CoreDefinitions.SinDataIndexType sinDataIndexType,
                                       SifIndexType sifIndexType, IDataGroupTable dataGroupTable)
    {
        switch (sinDataIndexType)
        {
        case CoreDefinitions.SinDataIndexType.Two:
        case CoreDefinitions.SinDataIndexType.OneWhereOneEqualElementTypCoord:
        case CoreDefinitions.SinDataIndexType.OneWhereOneEqualTwoGroups:
        case CoreDefinitions.SinDataIndexType.WithExtraDataTypRows:
            if (sifIndexType == SifIndexType.TwoIndex)
            {
                var name = dataTypeName.Trim().ToUpperInvariant();
                CreateBuckets(name, sifIndexType, dataGroupTable);
                return;
            }

            break;
        }

        throw new ApplicationException("SinModelFileAdministrator.AddDataTypeIndexedTwo -- Wrong index info for data type = " +
                                       dataTypeName +
                                       " given -- SifIndexType = " + sifIndexType + " and CoreDefinitions.SinDataIndexType = " +
                                       sinDataIndexType);
    }

    /// <summary>
    /// Accepts only the plain Three type with ThreeIndex; anything else throws.
    /// </summary>
    private void AddDataTypeIndexedThree(string dataTypeName, CoreDefinitions.SinDataIndexType sinDataIndexType,
                                         SifIndexType sifIndexType, IDataGroupTable dataGroupTable)
    {
        if (sinDataIndexType == CoreDefinitions.SinDataIndexType.Three &&
            sifIndexType == SifIndexType.ThreeIndex)
        {
            var name = dataTypeName.Trim().ToUpperInvariant();
            CreateBuckets(name, sifIndexType, dataGroupTable);
            return;
        }

        throw new ApplicationException("SinModelFileAdministrator.AddDataTypeIndexedThree -- Wrong index info for data type = " +
                                       dataTypeName +
                                       " given -- SifIndexType = " + sifIndexType + " and CoreDefinitions.SinDataIndexType = " +
                                       sinDataIndexType);
    }

    /// <summary>
    /// Repeated data takes its index count from CoreDefinitions rather than the table. It then
    /// passes the plain One or Two type, so the validation in the called method always matches.
    /// Counts other than 1 or 2 throw.
    /// </summary>
    private void AddDataTypeIndexedRepeated(string dataTypeName, CoreDefinitions.SinDataIndexType sinDataIndexType, IDataGroupTable dataGroupTable)
    {
        if (sinDataIndexType == CoreDefinitions.SinDataIndexType.WithAnyKindOfRepetitionMultipleTimes)
        {
            switch (CoreDefinitions.GetInfoAboutIndexInfo(dataTypeName.Trim().ToUpperInvariant()))
            {
            case 1:
                AddDataTypeIndexedOne(dataGroupTable.DataGroupName, CoreDefinitions.SinDataIndexType.One,
                                      SifIndexType.OneIndex, dataGroupTable);
                return;
            case 2:
                AddDataTypeIndexedTwo(dataGroupTable.DataGroupName, CoreDefinitions.SinDataIndexType.Two,
                                      SifIndexType.TwoIndex, dataGroupTable);
                return;
            default:
                throw new NotImplementedException(
                    "SinModelFileAdministrator.AddDataTypeIndexedRepeated -- No sin reference data that can be repeated on index has zero or three sif indices -- Data type name = " +
                    dataTypeName);
            }
        }

        throw new ApplicationException(
            "SinModelFileAdministrator.AddDataTypeIndexedRepeated -- Wrong index info for data type = " +
            dataTypeName + " given -- CoreDefinitions.SinDataIndexType = " + sinDataIndexType);
    }

    /// <summary>
    /// GetNumberOfWordsToReadAllocated gives the total word count plus up to three dimensions. The
    /// index type picks which dimensions are used, and notIndexedData only matters for OneIndex.
    /// </summary>
    private void CreateBuckets(string name, SifIndexType sifIndexType, IDataGroupTable dataGroupTable, bool notIndexedData = false)
    {
        var numberOfWordsToRead = StaticHelper.GetNumberOfWordsToReadAllocated(dataGroupTable, out var dimFirst, out var dimSecnd, out var dimThird);

        switch (sifIndexType)
        {
        case SifIndexType.OneIndex:
            if (notIndexedData)
            {
                CreateBucketOneIndexReadData(name, dataGroupTable, numberOfWordsToRead, dimFirst);
            }
            else
            {
                CreateBucketOneIndex(name, dataGroupTable, numberOfWordsToRead, dimFirst);
            }
            break;

        case SifIndexType.TwoIndex:
            CreateBucketTwoIndex(name, dataGroupTable, numberOfWordsToRead, dimFirst, dimSecnd);
            break;

        case SifIndexType.ThreeIndex:
            CreateBucketThreeIndex(name, dataGroupTable, numberOfWordsToRead, dimFirst, dimSecnd,
                                   dimThird);
            break;

        default:
            throw new NotImplementedException(
                "SinModelFileAdministrator.CreateBuckets -- unknown sif index type.");
        }
    }

    /// <summary>
    /// Walks every index combination with the third index varying fastest, consuming one address
    /// per combination. For dimensions 2, 3, 1 that is six steps: (1,1,1), (1,2,1), (1,3,1),
    /// (2,1,1) and so on. GetPositions refills the address buffer whenever it runs out. Positions
    /// must arrive in this same order for each address to land on the right index.
    /// </summary>
    public void CreateBucketThreeIndex(string name, IDataGroupTable dataGroupTable, long numberOfWordsToRead,
                                       long dimFirst, long dimSecnd, long dimThird)
    {
        var bucketIndexData = CreateBucketIndexDataFactory.Create(UserFolder, name, _ihref, _sinFileStream, SizeOfBuckets, 100);

        for (var firstIndex = 1; firstIndex <= dimFirst; firstIndex++)
        {
            for (var secndIndex = 1; secndIndex <= dimSecnd; secndIndex++)
            {
                for (var thirdIndex = 1; thirdIndex <= dimThird; thirdIndex++)
                {
                    if (dataGroupTable != null)
                    {
                        GetPositions(dataGroupTable, bucketIndexData, numberOfWordsToRead);
                    }
                    else
                    {
                        throw new ArgumentNullException(
                            "SinModelFileAdministrator.CreateBucketThreeIndex -- dataGroupTable and testCreateBucketData are both null " +
                            "or both non-null -- cannot happen.");
                    }

                    CreateBucketUpdate(SifIndexType.ThreeIndex, bucketIndexData, firstIndex, secndIndex, thirdIndex);
                }
            }
        }

        CreateBucketFinalize(name, dataGroupTable, bucketIndexData);
    }

    /// <summary>
    /// Two-index version of the walk above: second index fastest, with -1 passed as the unused
    /// third index.
    /// </summary>
    public void CreateBucketTwoIndex(string name, IDataGroupTable dataGroupTable, long numberOfWordsToRead,
                                     long dimFirst, long dimSecnd)
    {
        var bucketIndexData = CreateBucketIndexDataFactory.Create(UserFolder, name, _ihref, _sinFileStream, SizeOfBuckets, 100);

        for (var firstIndex = 1; firstIndex <= dimFirst; firstIndex++)
        {
            for (var secndIndex = 1; secndIndex <= dimSecnd; secndIndex++)
            {
                if (dataGroupTable != null)
                {
                    GetPositions(dataGroupTable, bucketIndexData, numberOfWordsToRead);
                }
                else
                {
                    throw new ArgumentNullException(
                        "SinModelFileAdministrator.CreateBucketTwoIndex -- dataGroupTable and testCreateBucketData are both null or both non-null -- cannot happen.");
                }

                CreateBucketUpdate(SifIndexType.TwoIndex, bucketIndexData, firstIndex, secndIndex, -1);
            }
        }

        CreateBucketFinalize(name, dataGroupTable, bucketIndexData);
    }

    /// <summary>
    /// One-index version: one address per index from 1 to dimFirst, with -1 for the unused second
    /// and third indices.
    /// </summary>
    public void CreateBucketOneIndex(string name, IDataGroupTable dataGroupTable, long numberOfWordsToRead,
                                     long dimFirst)
    {
        var bucketIndexData = CreateBucketIndexDataFactory.Create(UserFolder, name, _ihref, _sinFileStream, SizeOfBuckets, 100);

        for (var index = 1; index <= dimFirst; index++)
        {
            if (dataGroupTable != null)
            {
                GetPositions(dataGroupTable, bucketIndexData, numberOfWordsToRead);
            }
            else
            {
                throw new ArgumentNullException(
                    "SinModelFileAdministrator.CreateBucketOneIndex -- dataGroupTable and testCreateBucketData are both null or both non-null -- cannot happen.");
            }

            CreateBucketUpdate(SifIndexType.OneIndex, bucketIndexData, index, -1, -1);
        }

        CreateBucketFinalize(name, dataGroupTable, bucketIndexData);
    }

    /// <summary>
    /// Takes the address at the current buffer slot. Only a positive address is stored under the
    /// index and counted toward Count and the maxima, so indices with no data leave no bucket
    /// entry. Idx and NumberOfAddressesUsed advance in every case, so the used count keeps step
    /// with the read count and GetPositions refills at the right moment.
    /// </summary>
    private void CreateBucketUpdate(SifIndexType sifIndexType, ICreateBucketIndexData bucketIndexData, int firstIndex,
                                    int secndIndex, int thirdIndex)
    {
        var position = bucketIndexData.SetOfAddresses[bucketIndexData.Idx];

        if (position > 0)
        {
            UpdateBuckets(sifIndexType, bucketIndexData, position, firstIndex, secndIndex, thirdIndex);
            bucketIndexData.Count += 1;
            bucketIndexData.MaxFirstIndex = Math.Max(firstIndex, bucketIndexData.MaxFirstIndex);
            bucketIndexData.MaxSecndIndex = Math.Max(secndIndex, bucketIndexData.MaxSecndIndex);
            bucketIndexData.MaxThirdIndex = Math.Max(thirdIndex, bucketIndexData.MaxThirdIndex);
        }

        bucketIndexData.Idx += 1;
        bucketIndexData.NumberOfAddressesUsed += 1;
    }

    /// <summary>
    /// Flushes the partly filled last bucket, then records the entry count and maximum indices for
    /// the name. Finally registers the bucket administrator in ModelData, where later reads and
    /// Dispose find it.
    /// </summary>
    private void CreateBucketFinalize(string name, IDataGroupTable dataGroupTable, ICreateBucketIndexData bucketIndexData)
    {
        if (dataGroupTable != null)
        {
            if (bucketIndexData.NumberOfEntriesInCurrentBucket > 0)
            {
                bucketIndexData.BucketFileAdm.CreateBucket(bucketIndexData.FirstIndexInBucket,
                                                           bucketIndexData.LastIndexInBucket,
                                                           bucketIndexData.NumberOfEntriesInCurrentBucket);
            }

            BucketIndexAdministration.AddToLookUp(name,
                                                  bucketIndexData.Count,
                                                  bucketIndexData.MaxFirstIndex,
                                                  bucketIndexData.MaxSecndIndex,
                                                  bucketIndexData.MaxThirdIndex);

            ModelData.Add(name, bucketIndexData.BucketFileAdm);
        }
    }

    /// <summary>
    /// Used when the bucket index is stored inside each card's data rather than implied by the
    /// address order. indexInfo[0] selects the data word that holds the index.
    /// </summary>
    public void CreateBucketOneIndexReadData(string name, IDataGroupTable dataGroupTable, long numberOfWordsToRead,
                                             long dimFirst)
    {
        //... this deffinition below --> Bucket index can be derived from card specific knowledge only
        //                           --> not in general
        if (!CoreDefinitions.GetIndexToIndexInfo(name, out var indexInfo))
        {
            throw new ApplicationException(
                "SinModelFileAdministrator.CreateBucketOneIndexReadData -- sif index type is not defined -- a cannot happen error.");
        }

        if (!CoreDefinitions.IsLengthFirstDataType(name))
        {   // words counter is not stored as normal index and word data --> increase by one 
            indexInfo[0] += 1;
        }

        // Sized to the full word count, so the chunk size passed to GetNonzeroPositions below
        // equals the whole dimension and all non-zero addresses are read in the first pass.
        var _sifBucketFileAdm = SifBucketFileFactory.CreateSin(UserFolder, name, _ihref, _sinFileStream, (int)numberOfWordsToRead,
                                                               100);
        var dataGroupTableArray = DataGroupTableArrayFactory.Create();

        var setOfAddresses = new long[numberOfWordsToRead];

        var numberOfAddressesRead = 0;
        var numberOfAddressesUsed = 0;
        var idx = 0;

        var firstIndexInBucket = SifIndexFactory.Create(0);
        var lastIndexInBucket = SifIndexFactory.Create(0);
        var numberOfEntriesInCurrentBucket = 0;

        List<ISifData> listOfSifData = new((int)numberOfWordsToRead);

        long sizeRead = 0;
        var count = 0;
        var maxFirstIndex = -1;
        var maxSecndIndex = -1;
        var maxThridIndex = -1;

        // Each pass stores one card under the index value read from its data. The loop stops once
        // idx reaches sizeRead. For example, with dimFirst 5 but only 3 non-zero addresses, three
        // entries are stored and the loop breaks.
        for (var index = 1; index <= dimFirst; index++)
        {
            if (GetNonzeroPositions(dataGroupTable, dataGroupTableArray, numberOfWordsToRead, ref numberOfAddressesRead,
                                    numberOfAddressesUsed, ref idx, setOfAddresses, ref sizeRead, (int)numberOfWordsToRead))
            {
                // Reloaded only when GetNonzeroPositions refilled the address buffer. It returns
                // false once the counters stop lining up, and the cards loaded here stay in use.
                listOfSifData = _backingStorageSin.GetDataListOfPositions(dataGroupTable, setOfAddresses, sizeRead, false);

                // Sort the sif cards on their index value, and their addresses with them
                var cards = listOfSifData;
                // OrderBy is a stable sort, so cards with equal index values keep their stored
                // order. The addresses are permuted the same way, keeping addresses[i] paired with
                // cards[i], and buckets then receive ascending indices.
                var order = Enumerable.Range(0, cards.Count).OrderBy(i => cards[i].Data[indexInfo[0]]).ToArray();
                var sortedAddresses = order.Select(i => setOfAddresses[i]).ToArray();
                listOfSifData = order.Select(i => cards[i]).ToList();
                Array.Copy(sortedAddresses, setOfAddresses, sortedAddresses.Length);
            }

            var setOfAddressesSifCardIdx = setOfAddresses[idx];
            var firstIndex = (int)listOfSifData[idx].Data[indexInfo[0]];
            count += 1;
            maxFirstIndex = Math.Max(firstIndex, maxFirstIndex);

            UpdateBuckets(SifIndexType.OneIndex, _sifBucketFileAdm, ref firstIndexInBucket,
                          out lastIndexInBucket, ref numberOfEntriesInCurrentBucket,
                          setOfAddressesSifCardIdx, firstIndex, -1, -1);

            idx += 1;
            if (idx >= sizeRead)
            {
                break;
            }

            numberOfAddressesUsed += 1;
        }

        if (numberOfEntriesInCurrentBucket > 0)
        {
            _sifBucketFileAdm.CreateBucket(firstIndexInBucket, lastIndexInBucket, numberOfEntriesInCurrentBucket);
        }

        // Only the first index is tracked here, so the second and third maxima stay at -1.
        BucketIndexAdministration.AddToLookUp(name, count, maxFirstIndex, maxSecndIndex, maxThridIndex);
        ModelData.Add(name, _sifBucketFileAdm);
    }

    /// <summary>
    /// Refills only when every address read so far has been used and the read count sits on a chunk
    /// boundary. Otherwise it returns false and the caller keeps its current buffer. With a chunk
    /// of 100 and a dimension of 250, refills happen at 0, 100 and 200, reading 100, 100 and 50; at
    /// 250 the boundary test fails. An empty set throws, and idx is reset so reading restarts at
    /// the buffer start.
    /// </summary>
    private bool GetNonzeroPositions(IDataGroupTable dataGroupTable, IDataGroupTableArray dataGroupTableArray, long dimension,
                                     ref int numberOfAddressesRead, int numberOfAddressesUsed, ref int idx, long[] setOfAddresses,
                                     ref long sizeRead, int sizeOfBucketsInThisCase)
    {
        if (numberOfAddressesUsed != numberOfAddressesRead || numberOfAddressesRead % sizeOfBucketsInThisCase != 0)
        {
            return false;
        }

        idx = 0;
        var dimensionToRead = (int)Math.Min(sizeOfBucketsInThisCase, dimension - numberOfAddressesRead);

        dataGroupTableArray.CreateSetOfNonzeroAddresses(setOfAddresses, ref _sinFileStream, dataGroupTable, dimensionToRead,
                                                        out sizeRead);

        if (sizeRead <= 0)
        {
            throw new ApplicationException("SinModelFileAdministrator.GetNonzeroPositions -- Empty address set - cannot happen error.");
        }

        numberOfAddressesRead += dimensionToRead;

        return true;
    }

    /// <summary>
    /// Same refill rule as GetNonzeroPositions, but it uses the base SizeOfBuckets and keeps its
    /// state in bucketIndexData. It fills the buffer through CreateSetOfAddresses, and
    /// CreateBucketUpdate skips non-positive entries. The read count grows by the requested
    /// dimension, not by sizeRead.
    /// </summary>
    private void GetPositions(IDataGroupTable dataGroupTable, ICreateBucketIndexData bucketIndexData, long numberOfWordsToRead)
    {
        if (bucketIndexData.NumberOfAddressesUsed != bucketIndexData.NumberOfAddressesRead ||
            bucketIndexData.NumberOfAddressesRead % SizeOfBuckets != 0)
        {
            return;
        }

        bucketIndexData.Idx = 0;
        var dimensionToRead = (int)Math.Min(SizeOfBuckets, numberOfWordsToRead - bucketIndexData.NumberOfAddressesRead);

        long sizeRead = 0;

        bucketIndexData.DataGroupTableArray.CreateSetOfAddresses(bucketIndexData.SetOfAddresses, ref _sinFileStream, dataGroupTable, dimensionToRead, out sizeRead);

        if (sizeRead <= 0)
        {
            throw new ApplicationException("SinModelFileAdministrator.GetPositions -- Empty address set - cannot happen error.");
        }

        bucketIndexData.NumberOfAddressesRead += dimensionToRead;
    }

    /// <summary>
    /// Builds the index key from only as many indices as the type uses, then stores the position
    /// under it. The first entry of a bucket records its start index. When the count reaches
    /// GlobalConfiguration.SizeOfBuckets the bucket is written and the count drops to 0, so the
    /// next entry opens a new bucket. With a size of 100, entry 100 closes the bucket and entry 101
    /// becomes the next start.
    /// </summary>
    private static void UpdateBuckets(SifIndexType sifIndexType, ISifBucketFileAdministrator bucketFileAdm,
                                      ref ISifIndex firstIndexInBucket, out ISifIndex lastIndexInBucket,
                                      ref int numberOfEntriesInCurrentBucket, long position, int firstIndex,
                                      int secndIndex, int thirdIndex)
    {
        switch (sifIndexType)
        {
        case SifIndexType.OneIndex:
            lastIndexInBucket = SifIndexFactory.Create(firstIndex);
            break;
        case SifIndexType.TwoIndex:
            lastIndexInBucket = SifIndexFactory.Create(firstIndex, secndIndex);
            break;
        case SifIndexType.ThreeIndex:
            lastIndexInBucket = SifIndexFactory.Create(firstIndex, secndIndex, thirdIndex);
            break;
        default:
            throw new NotImplementedException("SinModelFileAdministrator.UpdateBuckets -- Unknown SifIndexType = " + sifIndexType);
        }

        bucketFileAdm.StoreBucketInformation(lastIndexInBucket, position);
        numberOfEntriesInCurrentBucket += 1;

        switch (numberOfEntriesInCurrentBucket)
        {
        case 1:
            firstIndexInBucket = lastIndexInBucket;
            numberOfEntriesInCurrentBucket = 1;
            break;
        case var _ when numberOfEntriesInCurrentBucket == GlobalConfiguration.SizeOfBuckets:
            bucketFileAdm.CreateBucket(firstIndexInBucket, lastIndexInBucket, numberOfEntriesInCurrentBucket);
            numberOfEntriesInCurrentBucket = 0;
            break;
        }
    }

    /// <summary>
    /// Same bucket rule as the overload above, with the counters and first/last indices kept on
    /// bucketIndexData instead of ref parameters.
    /// </summary>
    private static void UpdateBuckets(SifIndexType sifIndexType, ICreateBucketIndexData bucketIndexData, long position, int firstIndex,
                                      int secndIndex, int thirdIndex)
    {
        switch (sifIndexType)
        {
        case SifIndexType.OneIndex:
            bucketIndexData.LastIndexInBucket = SifIndexFactory.Create(firstIndex);
            break;
        case SifIndexType.TwoIndex:
            bucketIndexData.LastIndexInBucket = SifIndexFactory.Create(firstIndex, secndIndex);
            break;
        case SifIndexType.ThreeIndex:
            bucketIndexData.LastIndexInBucket = SifIndexFactory.Create(firstIndex, secndIndex, thirdIndex);
            break;
        default:
            throw new NotImplementedException("SinModelFileAdministrator.UpdateBuckets -- Unknown SifIndexType = " + sifIndexType);
        }

        bucketIndexData.BucketFileAdm.StoreBucketInformation(bucketIndexData.LastIndexInBucket, position);
        bucketIndexData.NumberOfEntriesInCurrentBucket += 1;

        switch (bucketIndexData.NumberOfEntriesInCurrentBucket)
        {
        case 1:
            bucketIndexData.FirstIndexInBucket = bucketIndexData.LastIndexInBucket;
            bucketIndexData.NumberOfEntriesInCurrentBucket = 1;
            break;
        case var _ when bucketIndexData.NumberOfEntriesInCurrentBucket == GlobalConfiguration.SizeOfBuckets:
            bucketIndexData.BucketFileAdm.CreateBucket(bucketIndexData.FirstIndexInBucket, bucketIndexData.LastIndexInBucket,
                                                       bucketIndexData.NumberOfEntriesInCurrentBucket);
            bucketIndexData.NumberOfEntriesInCurrentBucket = 0;
            break;
        }
    }

    /// <summary>
    /// Only IDENT is checked before registration; all other names are added to the lookup directly.
    /// If any IDENT card has one data word or fewer, -3 is returned. The length check guarantees
    /// Data[1] exists in the next test. There, a value above 1 in any card returns 1, for example a
    /// card {x, 2}. In both early returns IDENT is not registered.
    /// </summary>
    private int AddDataTypeNonIndexed(string name, IDataGroupTable dataGroupTable, SifIndexType sifIndexType)
    {
        if (name == "IDENT")
        {
            var listOfPositions = GetListOfPositions(dataGroupTable, out var _, out var _, out var _);
            var listOfSifCards = _backingStorageSin.GetDataListOfPositions(dataGroupTable, listOfPositions);

            var noFtabDefinition = true;

            foreach (var item in listOfSifCards.Where(sifCard => sifCard.Data.Length <= 1))
            {
                noFtabDefinition = false;
            }

            if (noFtabDefinition)
            {
                if (listOfSifCards.Any(dataGroup => (int)dataGroup.Data[1] > 1))
                {
                    return 1; // More than one PTAB definition exists. Ignor the rest of the sin file.
                }
            }
            else
            {
                return -3;    // Ptab file make no sense to extract - since FTAB definition not found - Error -3
            }
        }

        BucketIndexAdministration.AddToLookUp(name, dataGroupTable);
        return 0;
    }


    /// <summary>
    /// Uses a fresh table array on each call, so positions are read from the stream again rather
    /// than cached. It uses the plain word count, while bucket building uses the allocated one.
    /// </summary>
    private List<long> GetListOfPositions(IDataGroupTable dataGroupTable, out long idx1, out long idx2, out long idx3)
    {
        var numberOfWords = StaticHelper.GetNumberOfWordsToRead(dataGroupTable, out idx1, out idx2, out idx3);

        return DataGroupTableArrayFactory.Create().CreateFullIndexSetOfAddresses(ref _sinFileStream, dataGroupTable,
                                                                                 numberOfWords);
    }

    /// <summary>
    /// Locks on the instance so concurrent calls close things only once. Every bucket in ModelData
    /// is closed first, then the backing storage, then the stream, so the stream stays open while
    /// the objects built on it are closed. The null checks cover a model that was never created.
    /// </summary>
    public void Dispose()
    {
        lock (this)
        {
            if (!_isNotClosed)
            {
                return;
            }

            _isNotClosed = false;

            foreach (var (_, bucket) in ModelData)
            {
                bucket.Close();
            }

            _backingStorageSin?.Close();
            _sinFileStream?.Dispose();
        }
    }
}
