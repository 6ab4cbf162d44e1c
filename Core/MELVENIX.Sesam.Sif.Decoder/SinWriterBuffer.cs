using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.Decoder
{
    /// <summary>
    ///     Buffer for low level SIN writer
    /// </summary>
    public class SinWriterBuffer : ISinWriterBuffer, IDisposable
    {
        /// <summary>
        ///     Sin file low level DataType writer
        /// </summary>
        private readonly ISinDataTypeWriter _sinDataTypeWriter;

        /// <summary>
        ///     List to store data lists to be read and written
        /// </summary>
        private readonly List<byte[]> _listOfByteLists;

        /// <summary>
        ///     Maximal data buffer size -- when condition is true the data will be flushed to file.
        /// </summary>
        private readonly long _maxDataBufferSizeInBytes;

        /// <summary>
        ///     Address list to be updated for DataType addresses
        /// </summary>
        private readonly List<(long TabArrayAddress, byte[] dataTypeAddress)> _addressList;

        /// <summary>
        ///     Name list to avoid reading the already addressed array.
        ///     The byte array is a cached copy of address.
        /// </summary>
        private readonly CachedKeyValueSortedDictionary<string, Dictionary<ISifIndex, byte[]>> _nameList;

        /// <summary>
        ///     Is it not closed has the same use as File.IsNotClosed flag. Only here it is used to catcht the
        ///     multicall of the method Close.
        /// </summary>
        private bool _isNotClosed;

        /// <summary>
        ///     Is the first data address set has the same use as File.FirstDataAddressIsSet flag.
        /// </summary>
        private bool _firstDataAddressIsNotSet;

        /// <summary>
        ///     Address of the first data in the data list to be written to file.
        /// </summary>
        private long _firstDataAddress;

        /// <summary>
        ///     The current byte list size, after writing data to address list clear it.
        /// </summary>
        private long _currentAddressListSizeInBytes;

        /// <summary>
        ///     The current byte list size, after writing data to byte list clear it.
        /// </summary>
        private long _currentByteListSizeInBytes;

        /// <summary>
        ///     The previous max index registered at file, but not flushed to the file. Actually holds
        ///     the previous written chunk
        /// </summary>
        private readonly CachedKeyValueSortedDictionary<string, ISifIndex> _maxIndexPrevious;

        /// <summary>
        ///     The current max index registered at file, but not flushed to the file. Actually holds
        ///     the current written chunk
        /// </summary>
        private readonly CachedKeyValueSortedDictionary<string, ISifIndex> _maxIndexCurrent;

        /// <summary>
        /// Setting the address through this property clears the not-set flag, so AddByteList and
        /// FlushTheListOfByteLists see a start address only after one has been assigned.
        /// </summary>
        private long FirstDataAddress
        {
            get => _firstDataAddress;
            set
            {
                _firstDataAddressIsNotSet = false;
                _firstDataAddress = value;
            }
        }

        /// <summary>
        ///     Constructor
        /// </summary>
        /// <param name="sinDataTypeWriter"></param>
        public SinWriterBuffer(ISinDataTypeWriter sinDataTypeWriter)
        {
            _isNotClosed = true;
            _firstDataAddressIsNotSet = true;

            _sinDataTypeWriter = sinDataTypeWriter;
            _maxDataBufferSizeInBytes = GlobalConfiguration.SinWriterBufferSizeBytes;
            _currentAddressListSizeInBytes = 0;
            _currentByteListSizeInBytes = 0;

            _listOfByteLists = new List<byte[]>();
            _addressList = new List<(long TabArrayAddress, byte[] dataTypeAddress)>();

            _nameList = new CachedKeyValueSortedDictionary<string, Dictionary<ISifIndex, byte[]>>();

            _maxIndexPrevious = new CachedKeyValueSortedDictionary<string, ISifIndex>();
            _maxIndexCurrent = new CachedKeyValueSortedDictionary<string, ISifIndex>();
        }

        /// <summary>
        ///     Mainly for text data types
        /// </summary>
        /// <param name="dgTabArrayAddress"></param>
        /// <param name="dataTypeAddress"></param>
        public void AddAddress(long dgTabArrayAddress, byte[] dataTypeAddress)
        {
            // A plain address entry is counted as 16 bytes of buffer, so the buffer is flushed
            // first when that would reach the limit.
            if (IsItTimeToFlushData(16L))
            {
                Flush();
            }

            _addressList.Add((dgTabArrayAddress, dataTypeAddress));
            _currentAddressListSizeInBytes += 16L;
        }

        /// <summary>
        ///     Used in SinWriter.Write method. Note
        /// </summary>
        /// <param name="name"></param>
        /// <param name="iSifIndex"></param>
        /// <param name="dgTabArrayAddress"></param>
        /// <param name="dataTypeAddress"></param>
        /// <param name="previousAddress"></param>
        /// <exception cref="IncompleteTruncatedorCorruptBinarySinFileException"></exception>
        public void AddAddress(string name, ISifIndex iSifIndex, long dgTabArrayAddress, byte[] dataTypeAddress,
            out byte[] previousAddress)
        {
            // A named address entry is counted as 48 bytes, an upper bound of what AddAddressStep1
            // adds, so the check is done before any state is touched.
            if (IsItTimeToFlushData(48L))
            {
                Flush();
            }
            
            // _maxIndexPrevious holds the largest index per name already flushed to file; only an
            // index not bigger than that can overlap a slot already written, and only then must
            // the old address be read back.
            if (_maxIndexPrevious.TryGetValue(name, out ISifIndex maxIndex))
            {
                //**
                //* New index, because the name is the same, but not the same index and the index is bigger than the
                //* previous index
                if (maxIndex.CompareIndexAndReturnTrueIfOtherIsBigger(iSifIndex, false))
                {
                    AddAddressAndReadWriteIfNeeded(name, iSifIndex, dgTabArrayAddress, dataTypeAddress,
                        out previousAddress, false);
                }
                //**
                //* The insert is not into a disjoint address, i.e. the address must be read before written.
                else
                {
                    AddAddressAndReadWriteIfNeeded(name, iSifIndex, dgTabArrayAddress, dataTypeAddress,
                        out previousAddress, true);
                }
            }
            //**
            //* Index to big to match also in last flush
            else
            {
                AddAddressAndReadWriteIfNeeded(name, iSifIndex, dgTabArrayAddress, dataTypeAddress,
                    out previousAddress, false);
            }

            // The current maximum is tracked for the unflushed chunk and moves into
            // _maxIndexPrevious at the next flush.
            UpdateCurrentIndex(name, iSifIndex);
        }

        /// <summary>
        ///     Mainly for data that are not of text type
        /// </summary>
        /// <param name="address"></param>
        /// <param name="byteList"></param>
        public void AddByteList(long address, byte[] byteList)
        {
            // When this list would reach the limit, the buffer is flushed and the new list starts
            // a fresh run at its own address, since buffered lists are written back to back from
            // one start address.
            if (IsItTimeToFlushData(byteList.Length))
            {
                Flush();
                FirstDataAddress = address;
            }

            // The first list after construction or after a flush fixes where the whole consecutive
            // run is written.
            if (_firstDataAddressIsNotSet)
            {
                //**
                //* need to give a start address for writing of byte list (inner method AddConsecutiveNumberList)
                FirstDataAddress = address;
            }

            _listOfByteLists.Add(byteList);
            _currentByteListSizeInBytes += byteList.Length;
        }

        /// <summary>
        ///     The flush can be done also during a read operation if needed.
        /// </summary>
        public void Flush(bool isNotLastFlush = true)
        {
            // Addresses are flushed before data, and the index maxima are rolled over last, so
            // they describe what is now on file.
            FlushTheAddressList();
            FlushTheListOfByteLists();
            UpdateMaxCurrentAndPreviousIndex(isNotLastFlush);
        }

        /// <summary>
        ///     Flush all data written in buffer to the file, and close the buffer, but not the file
        /// </summary>
        public void Close()
        {
            Dispose();
        }


        /// <summary>
        ///     Flush all data written in buffer to the file, and close the buffer, but not the file.
        ///     It is best to use this Close method in a using clause.
        /// </summary>
        public void Dispose()
        {
            // The lock and the flag make repeated Close or Dispose calls do the final flush only
            // once.
            lock (this)
            {
                if (_isNotClosed)
                {
                    //**
                    //* Last flush
                    Flush(false);
                    _isNotClosed = false;
                }
            }
        }

        private void UpdateMaxCurrentAndPreviousIndex(bool isNotLastFlush)
        {
            if (isNotLastFlush)
            {
                // Merge the chunk's maxima into the flushed maxima, keeping the bigger index per
                // name; copies are stored so later updates to the current entries do not change
                // them.
                if (_maxIndexPrevious.Count > 0 && _maxIndexCurrent.Count>0)
                {
                    foreach ((string key, ISifIndex? value) in _maxIndexCurrent)
                    {
                        if (_maxIndexPrevious.TryGetValue(key, out var curentIndex))
                        {
                            curentIndex.CompareIndicesAndUpdateThisIfOtherIsBigger(value, false);
                        }
                        else
                        {
                            _maxIndexPrevious.Add(key, SifIndexFactory.Create(value.FirstIndex, value.SecndIndex, value.ThirdIndex));
                        }
                    }
                    _maxIndexCurrent.Clear();
                }
                else if (_maxIndexPrevious.Count <= 0 && _maxIndexCurrent.Count > 0)
                {
                    foreach ((string key, ISifIndex? value) in _maxIndexCurrent)
                    {
                        _maxIndexPrevious.Add(key, SifIndexFactory.Create(value.FirstIndex, value.SecndIndex, value.ThirdIndex));
                    }
                    _maxIndexCurrent.Clear();
                }
            }
            else
            {
                //**
                //* A way to be save in case of double flushing, which should not happen.
                if (_maxIndexPrevious.Count > 0)
                {
                    // On the last flush both maps are emptied, so a later write starts with no
                    // history of flushed indices.
                    _maxIndexPrevious.Clear();
                }

                if (_maxIndexCurrent.Count > 0)
                {
                    _maxIndexCurrent.Clear();
                }
            }
        }

        private void UpdateCurrentIndex(string name, ISifIndex iSifIndex)
        {
            if (_maxIndexCurrent.TryGetValue(name, out ISifIndex? maxIndex))
            {
                // Keep the biggest index seen for this name in the current chunk.
                maxIndex.CompareIndicesAndUpdateThisIfOtherIsBigger(iSifIndex, false);
            }
            else
            {
                _maxIndexCurrent.Add(name, SifIndexFactory.Create(iSifIndex.FirstIndex, iSifIndex.SecndIndex,
                     iSifIndex.ThirdIndex));
            }
        }

        /// <summary>
        ///     Add the address to the buffer and read the previously written address when needed.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="iSifIndex"></param>
        /// <param name="dgTabArrayAddress"></param>
        /// <param name="dataTypeAddress"></param>
        /// <param name="previousAddress">out --  return value, either a garbage or the previous written address value for this (name, (index))</param>
        /// <param name="mustReadPreviousAddress"></param>
        /// <exception cref="IncompleteTruncatedorCorruptBinarySinFileException"></exception>
        private void AddAddressAndReadWriteIfNeeded(string name, ISifIndex iSifIndex, long dgTabArrayAddress,
            byte[] dataTypeAddress, out byte[] previousAddress, bool mustReadPreviousAddress)
        {
            // _nameList caches the address bytes per name and index for the current chunk only; it
            // is cleared on every flush.
            if (!_nameList.TryGetValue(name, out Dictionary<ISifIndex, byte[]>? indexList))
            {
                AddAddressStep1(name, iSifIndex, dgTabArrayAddress, dataTypeAddress, out previousAddress,
                    mustReadPreviousAddress);
            }
            else
            {
                // The same name and index already buffered: the buffered bytes are overwritten in
                // place, and the old bytes are returned as the previous address.
                if (!indexList.TryGetValue(iSifIndex, out byte[]? previousAddressRef))
                {
                    AddAddressStep2(indexList, iSifIndex, dgTabArrayAddress, dataTypeAddress, out previousAddress,
                        mustReadPreviousAddress);
                }
                else
                {
                    //**
                    //* The file length cannot be increased. Only a replace of the buffered version of the address.
                    //* The replace is needed more or less always, but does not help when using a List<byte[]> to store
                    //* the address, that is there is no difference when adding a new reference byte[] compared to 
                    //* replacing the reference byte[]
                    previousAddress = (byte[])previousAddressRef.Clone();
                    // The array in _addressList is the same reference as in indexList, so the copy
                    // updates the entry pending in the list without adding a second one.
                    dataTypeAddress.CopyTo(previousAddressRef, 0);
                }
            }
        }

        private void AddAddressStep1(string name, ISifIndex iSifIndex, long dgTabArrayAddress,
            byte[] dataTypeAddress, out byte[] previousAddress, bool mustReadPreviousAddress = true)
        {
            if (mustReadPreviousAddress)
            {
                //**
                //* The read of the previous address in done
                //* as a write with rewrite operation
                _sinDataTypeWriter.Write(dgTabArrayAddress, dataTypeAddress, out previousAddress);
            }
            else
            {
                // No earlier address can exist on file, so an 8-byte array of zeros is returned.
                previousAddress = new byte[8];
            }

            var indexList = new Dictionary<ISifIndex, byte[]>();
            // The dataTypeAddress reference is shared between the cache and the address list, so a
            // later in-place copy reaches both.
            _nameList.Add(name, indexList);
            indexList.Add(iSifIndex, dataTypeAddress);
            _addressList.Add((dgTabArrayAddress, dataTypeAddress));
            // A new name costs 48 bytes of budget, a new index under a known name 40, matching the
            // 48 reserved before the call.
            _currentAddressListSizeInBytes += 48L;
        }

        private void AddAddressStep2(Dictionary<ISifIndex, byte[]> indexList, ISifIndex iSifIndex, long dgTabArrayAddress, byte[] dataTypeAddress, out byte[] previousAddress, bool mustReadPreviousAddress = true)
        {
            if (mustReadPreviousAddress)
            {
                //**
                //* The read of the previous address in done
                //* as a write with rewrite operation
                _sinDataTypeWriter.Write(dgTabArrayAddress, dataTypeAddress, out previousAddress);
            }
            else
            {
                previousAddress = new byte[8];
            }

            indexList.Add(iSifIndex, dataTypeAddress);
            _addressList.Add((dgTabArrayAddress, dataTypeAddress));
            _currentAddressListSizeInBytes += 40L;
        }

        private bool IsItTimeToFlushData(long toAdd)
        {
            // Address and data sizes share one limit; the check uses greater-or-equal, so the
            // buffer is flushed when an add would exactly reach the limit.
            return _currentAddressListSizeInBytes + _currentByteListSizeInBytes + toAdd >=
                   _maxDataBufferSizeInBytes;
        }

        private void FlushTheAddressList()
        {
            // Entries are sorted by file address before writing, so the writer gets them in
            // ascending address order.
            _addressList.Sort((a, b) => a.Item1.CompareTo(b.Item1));
            _sinDataTypeWriter.Write(_addressList);
            _addressList.Clear();
            _nameList.Clear();
            _currentAddressListSizeInBytes = 0;
        }

        private void FlushTheListOfByteLists()
        {
            if (_listOfByteLists.Count > 0)
            {
                // Data lists without a start address cannot be placed, so that state throws
                // instead of writing.
                if (!_firstDataAddressIsNotSet)
                {
                    _sinDataTypeWriter.Write(FirstDataAddress, _listOfByteLists);
                    _listOfByteLists.Clear();
                    // Marking the address as not set makes the next AddByteList supply a new start
                    // address.
                    _firstDataAddressIsNotSet = true;
                    _currentByteListSizeInBytes = 0;
                }
                else
                {
                    throw new ApplicationException(
                        "SinWriterBuffer.FlushTheListOfByteLists -- Address to file is not set.");
                }
            }
        }


        /// <summary>
        ///     This is to extend byte list to match a valid 8 byte address.
        /// </summary>
        /// <param name="byteList"></param>
        public static void ExtendTheByteList(List<byte> byteList)
        {
            // Pads the list with zero bytes up to the next multiple of 8; for example 13 bytes get
            // 3 added to make 16, and 16 bytes are left unchanged.
            var cur = byteList.Count;
            var mod = cur % 8L;

            if (mod != 0)
            {
                byteList.AddRange(new byte[StaticHelper.GetValid8BytesAddressGivenTentativeAddress(cur) - cur]);
            }
        }
    }
}
