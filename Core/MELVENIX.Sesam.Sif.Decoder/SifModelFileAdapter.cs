/*
 * Answers per-card reads of a SIF model file by upper-casing and trimming each card name, finding
 * its table in the bucket index, and passing the request with that table's index type to the model
 * file administrator. The bucket index administrator is created in the constructor and shared with
 * the model file administrator, so lookups here see the same tables that the administrator reads
 * from. CreateModel must run to load the file; it also builds Hierarchy. Full reads, block reads
 * and cursor resets work on the same per-card read position, and _lastBlockReturned tracks where
 * block reading has ended. Dispose closes the administrator and the model reader once.
 */
using MELVENIX.Sesam.SifApi.Core;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;
using MELVENIX.Sesam.SifApi.DataTypes;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;


namespace MELVENIX.Sesam.Sif.Decoder
{
    /// <summary>
    /// Unknown card names never throw in the read methods; they give zero, an empty array, an empty
    /// list or false.
    /// </summary>
    public class SifModelFileAdapter : ISuperElementDataReader
    {
        /// <summary>
        /// Passed to the model file administrator as its Ihref value.
        /// </summary>
        private const int Ihref = 1;
        private readonly FileInfo _modelFileInfo;
        private readonly SifFileType _modelFileType;
        private readonly ISifModelFileAdministrator _modelFileAdministrator;
        private readonly IBucketIndexAdministrator _bucketIndexAdministration;
        private readonly string _backingStorageFolder;
        /// <summary>
        /// Stays null until CreateModel runs; it is kept so that Dispose can close it.
        /// </summary>
        private ISifModelReader _sifModelReader;
        private bool _isNotClosed;
        /// <summary>
        /// Cards whose last block, the one that came with noMoreData, ReadAllBlock has returned.
        /// </summary>
        private readonly HashSet<string> _lastBlockReturned = new HashSet<string>();
        /// <summary>
        /// Stays null unless CreateModel succeeds, the file has HIERARCH records and building them
        /// does not throw InvalidOperationException.
        /// </summary>
        public ISuperElementHierarchy Hierarchy { get; private set; }

        public SifModelFileAdapter(string userFolder, FileInfo modelFileInfo, bool processSelectedDataTypes, SifFileType modelFileType = SifFileType.InputSifFile)
        {
            _isNotClosed = true;
            // Dispose removes this folder only when it is empty.
            _backingStorageFolder = Path.Combine(
                userFolder,
                "BackingData");

            _modelFileInfo = modelFileInfo;
            _modelFileType = modelFileType;

            // The index is keyed by the file name only, without its folder, together with
            // userFolder.
            _bucketIndexAdministration = BucketIndexAdministratorFactory.Create(modelFileInfo.Name, userFolder, false);

            var userDataTypes = UserDataTypesFactory.Create(userFolder, processSelectedDataTypes);

            // Gets the same bucket index administrator that this class uses for its lookups.
            _modelFileAdministrator = SifModelFileAdministratorFactory.Create(
                    userFolder,
                    userDataTypes,
                    _bucketIndexAdministration,
                    Ihref,
                    _modelFileType,
                    GlobalConfiguration.MaxNumberOfSetsInBuffer);
        }

        /// <summary>
        /// Obsolete interface. New code should use Dispose()
        /// </summary>
        public void Close()
        {
            Dispose();
        }

        public long GetCount(string cardName)
        {
            string cardNameUpper = cardName.ToUpperInvariant().Trim();
            // Card names are upper-cased and trimmed; an unknown card gives zero instead of
            // throwing.
            if (_bucketIndexAdministration.GetTableLookUp(cardNameUpper, out IDataTypeTableLookUp<int> tableLookUp))
            {
                return tableLookUp.Count;
            }
            return 0;
        }

        public double[] ReadExt(string cardName, long[] id)
        {
            string cardNameUpper = cardName.ToUpperInvariant().Trim();
            if (_bucketIndexAdministration.GetTableLookUp(cardNameUpper, out IDataTypeTableLookUp<int> tableLookUp))
            {
                // The index type comes from the card's table, so the administrator reads the id
                // array with the right number of indices.
                var val = _modelFileAdministrator.ReadExt(cardNameUpper, id, tableLookUp.IndexType);
                if (val is not null)
                {
                    return val;
                }
            }
            // An unknown card, or a null read, gives an empty array.
            return new double[] { };
        }

