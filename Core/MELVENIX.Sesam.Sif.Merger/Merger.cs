/*
 * Merges two SIF data files into one output file, using rules for each file that say which data
 * types to take and how to combine them. The constructor opens a reader for each file. Merge first
 * builds a merged table of contents keyed by each type's merge order, recording which input file
 * numbers supply each type and the first-index offset each later file must apply. It then creates
 * the output tables from that table and copies the data: the first file without conditions, and
 * each later file through handlers that shift indices. Close releases the readers and writer once
 * and removes the temporary folder if it is empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;
using MELVENIX.Sesam.SifApi.IO;
using MELVENIX.Sesam.SifApi.Merger;

namespace MELVENIX.Sesam.Sif.Merger;

public class Merger : IMerger, IDisposable
{
    /// <summary>
    /// Codes for each file, reported in GetDiagnostic when at least one input file is missing.
    /// </summary>
    private enum Diagnostic
    {
        FileNotFound = -1,
        Ok = 0,
    }

    /// <summary>
    /// Readers and rules for the second and later files. Their position gives merge file numbers 2,
    /// 3 and so on in both ConstructMergedTableOfContents and Merge, so both loops must walk the
    /// list in the same order.
    /// </summary>
    private readonly List<KeyValuePair<IMergerRules, ISifDataReader>> _listOfModels = [];

    /// <summary>
    /// Reader and rules for merge file number 1. This stays the default pair, with a null reader,
    /// when either input is missing, and Close allows for that.
    /// </summary>
    private readonly KeyValuePair<IMergerRules, ISifDataReader> _firstModel;

    private readonly FileInfo _infoM;

    /// <summary>
    /// The "tmp" subfolder under the output folder; Close deletes it only when it is empty.
    /// </summary>
    private readonly string _backingStorageFolder;

    /// <summary>
    /// Merged table of contents keyed by merge order, so every pass over it visits the types in
    /// that order. It is null until Merge runs.
    /// </summary>
    private SortedDictionary<int, IDataTypeTableLookUp<int>> _sortedMergeToc;

    private ISifDataWriter _sinWriter;

    /// <summary>
    /// Guards Close so the readers and writer are closed only once.
    /// </summary>
    private bool _isNotClosed;

    public Merger(
        string outputFolder,
        FileInfo file1,
        IMergerRules rulesFile1,
        FileInfo file2,
        IMergerRules rulesFile2,
        FileInfo infoM
    )
    {
        _isNotClosed = true;

        _backingStorageFolder = Path.Combine(outputFolder, "tmp");

        // Readers are created only when both files exist. Otherwise the object holds just the
        // diagnostic pair, and Merge would fail on the null first reader.
        if (file1.Exists && file2.Exists)
        {
            // Create readers for the 2 files
            var model1 = SesamDataFactory.CreateReader(file1.FullName);
            var model2 = SesamDataFactory.CreateReader(file2.FullName);
            // Holds CreateModel's return for file1, then file2, in the same layout as the
            // not-found case below.
            GetDiagnostic = new KeyValuePair<int, int>(model1.CreateModel(), model2.CreateModel());

            // The first file is kept apart from the list because Merge copies it without rules.
            _firstModel = new KeyValuePair<IMergerRules, ISifDataReader>(rulesFile1, model1);
            _listOfModels.Add(new KeyValuePair<IMergerRules, ISifDataReader>(rulesFile2, model2));
            _infoM = infoM;
            MergedFilePathAndName = infoM.FullName;
            return;
        }

        // Each missing file reports -1 and each existing one 0; for example, if only file2 is
        // missing the pair is (0, -1).
        GetDiagnostic = new KeyValuePair<int, int>(
            SetFileNotFoundDiagnostic(file1),
            SetFileNotFoundDiagnostic(file2)
        );
    }

    /// <summary>
    /// The order matters: the merged table must exist before the writer's tables are created from
    /// it, and the first file's data is written before the later files' shifted data. Always
    /// returns 0.
    /// </summary>
    public int Merge()
    {
        // This method decides which data should be moved to the Sin file based on rules
        ConstructMergedTableOfContents();

        InitializeTheMergedModel();

        // First move everything from the first model regardless of rules and conditions because it is first
        var mergeFileNumber = 1;
        AddDataToTheSinFile(mergeFileNumber, _firstModel, moveAll: true);

        foreach (var kvpModel in _listOfModels)
        {
            // Numbers 2, 3 and so on must match those given in ConstructMergedTableOfContents,
            // because the handlers look up index offsets by them.
            mergeFileNumber++;
            // Then move all other data but if some data is alreadey on sin file then use rules as base for comparisson or merge
            AddDataToTheSinFile(mergeFileNumber, kvpModel);
        }

        return 0;
    }

    public string MergedFilePathAndName { get; set; }

    public List<IDataTypeTableLookUp<int>> GetMergedTableOfContents
    {
        // Entries come out in merge order. Before Merge the dictionary is null and the Select call
        // throws.
        get { return _sortedMergeToc.Select(kvp => kvp.Value).ToList(); }
    }

    public KeyValuePair<int, int> GetDiagnostic { get; }

    public void Close()
    {
        // Locking on the instance and clearing the flag inside the lock make repeated or
        // concurrent calls close each resource only once.
        lock (this)
        {
            if (_isNotClosed)
            {
                _isNotClosed = false;
                // Null-conditional because the first reader is never created when an input file
                // was missing.
                _firstModel.Value?.Close();
                foreach (var kvpModel in _listOfModels)
                {
                    kvpModel.Value.Close();
                }

                _sinWriter?.Close();

                // Delete the backing store folder
                if (Directory.Exists(_backingStorageFolder))
                {
                    // Make sure the backing folder is empty.
                    if (!Directory.EnumerateFileSystemEntries(_backingStorageFolder).Any())
                    {
                        Directory.Delete(_backingStorageFolder);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Walks the merged table in merge order and moves a type only when that entry lists this file
    /// number and the file's own table of contents has the type by name. With moveAll false, file
    /// number 1 moves nothing, so the first file must be passed with moveAll true.
    /// </summary>
    private void AddDataToTheSinFile(
        int mergeFileNumber,
        KeyValuePair<IMergerRules, ISifDataReader> rulesAndModel,
        bool moveAll = false
    )
    {
        // Move the data from the rulesAndModel to the sin file
        foreach (var kvpToC in _sortedMergeToc)
        {
            if (
                kvpToC.Value.HasThisMergeFileNumber(mergeFileNumber)
                && rulesAndModel.Value.GetToc().TryGetValue(kvpToC.Value.Name, out var tableLookUp)
            )
            {
                if (moveAll)
                {
                    SwitchOverDataTypesAndMove(
                        mergeFileNumber,
                        rulesAndModel,
                        kvpToC,
                        tableLookUp as IDataTypeTableLookUp<int>,
                        false
                    );
                }
                else
                {
                    if (mergeFileNumber > 1)
                    {
                        SwitchOverDataTypesAndMove(
                            mergeFileNumber,
                            rulesAndModel,
                            kvpToC,
                            tableLookUp as IDataTypeTableLookUp<int>,
                            true
                        );
                    }
                }
            }
        }
    }

    /// <summary>
    /// Writes text cards of load or result types from a later file, with the index shifted by that
    /// file's first-index increment. An increment of -1 drops the card, and text cards of any other
    /// type are also not written.
    /// </summary>
    private void TdTextHandler(
        int mergeFileNumber,
        KeyValuePair<int, IDataTypeTableLookUp<int>> kvpToC,
        IDataTypeTableLookUp<int> tableLookUp,
        ISifData iSifCard
    )
    {
        var firstIndexIncrement = kvpToC.Value.GetFirstIndexIncrement(mergeFileNumber);
        if (firstIndexIncrement > -1)
        {
            // For example, an increment of 100 turns text index 3 into 103.
            iSifCard.Data[1] += firstIndexIncrement;
            if (CoreDefinitions.IsSifLoadDataType(tableLookUp.Name))
            {
                _sinWriter.WriteText(tableLookUp.Name, (int)iSifCard.Data[1], iSifCard.TextList);
            }
            else if (CoreDefinitions.IsSifResultDataType(tableLookUp.Name))
            {
                _sinWriter.WriteText(tableLookUp.Name, (int)iSifCard.Data[1], iSifCard.TextList);
            }
        }
    }

    /// <summary>
    /// Routes a later file's data card by category. Load and result cards get their indices
    /// shifted, result definitions pass through unchanged, and any other type, model data included,
    /// is not written.
    /// </summary>
    private void DataHandler(
        int mergeFileNumber,
        KeyValuePair<int, IDataTypeTableLookUp<int>> kvpToC,
        IDataTypeTableLookUp<int> tableLookUp,
        ISifData iSifCard
    )
    {
        if (CoreDefinitions.IsSifLoadDataType(tableLookUp.Name))
        {
            LoadDataHandler(mergeFileNumber, kvpToC, tableLookUp, iSifCard);
        }
        else if (CoreDefinitions.IsSifResultDataType(tableLookUp.Name))
        {
            ResultDataHandler(mergeFileNumber, kvpToC, tableLookUp, iSifCard);
        }
        else if (
            CoreDefinitions.IsSifResultDefinitionDataType(tableLookUp.Name)
            // Only write definitions if there is one representation in the set, otherwise it would create a resdef for every copy in merge
            && (
                kvpToC.Value.MergeFileNumbers.Count == 1
                && kvpToC.Value.MergeFileNumbers.Contains(mergeFileNumber)
            )
        )
        {
            // When two files supply a definition, this path writes neither copy; the first file's
            // copy was already written in the unconditional pass.
            _sinWriter.Write(tableLookUp.Name, iSifCard.Data, false);
        }
    }

    /// <summary>
    /// Shifts a load card's first index (Data[1]) by the file's increment and writes the card; an
    /// increment of -1 drops it.
    /// </summary>
    private void LoadDataHandler(
        int mergeFileNumber,
        KeyValuePair<int, IDataTypeTableLookUp<int>> kvpToC,
        IDataTypeTableLookUp<int> tableLookUp,
        ISifData iSifCard
    )
    {
        var firstIndexIncrement = kvpToC.Value.GetFirstIndexIncrement(mergeFileNumber);
        if (firstIndexIncrement > -1)
        {
            iSifCard.Data[1] += firstIndexIncrement;
            _sinWriter.Write(tableLookUp.Name, iSifCard.Data, false);
        }
    }

    /// <summary>
    /// Applies the file's increment to result cards in a way that depends on the type; an increment
    /// of -1 drops the card.
    /// </summary>
    private void ResultDataHandler(
        int mergeFileNumber,
        KeyValuePair<int, IDataTypeTableLookUp<int>> kvpToC,
        IDataTypeTableLookUp<int> tableLookUp,
        ISifData iSifCard
    )
    {
        // First see if we need to add firstIndexIncrement
        var firstIndexIncrement = kvpToC.Value.GetFirstIndexIncrement(mergeFileNumber);
        if (firstIndexIncrement > -1)
        {
            // PadRight(8) lets names shorter than eight characters match the eight-character case
            // labels.
            switch (tableLookUp.Name.PadRight(8))
            {
                // RDRESREF also has its third field set to the merge file number of the input it
                // came from.
                case "RDRESREF":
                    iSifCard.Data[1] += firstIndexIncrement;
                    iSifCard.Data[2] = mergeFileNumber;
                    _sinWriter.Write(tableLookUp.Name, iSifCard.Data, false);
                    break;

                // RBLODCMB is rebuilt through Rblodcmb so that both Ires and Llc[0] are shifted by
                // the same increment; for example, 100 turns Ires 2 and Llc[0] 5 into 102 and 105.
                case "RBLODCMB":
                    Rblodcmb rblodcmb = new(iSifCard.Data);
                    rblodcmb.Ires += firstIndexIncrement;
                    rblodcmb.Llc[0] += firstIndexIncrement;
                    _sinWriter.Write(tableLookUp.Name, rblodcmb.GetLfData(), false);
                    break;

                default:
                    iSifCard.Data[1] += firstIndexIncrement;
                    _sinWriter.Write(tableLookUp.Name, iSifCard.Data, false);
                    break;
            }
        }
    }

    /// <summary>
    /// Reads the type in batches of 10000 cards and passes each batch to MoveData. For example, a
    /// count of 25000 gives loops 2 and rest 5000: two reads of 10000, then one of 5000. A count of
    /// 0 reads nothing.
    /// </summary>
    private void SwitchOverDataTypesAndMove(
        int mergeFileNumber,
        KeyValuePair<IMergerRules, ISifDataReader> rulesAndModel,
        KeyValuePair<int, IDataTypeTableLookUp<int>> kvpToC,
        IDataTypeTableLookUp<int> tableLookUp,
        bool conditionalMove
    )
    {
        var loops = tableLookUp.Count / 10000;
        var rest = tableLookUp.Count % 10000;

        if (loops > 0 || rest > 0)
        {
            // Prepare data read
            rulesAndModel.Value.SetFirstTimeReadAll(tableLookUp.Name);

            if (loops > 0)
            {
                for (var l = 0; l < loops; l++)
                {
                    // Read a batch of data
                    var listOfSifCard = rulesAndModel.Value.ReadAll(tableLookUp.Name, 10000, out var _);
                    MoveData(mergeFileNumber, kvpToC, tableLookUp, listOfSifCard, conditionalMove);
                }
            }

            if (rest > 0)
            {
                // Read the remaining batch of data
                var listOfSifCard = rulesAndModel.Value.ReadAll(tableLookUp.Name, rest, out var _);
                MoveData(mergeFileNumber, kvpToC, tableLookUp, listOfSifCard, conditionalMove);
            }
        }
    }

    /// <summary>
    /// Writes one batch. Unconditional moves copy data and TD text with their indices unchanged.
    /// Conditional moves send TD text and data through the handlers, which add the file's increment
    /// and filter by type.
    /// </summary>
    private void MoveData(
        int mergeFileNumber,
        KeyValuePair<int, IDataTypeTableLookUp<int>> kvpToC,
        IDataTypeTableLookUp<int> tableLookUp,
        List<ISifData> listOfISifCard,
        bool conditionalMove
    )
    {
        if (conditionalMove)
        {
            foreach (var iSifCard in listOfISifCard)
            {
                if (CoreDefinitions.IsSifBasicTextDataType(tableLookUp.Name))
                {
                    _sinWriter.WriteText(tableLookUp.Name, listOfISifCard.Count, iSifCard.TextList);
                }
                else if (CoreDefinitions.IsSifTdTextDataType(tableLookUp.Name))
                {
                    TdTextHandler(mergeFileNumber, kvpToC, tableLookUp, iSifCard);
                }
                else
                {
                    DataHandler(mergeFileNumber, kvpToC, tableLookUp, iSifCard);
                }
            }
        }
        else
        {
            foreach (var iSifCard in listOfISifCard)
            {
                if (CoreDefinitions.IsSifBasicTextDataType(tableLookUp.Name))
                {
                    _sinWriter.WriteText(tableLookUp.Name, listOfISifCard.Count, iSifCard.TextList);
                }
                else if (CoreDefinitions.IsSifTdTextDataType(tableLookUp.Name))
                {
                    _sinWriter.WriteText(tableLookUp.Name, (int)iSifCard.Data[1], iSifCard.TextList);
                }
                else
                {
                    _sinWriter.Write(tableLookUp.Name, iSifCard.Data, false);
                }
            }
        }
    }

    /// <summary>
    /// Builds _sortedMergeToc from the types the first file handles, then folds in each later file.
    /// A type already present gets this file number registered and is combined using the later
    /// file's rule: Add, Override (with a second-index update for load types with two indices),
    /// Compare, or Merge for basic text. A type not yet present is added as a new entry with its
    /// index offset.
    /// </summary>
    private void ConstructMergedTableOfContents()
    {
        // Index 1 is implicit for first merge
        var mergeFileNumber = 1;
        _sortedMergeToc = GenerateTheSifMergeOrderToC(mergeFileNumber, _firstModel);

        foreach (var kvpModel in _listOfModels)
        {
            mergeFileNumber++;

            var subSortedMergeToc = GenerateTheSifMergeOrderToC(mergeFileNumber, kvpModel);

            foreach (var kvpToC in subSortedMergeToc)
            {
                if (
                    kvpModel.Key.ToHandle(kvpToC.Value.Name)
                    || (
                        CoreDefinitions.IsSifBasicTextDataType(kvpToC.Value.Name) && mergeFileNumber > 1
                    )
                )
                {
                    var key = CoreDefinitions.GetSifDataTypeMergeOrder(kvpToC.Value.Name);
                    if (_sortedMergeToc.TryGetValue(key, out var firstToc))
                    {
                        // Registering the file number here is what makes AddDataToTheSinFile move
                        // this file's data for the type later.
                        firstToc.SetMergeFileNumber(mergeFileNumber);
                        switch (kvpModel.Key.Action(kvpToC.Value.Name).Applied)
                        {
                            case Rule.Setting.Add:
                                {
                                    firstToc.Add(kvpToC.Value);
                                    break;
                                }

                            case Rule.Setting.Override:
                                {
                                    if (
                                        CoreDefinitions.IsSifLoadDataType(kvpToC.Value.Name)
                                        && CoreDefinitions.GetInfoAboutIndexInfo(kvpToC.Value.Name) == 2
                                    )
                                    {
                                        firstToc.UpdateSecondIndex(kvpToC.Value.SecndIndex);
                                    }

                                    firstToc.Merge(kvpToC.Value, 1);
                                    break;
                                }

                            case Rule.Setting.Compare:
                                {
                                    firstToc.Compare(kvpToC.Value, 1);
                                    break;
                                }

                            default:
                                {
                                    if (
                                        CoreDefinitions.IsSifBasicTextDataType(kvpToC.Value.Name)
                                        && mergeFileNumber > 1
                                    )
                                    {
                                        firstToc.Merge(kvpToC.Value, 1);
                                    }

                                    break;
                                }
                        }
                    }
                    else
                    {
                        // New types are inserted in the sorted order of the later file's table, so
                        // SetFirstToC only finds reference entries that were added before it.
                        SetFirstToC(key, mergeFileNumber, kvpToC.Value);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Creates the output writer and one table for each merged entry, sized by its three index
    /// values and count, before any data is written; it must run after the merged table is built.
    /// </summary>
    private void InitializeTheMergedModel()
    {
        _sinWriter = SesamDataFactory.CreateWriter(_infoM.FullName);
        foreach (var kvpToC in _sortedMergeToc)
        {
            _sinWriter.CreateTab(
                kvpToC.Value.Name,
                [kvpToC.Value.FirstIndex, kvpToC.Value.SecndIndex, kvpToC.Value.ThirdIndex],
                kvpToC.Value.Count
            );
        }
    }

    /// <summary>
    /// Adds a type that a later file supplies first. Load types take the increment recorded for
    /// this file on the RBLODCMB entry, and result types the one on RDRESREF. Other types are added
    /// without an increment.
    /// </summary>
    private void SetFirstToC(int mergeOrder, int mergeFileNumber, IDataTypeTableLookUp<int> firstToc)
    {
        if (CoreDefinitions.IsSifLoadDataType(firstToc.Name))
        {
            SetFirstIndexIncrement(mergeFileNumber, firstToc, "RBLODCMB");
        }
        else if (CoreDefinitions.IsSifResultDataType(firstToc.Name))
        {
            SetFirstIndexIncrement(mergeFileNumber, firstToc, "RDRESREF");
        }
        _sortedMergeToc.Add(mergeOrder, firstToc);
    }

    /// <summary>
    /// If the reference type is not in the merged table yet, no increment is set.
    /// </summary>
    private void SetFirstIndexIncrement(int mergeFileNumber, IDataTypeTableLookUp<int> firstToc, string dataType)
    {
        var key = CoreDefinitions.GetSifDataTypeMergeOrder(dataType);
        if (_sortedMergeToc.TryGetValue(key, out var toc))
        {
            var mergedFirstIndexIncrement = toc.GetFirstIndexIncrement(mergeFileNumber);
            firstToc.SetFirstIndexIncrement(1, mergedFirstIndexIncrement);
            firstToc.MergeFirst(1);
        }
    }

    /// <summary>
    /// Collects the types a file's rules handle, keyed by merge order, and tags each with the file
    /// number. For later files, basic text types are also taken when the rules skip them, but
    /// without a tag. SortedDictionary.Add throws if two names map to the same merge order.
    /// </summary>
    private static SortedDictionary<int, IDataTypeTableLookUp<int>> GenerateTheSifMergeOrderToC(
        int mergeFileNumber,
        KeyValuePair<IMergerRules, ISifDataReader> kvpModel
    )
    {
        // mergeFileNumber could be different than 1 for subsequent merge operations.

        var sortedMergeToc = new SortedDictionary<int, IDataTypeTableLookUp<int>>();

        foreach (var kvp in kvpModel.Value.GetToc())
        {
            if (kvpModel.Key.ToHandle(kvp.Key))
            {
                (kvp.Value as IDataTypeTableLookUp<int>).SetMergeFileNumber(mergeFileNumber);
                sortedMergeToc.Add(
                    CoreDefinitions.GetSifDataTypeMergeOrder(kvp.Key),
                    kvp.Value as IDataTypeTableLookUp<int>
                );
            }
            else if (CoreDefinitions.IsSifBasicTextDataType(kvp.Value.Name) && mergeFileNumber > 1)
            {
                // The BLOCK DATA text data is linked to the BLCLGDT, we do not filter these datatypes with respect to load types specific datatypes,
                // but instead hope that the firt two lines in filter does the same job (when those kpi's are non-zero).
                sortedMergeToc.Add(
                    CoreDefinitions.GetSifDataTypeMergeOrder(kvp.Key),
                    kvp.Value as IDataTypeTableLookUp<int>
                );
            }
        }

        return sortedMergeToc;
    }

    /// <summary>
    /// Maps whether a file exists to the Diagnostic code 0 or -1.
    /// </summary>
    private int SetFileNotFoundDiagnostic(FileInfo fileInfo)
    {
        return fileInfo.Exists ? (int)Diagnostic.Ok : (int)Diagnostic.FileNotFound;
    }

    /// <summary>
    /// Calls Close, so a using block releases the readers, the writer and the temporary folder.
    /// </summary>
    public void Dispose()
    {
        Close();
    }
}
