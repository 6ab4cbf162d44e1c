/*
 * Converts a SIF model file into a temporary SIN file and then hands all reading over to a reader
 * opened on that file. CreateModel makes two passes over the source. The first pass sizes one
 * table per card ident, and the second creates those tables and copies every card into them. Every
 * read method forwards to the SIN reader that CreateModel creates, so CreateModel must run before
 * any of them. Dispose releases that reader and deletes the temporary file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.Decoder
{
    public class SifModelFileAdapterSinDatabase : ISifDataReader
    {
        /// <summary>
        /// Stays null until CreateModel has finished the copy; the forwarding methods dereference
        /// it without a null check.
        /// </summary>
        private ISifDataReader _inputHandler;
        private readonly string _userFolder;
        private readonly FileInfo _fileInfo;
        /// <summary>
        /// Set only after the SIN file is fully written and its stream closed, so Dispose deletes a
        /// file only when one was completed.
        /// </summary>
        private FileInfo? _fileInfoTemp;
        private readonly bool _processSelectedDataTypes;
        private readonly CoreDefinitions.SifFileType _fileType;

        public SifModelFileAdapterSinDatabase(string userFolder, FileInfo fileInfo, bool processSelectedDataTypes, CoreDefinitions.SifFileType filetype)
        {
            _userFolder = userFolder;
            _fileInfo = fileInfo;
            _processSelectedDataTypes = processSelectedDataTypes;
            _fileType = filetype;
        }

        public void Close()
        {
            // Runs exactly the same cleanup as Dispose.
            Dispose();
        }

        //
        //  Create a SIN - file for high speed reading the database
        //
        public int CreateModel()
        {
            //
            //  Pass 0: Find potitions table size
            //
            Dictionary<string, long[]> dictionary = GetPointerTableSizes();

            //
            //  Pass 1: Create new SIN - file
            //
            string s1 = Path.Combine(_userFolder, $"{Guid.NewGuid()}T1.SIN");
            // CreateNew throws if the path already exists; the GUID in the name keeps each run on
            // a fresh file.
            using (FileStream oStream = new FileStream(s1, FileMode.CreateNew))
            {
                using ISifDataWriter writer = SifFileWriterAdapterFactory.Create(oStream);

                //
                //  Create tables
                //
                foreach (KeyValuePair<string, long[]> d in dictionary)
                {
                    // Each table's size is the product of its dimensions, so dims {3, 4} give 12
                    // and a one-element count {7} gives 7; the absolute value of that product is
                    // passed on.
                    long count = 1;
                    foreach (long dim in d.Value)
                    {
                        count *= dim;
                    }
                    writer.CreateTab(d.Key, d.Value, Math.Abs(count));
                }

                ISifModelReader reader = SifModelReaderFactory.Create(_fileInfo, _fileType);

                // The sentinel ident makes the first card trigger the flag lookup; the flags are
                // then reused while consecutive cards share an ident.
                string ident = "DOESNOTEXIST";
                bool isLengthFirst = false;
                bool hasTextAndIsVariableLength = false;
                bool hasText = false;
                Dictionary<string, int> countForComments = new Dictionary<string, int>();

                while (!reader.EndOfFile)
                {
                    ISifData sifCard = reader.ReadCard();

                    //
                    //  Copies from the SIF-file into the SIN-file
                    //
                    if (sifCard.Ident != ident)
                    {
                        ident = sifCard.Ident;
                        isLengthFirst = CoreDefinitions.IsLengthFirstDataType(sifCard.Ident);
                        hasTextAndIsVariableLength = CoreDefinitions.IsSifTdTextDataType(sifCard.Ident);
                        hasText = CoreDefinitions.IsSifBasicTextDataType(sifCard.Ident);
                    }

                    if (hasTextAndIsVariableLength)
                    {
                        CoreDefinitions.GetIndexToIndexInfo(sifCard.Ident, out int[] index);
                        // Variable-length text is stored under the card's own data value at
                        // position index[0], not under a running number.
                        writer.WriteText(sifCard.Ident, (long)sifCard.Data[index[0]], sifCard.TextList);
                    }
                    else if (hasText)
                    {
                        // Plain text cards get per-ident running numbers from 1: the third card of
                        // an ident is written as 3, even when other idents come in between.
                        if (!countForComments.TryGetValue(sifCard.Ident, out int id))
                        {
                            id = 0;
                        }
                        writer.WriteText(sifCard.Ident, id + 1, sifCard.TextList);
                        countForComments[sifCard.Ident] = id + 1;
                    }
                    else
                    {
                        writer.Write(sifCard.Ident, sifCard.Data, !isLengthFirst);
                    }
                }
                // The source reader is closed while the writer is still open; the using blocks
                // then flush and close the SIN stream before it is reopened below.
                reader.Close();
            }

            //
            //  Swap for sin-file
            //
            _fileInfoTemp = new FileInfo(s1);

            // A new reader opens the finished SIN file by path, and its CreateModel result becomes
            // this method's result.
            _inputHandler = SifDataReaderFactory.Create(_userFolder, s1, _processSelectedDataTypes);
            return _inputHandler.CreateModel();
        }

        /// <summary>
        /// Reads the whole source once. Text idents and idents without index info get a one-element
        /// card count, and the other idents get the per-dimension maximum of the index values seen.
        /// For example, index values {2, 5} then {4, 3} give {4, 5}.
        /// </summary>
        private Dictionary<string, long[]> GetPointerTableSizes()
        {
            ISifModelReader reader = SifModelReaderFactory.Create(_fileInfo, _fileType);
            Dictionary<string, long[]> dictionary = new Dictionary<string, long[]>();

            string ident = "DOESNOTEXIST";
            int[] index = Array.Empty<int>();
            bool hasText = false;
            bool hasInfo = false;

            while (!reader.EndOfFile)
            {
                ISifData sifCard = reader.ReadCard();

                //
                // set state
                //
                if (sifCard.Ident != ident)
                {
                    ident = sifCard.Ident;
                    hasText = CoreDefinitions.IsSifBasicTextDataType(sifCard.Ident);
                    hasInfo = CoreDefinitions.GetIndexToIndexInfo(sifCard.Ident, out index);
                }

                if (hasText || !hasInfo)
                {
                    if (!dictionary.TryGetValue(sifCard.Ident, out long[]? l))
                    {
                        l = new long[1] { 0 };
                        dictionary[sifCard.Ident] = l;
                    }
                    l[0]++;
                }
                else
                {
                    int[] indexInfo = CoreDefinitions.GetIndexInfo(sifCard.Data, index);
                    if (!dictionary.TryGetValue(ident, out long[]? l))
                    {
                        // The length comes from the ident, not from indexInfo, so only that many
                        // leading values are copied, widened from int to long.
                        l = new long[CoreDefinitions.GetInfoAboutIndexInfo(ident)];
                        Array.Copy(indexInfo, l, l.Length);
                        dictionary[ident] = l;
                    }
                    else
                    {
                        for (int i = 0; i < l.Length; i++)
                        {
                            // Each dimension grows independently, so the table covers the largest
                            // index seen in every position.
                            l[i] = Math.Max(l[i], indexInfo[i]);
                        }
                    }
                }
            }

            reader.Close();
            
            return dictionary;
        }

        public void Dispose()
        {
            // The null check lets Dispose run even if CreateModel never did or failed before the
            // swap.
            _inputHandler?.Dispose();
            if (_fileInfoTemp != null)
            {
                File.Delete(_fileInfoTemp.FullName);
            }
        }

        public long GetCount(string cardName)
        {
            return _inputHandler.GetCount(cardName);
        }

        public long[] GetTabDimensions(string cardName)
        {
            return _inputHandler.GetTabDimensions(cardName);
        }

        public List<ISifData> ReadAll(string cardName, long blockSize, out bool noMoreData)
        {
            return _inputHandler.ReadAll(cardName, blockSize, out noMoreData);
        }

        public List<ISifData> ReadAll(string name, long blockSize = 10000)
        {
            return _inputHandler.ReadAll(name, blockSize);
        }

        public List<ISifData> ReadAllBlock(string name, long blocksize)
        {
            // When the inner reader signals no more data, any items it returned in the same call
            // are discarded and an empty list is returned.
            List<ISifData> list = ReadAll(name, blocksize, out bool noMore);
            if (noMore)
            {
                return new List<ISifData>();
            }
            return list;
        }

        public List<double[]> ReadAllAsDoubleArrayBlock(string name, long blocksize)
        {
            List<ISifData> list = ReadAll(name, blocksize, out bool noMore);
            // The list is allocated before the noMore check, so it is simply dropped when no data
            // remains.
            List<double[]> l = new List<double[]>(list.Count);
            if (noMore)
            {
                return new List<double[]>();
            }
            foreach (ISifData data in list)
            {
                // Only the numeric Data array of each card is kept; ident and text are not.
                l.Add(data.Data);
            }
            return l;
        }

        public List<ISifData> ReadData(string cardName, long[] id)
        {
            return _inputHandler.ReadData(cardName, id);
        }

        public double[] ReadExt(string cardName, long[] id)
        {
            return _inputHandler.ReadExt(cardName, id);
        }

        /// <summary>
        /// The text and the return value both come straight from the SIN reader.
        /// </summary>
        public bool ReadText(string cardName, long[] id, out string text)
        {
            return _inputHandler.ReadText(cardName, id, out text);
        }

        public List<ISifData> ReadText(string cardName, long[] id)
        {
            return _inputHandler.ReadText(cardName, id);
        }

        public void SetFirstTimeReadAll(string cardName)
        {
            _inputHandler.SetFirstTimeReadAll(cardName);
        }

        public void WriteToc(StreamWriter logFile)
        {
            _inputHandler.WriteToc(logFile);
        }

        public SortedDictionary<string, ITableOfContents<int>> GetToc()
        {
            return _inputHandler.GetToc();
        }
    }
}