        public long[] GetTabDimensions(string cardName)
        {
            string cardNameUpper = cardName.ToUpperInvariant().Trim();
            if (_bucketIndexAdministration.GetTableLookUp(cardNameUpper, out IDataTypeTableLookUp<int> tableLookUp))
            {
                // Negative index bounds are reported as 0.
                long firstIndex = tableLookUp.FirstIndex > 0 ? tableLookUp.FirstIndex : 0L;
                // For example, a FirstIndex of -1 and a SecndIndex of 10 give 0 and 10.
                long secndIndex = tableLookUp.SecndIndex > 0 ? tableLookUp.SecndIndex : 0L;
                long thirdIndex = tableLookUp.ThirdIndex > 0 ? tableLookUp.ThirdIndex : 0L;

                // The length of the result follows the index type; for example, DoubleIndex with
                // indices 4 and 10 returns [4, 10] and leaves out the third index.
                switch (tableLookUp.IndexType)
                {
                    case SifIndexType.SingleIndex:
                        return [firstIndex];
                    case SifIndexType.DoubleIndex:
                        return [firstIndex, secndIndex];
                    case SifIndexType.TreebleIndex:
                        return [firstIndex, secndIndex, thirdIndex];
                }
            }
            // An unknown card, or an unrecognised index type, gives an empty array.
            return [];
        }

        public bool ReadText(string cardName, long[] id, out string text)
        {
            string cardNameUpper = cardName.ToUpperInvariant().Trim();
            // Only basic text and TD text types are read; any other name gives false with empty
            // text.
            if (CoreDefinitions.IsSifBasicTextDataType(cardNameUpper) || CoreDefinitions.IsSifTdTextDataType(cardNameUpper))
            {
                if (_bucketIndexAdministration.GetTableLookUp(cardNameUpper, out IDataTypeTableLookUp<int> tableLookUp))
                {
                    // If the card passes the type check but has no table, execution falls through
                    // and the call returns false with empty text.
                    return _modelFileAdministrator.ReadText(cardNameUpper, id, tableLookUp.IndexType, out text);
                }
            }

            text = string.Empty;
            return false;
        }

        public List<ISifData> ReadText(string cardName, long[] id)
        {
            string cardNameUpper = cardName.ToUpperInvariant().Trim();
            if (CoreDefinitions.IsSifBasicTextDataType(cardNameUpper) || CoreDefinitions.IsSifTdTextDataType(cardNameUpper))
            {
                if (_bucketIndexAdministration.GetTableLookUp(cardNameUpper, out IDataTypeTableLookUp<int> tableLookUp))
                {
                    // Returns the administrator's records for the id without a null check, unlike
                    // the paged ReadAll.
                    return _modelFileAdministrator.ReadText(cardNameUpper, id);
                }
            }
            return new List<ISifData>();
        }

        public void SetFirstTimeReadAll(string cardName)
        {
            string cardNameUpper = cardName.ToUpperInvariant().Trim();
            // Clearing the flag even for an unknown card means the next ReadAllBlock does not
            // return the closing empty list from an earlier run.
            _lastBlockReturned.Remove(cardNameUpper);
            if (_bucketIndexAdministration.GetTableLookUp(cardNameUpper, out IDataTypeTableLookUp<int> _))
            {
                _modelFileAdministrator.SetFirstTimeReadAll(cardNameUpper);
            }
        }

        public List<ISifData> ReadAll(string cardName, long blockSize, out bool noMoreData)
        {
            string cardNameUpper = cardName.ToUpperInvariant().Trim();
            // Starting with true makes an unknown card end any paging loop after one empty block.
            noMoreData = true;
            List<ISifData> list;
            if (_bucketIndexAdministration.GetTableLookUp(cardNameUpper, out IDataTypeTableLookUp<int> tableLookUp))
            {
                list = _modelFileAdministrator.ReadAll(cardNameUpper, tableLookUp.IndexType, blockSize, out noMoreData);
            }
            else
            {
                list = new List<ISifData>();
            }
            // The administrator may return null, and callers always get a list back.
            if (list is not null)
            {
                return list;
            }
            return new List<ISifData>();
        }

        /// <summary>
        /// Restarts from the first record and reads block by block until noMoreData is set, then
        /// returns all the records at once.
        /// </summary>
        public List<ISifData> ReadAll(string name, long blockSize = 10_000)
        {
            // Resets the cursor and clears the last-block flag, so any block reading already under
            // way on this card starts over.
            SetFirstTimeReadAll(name);
            List<ISifData> listOfData = new List<ISifData>();
            List<ISifData> cardBlock;
            bool noMoreData;
            // The do-while reads at least one block, so a card whose first block already sets
            // noMoreData still has its records added.
            do
            {
                cardBlock = ReadAll(name, blockSize, out noMoreData);
                listOfData.AddRange(cardBlock);
            }
            while (!noMoreData);
            return listOfData;
        }

        public List<ISifData> ReadData(string cardName, long[] id)
        {
            string cardNameUpper = cardName.ToUpperInvariant().Trim();
            if (_bucketIndexAdministration.GetTableLookUp(cardNameUpper, out IDataTypeTableLookUp<int> tableLookUp))
            {
                // Returns the records for one id; an unknown card gives an empty list.
                return _modelFileAdministrator.ReadCard(cardNameUpper, id, tableLookUp.IndexType);
            }

            return new List<ISifData>();
        }

        public SortedDictionary<string, ITableOfContents<int>> GetToc()
        {
            // The entries are sorted by card name, so WriteToc lists cards in that order.
            var toc = new SortedDictionary<string, ITableOfContents<int>>();
            foreach (var item in _bucketIndexAdministration.TableLookUp)
            {
                toc.Add(item.Key, item.Value);
            }
            return toc;
        }

