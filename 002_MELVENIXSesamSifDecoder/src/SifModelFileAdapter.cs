using MELVENIX.Sesam.SifApi.Core;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace MELVENIX.Sesam.Sif.Decoder
{
    /// <summary>
    /// <para>This class is an ISifDataReader and a simple adapter mainly used for examples and testing</para>
    /// </summary>
    public class SifModelFileAdapter : ISifDataReader
    {
        /// <summary>
        /// This constant is passed to the administrator as its Ihref argument, and is the same for
        /// every instance.
        /// </summary>
        private const int Ihref = 1;
        private readonly FileInfo _modelFileInfo;
        private readonly SifFileType _modelFileType;
        private readonly ISifModelFileAdministrator _modelFileAdministrator;
        private readonly IBucketIndexAdministrator _bucketIndexAdministration;
        private readonly string _backingStorageFolder;
        private ISifModelReader? _sifModelReader;
        private bool _isNotClosed;
        /// <summary>
        /// Cards whose last block, the one that came with noMoreData, ReadAllBlock has returned.
        /// </summary>
        private readonly HashSet<string> _lastBlockReturned = new HashSet<string>();

        public SifModelFileAdapter(string userFolder, FileInfo modelFileInfo, bool processSelectedDataTypes, SifFileType modelFileType = SifFileType.SinFile)
        {
            _isNotClosed = true;
            // Only this BackingData subfolder is removed on Dispose, and only when it is empty.
            _backingStorageFolder = Path.Combine(userFolder, "BackingData");
            _modelFileInfo = modelFileInfo;
            _modelFileType = modelFileType;
            // The bucket index is keyed by the model file name, without its path, inside the user
            // folder.
            _bucketIndexAdministration = BucketIndexAdministratorFactory.Create(modelFileInfo.Name, userFolder, false);
            var userDataTypes = UserDataTypesFactory.Create(userFolder, processSelectedDataTypes);
            _modelFileAdministrator = SifModelFileAdministratorFactory.Create(userFolder, userDataTypes, _bucketIndexAdministration, Ihref, _modelFileType, GlobalConfiguration.MaxNumberOfSetsInBuffer);
        }

        /// <summary>
        ///     <para>Close for this class simply calls the Dispose method</para>
        /// </summary>
        public void Close()
        {
            Dispose();
        }

        public long GetCount(string cardName)
        {
            // Card names are upper cased and trimmed before lookup, so "gelmnt1 " and "GELMNT1"
            // find the same table. A name that is not present gives 0.
            if (_bucketIndexAdministration.GetTableLookUp(cardName.ToUpperInvariant().Trim(), out var term))
            {
                return term.Count;
            }
            return 0;
        }

        /// <summary>
        /// <para>Can be used to read internally defined sizes of Embedded Tabular Data (ETD)</para>
        /// <para>These are that do not have a subsequent defining tab card - "ELEM", "KEYWORD" and "VERSION"</para>
        /// <para>Typing pattern "ELEM:E:value:value" will for example return  "{ 1", "3", "3 }" where</para>
        /// <para>value is not an index for this case.</para>
        /// </summary>
        public double[] ReadExt(string cardName, long[] id)
        {
            string name = cardName.ToUpperInvariant().Trim();
            if (_bucketIndexAdministration.GetTableLookUp(name, out var term))
            {
                double[]? data = _modelFileAdministrator.ReadExt(name, id, term.IndexType);
                if (data != null)
                {
                    return data;
                }
            }
            return new double[0];
        }

        /// <summary>
        /// Return the dimensions of the named tab data as an array of positive integers or an empty array.
        /// </summary>
        public long[] GetTabDimensions(string cardName)
        {
            if (_bucketIndexAdministration.GetTableLookUp(cardName.ToUpperInvariant().Trim(), out var term))
            {
                // Negative or zero index sizes are reported as 0, so every returned dimension is 0
                // or more.
                long first = term.FirstIndex > 0 ? term.FirstIndex : 0;
                long secnd = term.SecndIndex > 0 ? term.SecndIndex : 0;
                long third = term.ThirdIndex > 0 ? term.ThirdIndex : 0;
                switch (term.IndexType)
                {
                    case SifIndexType.Index:
                        return new long[] { first };
                    case SifIndexType.DoubleIndex:
                        return new long[] { first, secnd };
                    case SifIndexType.TripleIndex:
                        return new long[] { first, secnd, third };
                }
            }
            // An empty array means the card is missing or its index type is not one of the three
            // handled here.
            return new long[] { };
        }

        /// <summary>
        /// Return the text corresponding to a given id when <paramref name="cardName"/> refers to a
        /// text data type, for example "CEHEAD  ", "TDJOIN  ", "CELOAD  " or any text card for that matter.
        /// The id is given using the <paramref name="id"/> array.
        /// In addition it is possible to return the values coresponding to the string elements in the given text.
        /// In this case the out <paramref name="text"/> will contain a ",", "/" or "\" converted text in the cases
        /// that "/" or "\" was given by the user when the data was input. The text "/" or "\" was replaced by ";" in
        /// all cases so as to avoid conflicts with XML. As such this parameter can only be used if the <c>cardName</c>
        /// refers to a text data type.
        /// </summary>
        /// <param name="cardName">Name of SIF data type to read</param>
        /// <param name="id"><para>Index of data card to read followed by entry</para>
        /// <para>Eg: ["1","2"] 2nd entry of card 1 of data type. The maximum depth of the id list is 3.</para>
        /// <para>Eg: ["1","2","3"] 3rd entry on second card on the first card.</para>
        /// </param>
        /// <param name="text">The returned string</param>
        /// <returns>true if successful read.</returns>
        public bool ReadText(string cardName, long[] id, out string text)
        {
            string name = cardName.ToUpperInvariant().Trim();
            // Only basic and TD text types are read. Any other card returns false with an empty
            // text, even when it exists.
            if ((CoreDefinitions.IsSifBasicTextDataType(name) || CoreDefinitions.IsSifTdTextDataType(name)) &&
                _bucketIndexAdministration.GetTableLookUp(name, out var tablContents))
            {
                return _modelFileAdministrator.ReadText(name, id, tablContents.IndexType, out text);
            }
            text = string.Empty;
            return false;
        }

        /// <summary>
        /// This method works exactly as the ReadText method, but performs the secession at once when called.
        /// </summary>
        /// <param name="cardName">The name of the textual miscellaneous data model element</param>
        /// <param name="id">The index committing to the requested section (card) of the input model</param>
        public List<ISifData> ReadText(string cardName, long[] id)
        {
            string name = cardName.ToUpperInvariant().Trim();
            if ((CoreDefinitions.IsSifBasicTextDataType(name) || CoreDefinitions.IsSifTdTextDataType(name)) &&
                _bucketIndexAdministration.GetTableLookUp(name, out var tablContents))
            {
                return _modelFileAdministrator.ReadText(name, id);
            }
            return new List<ISifData>();
        }

        /// <summary>
        /// <para>Used before any sequential reading starts. The method makes sure that all data</para>
        /// <para>types using the backup read procedure restart from the beginning.</para>
        /// </summary>
        /// <param name="cardName">The name of the model element</param>
        public void SetFirstTimeReadAll(string cardName)
        {
            string name = cardName.ToUpperInvariant().Trim();
            _lastBlockReturned.Remove(name);
            if (_bucketIndexAdministration.GetTableLookUp(name, out var _))
            {
                _modelFileAdministrator.SetFirstTimeReadAll(name);
            }
        }

        /// <summary>
        /// <para>This is repeatedly calles for blocks of <paramref name="blockSize"/> model elements</para>
        /// <para>until the <c><paramref name="noMoreData"/></c> is set true. Reading must then begin again.</para>
        /// <para>The <paramref name="blockSize"/> is given as a count of model elements, i.e. number of sets of id's.</para>
        /// </summary>
        public List<ISifData> ReadAll(string cardName, long blockSize, out bool noMoreData)
        {
            string name = cardName.ToUpperInvariant().Trim();
            // Starts as true so a missing table reports no more data and does not make callers
            // loop forever.
            noMoreData = true;
            var list = _bucketIndexAdministration.GetTableLookUp(name, out var tablContents) 
                ? _modelFileAdministrator.ReadAll(name, tablContents.IndexType, blockSize, out noMoreData)
                : new List<ISifData>();
            // A null result from the administrator is turned into an empty list, so callers never
            // receive null.
            if (list != null) { return list; }
            return new List<ISifData>();
        }

        /// <summary>
        /// <para>This class exists to read the full model and is most likely used for</para>
        /// <para>debugging or testing purposes.</para>
        /// </summary>
        /// <param name="name">Name of SIF data type to read</param>
        /// <param name="blockSize">Size of bock for each time function ReadAll is called.</param>
        public List<ISifData> ReadAll(string name, long blockSize = 10000)
        {
            List<ISifData> sifDataList = new();
            // The read position is reset first, so this always reads the whole table whatever
            // earlier block reads did.
            SetFirstTimeReadAll(name);
            List<ISifData> dataList;
            do
            {
                dataList = ReadAll(name, blockSize, out var noMoreData);
                sifDataList.AddRange(dataList);
            }
            while (!noMoreData);
            return sifDataList;
        }

        public List<ISifData> ReadData(string cardName, long[] id)
        {
            string name = cardName.ToUpperInvariant().Trim();
            return _bucketIndexAdministration.GetTableLookUp(name, out var tablContents) 
                ? _modelFileAdministrator.ReadCard(name, id, tablContents.IndexType)
                : new List<ISifData>();
        }

        public SortedDictionary<string, ITableOfContents<int>> GetToc()
        {
            SortedDictionary<string, ITableOfContents<int>> tableOfContents = new();
            foreach (var item in _bucketIndexAdministration.TableLookUp)
            {
                tableOfContents.Add(item.Key, item.Value);
            }
            return tableOfContents;
        }

        /// <summary>
        /// <para>Primary purpose of this class - finds the data types defined in the
        /// identified model and fills a table of contents with the number of occurances</para>
        /// <para>for each type. The index records are also placed in the file.</para>
        /// </summary>
        public int CreateModel()
        {
            return CreateModel(false);
        }

        /// <summary>
        /// <para>Primary purpose of this class - finds the data types defined in the</para>
        /// <para>identified model and fills a table of contents with the number of occurances</para>
        /// <para>for each type. The index records are also placed in the file.</para>
        /// </summary>
        public int CreateModel(bool oldPtab)
        {
            // Each call opens a new model reader. Only the most recent one is closed by Dispose.
            _sifModelReader = SifModelReaderFactory.Create(_modelFileInfo, _modelFileType);
            return _modelFileAdministrator.CreateModel(_sifModelReader, oldPtab);
        }

        public void WriteToc(StreamWriter logFile)
        {
            logFile.WriteLine("Beg TableOfContents");
            foreach (var item in GetToc())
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

        public List<ISifData> ReadAllBlock(string name, long blocksize)
        {
            string cardName = name.ToUpperInvariant().Trim();
            // The call after a last block that held records gives the empty list that ends the
            // caller's loop.
            if (_lastBlockReturned.Remove(cardName)) { return new List<ISifData>(); }
            var data = ReadAll(name, blocksize, out bool noMoreData);
            // A final block that holds records, such as the one block of a card without index, is
            // returned with them.
            if (noMoreData && data.Count > 0) { _lastBlockReturned.Add(cardName); }
            return data;
        }

        public List<double[]> ReadAllAsDoubleArrayBlock(string name, long blocksize)
        {
            var sifdata = ReadAllBlock(name, blocksize);
            var data = new List<double[]>(sifdata.Count);
            foreach (var item in sifdata)
            {
                data.Add(item.Data);
            }
            return data;
        }

        /// <summary>
        /// Called by the 'Close' method where it can be called at the end of a 'using' block - or alternatively called directly.
        /// </summary>
        public void Dispose()
        {
            lock (this)
            {
                // The flag makes a second Dispose do nothing, so Close followed by a using block
                // does not close twice.
                if (_isNotClosed)
                {
                    _isNotClosed = false;
                    _modelFileAdministrator?.Close();
                    _sifModelReader?.Close();
                    if (Directory.Exists(_backingStorageFolder))
                    {
                        // A non-empty backing folder is kept, which leaves data other readers may
                        // still be using.
                        if (!Directory.EnumerateFileSystemEntries(_backingStorageFolder).Any())
                        {
                            Directory.Delete(_backingStorageFolder);
                        }
                    }
                }
            }
        }
    }
}