        public int CreateModel()
        {
            // Loads with oldPtab set to false.
            return CreateModel(false);
        }

        public int CreateModel(bool oldPtab)
        {
            // The reader is made from the model file and type given to the constructor.
            _sifModelReader = SifModelReaderFactory.Create(_modelFileInfo, _modelFileType);
            int error = _modelFileAdministrator.CreateModel(_sifModelReader, oldPtab);
            // The hierarchy is built only when loading succeeded, with a return code of 0.
            if (error == 0)
                BuildHierarchyIfPresent();

            return error;
        }

        private void BuildHierarchyIfPresent()
        {
            // A model without HIERARCH records leaves Hierarchy unset.
            if (GetCount(CoreDefinitions.NAMEHIERARCH) == 0)
                return;

            // ReadAll resets each card's cursor before it reads, so earlier partial reads of these
            // cards do not skip records.
            var hierarchData = ReadAll(CoreDefinitions.NAMEHIERARCH, 10_000);
            var hsuptranData = ReadAll(CoreDefinitions.NAMEHSUPTRAN, 10_000);
            // The read cursors are reset so that later callers of ReadAll start from the first
            // record.
            SetFirstTimeReadAll(CoreDefinitions.NAMEHIERARCH);
            SetFirstTimeReadAll(CoreDefinitions.NAMEHSUPTRAN);

            try
            {
                // Exceptions other than InvalidOperationException pass out of CreateModel to its
                // caller.
                Hierarchy = SuperElementHierarchyBuilder.Build(hierarchData, hsuptranData);
            }
            catch (InvalidOperationException)
            {
                // Hierarchy is left null
            }
        }

        public void WriteToc(StreamWriter logFile)
        {
            // Writes one line per card, framed by begin and end marker lines.
            logFile.WriteLine("Beg TableOfContents");
            var toc = GetToc();
            foreach (var item in toc)
            {
                logFile.Write("   Data type: " + item.Key);
                logFile.Write(", Count: " + item.Value.Count.ToString());
                logFile.Write(", First Index: " + item.Value.FirstIndex.ToString());
                logFile.Write(", Second Index: " + item.Value.SecndIndex.ToString());
                logFile.Write(", Third Index: " + item.Value.ThirdIndex.ToString());
                logFile.Write(", Index type: " + item.Value.IndexType.ToString());
                logFile.Write(", Data type definition code: " + item.Value.DataTypeDefinitionCode.ToString());
                logFile.WriteLine(", Index repeat code: " + item.Value.IndexRepeatCode.ToString());
            }
            logFile.WriteLine("End TableOfContents");
        }

        /// <summary>
        /// Callers loop until they get an empty list. For a card with two blocks, the first call
        /// gives block one, the second gives block two and sets the flag, and the third gives an
        /// empty list and clears the flag.
        /// </summary>
        public List<ISifData> ReadAllBlock(string name, long blocksize)
        {
            List<ISifData> cardBlock;
            bool noMoreData;
            string cardNameUpper = name.ToUpperInvariant().Trim();

            // The call after a last block that held records gives the empty list that ends the
            // caller's loop.
            if (_lastBlockReturned.Remove(cardNameUpper))
            {
                return new List<ISifData>();
            }

            // An empty final block is returned as it is, with no flag set, since it already ends
            // the loop.
            cardBlock = ReadAll(name, blocksize, out noMoreData);
            // A final block that holds records, such as the one block of a card without index, is
            // returned with them.
            if (noMoreData && cardBlock.Count > 0)
            {
                _lastBlockReturned.Add(cardNameUpper);
            }

            return cardBlock;
        }

        public List<double[]> ReadAllAsDoubleArrayBlock(string name, long blocksize)
        {
            // Uses the same end-of-data rule as ReadAllBlock, so an empty list marks the end here
            // too.
            List<ISifData> cardBlock = ReadAllBlock(name, blocksize);

            var cardValues = new List<double[]>(cardBlock.Count);
            foreach (var card in cardBlock)
            {
                // Each record's Data array is added to the result as it is.
                cardValues.Add(card.Data);
            }

            return cardValues;
        }

        public void Dispose()
        {
            // _isNotClosed makes a second Dispose do nothing.
            lock (this)
            {
                if (_isNotClosed)
                { //Faults may occur when the cleanup is called several times
                    _isNotClosed = false;
                    // The administrator is closed before the model reader; the null checks cover a
                    // reader that CreateModel never created.
                    _modelFileAdministrator?.Close();
                    _sifModelReader?.Close();

                    // A backing folder that still holds files or subfolders is left in place.
                    if (Directory.Exists(_backingStorageFolder) && !Directory.EnumerateFileSystemEntries(_backingStorageFolder).Any())
                    {
                        Directory.Delete(_backingStorageFolder);
                    }
                }
            }
        }
    }
}
