using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.Decoder
{
    /// <summary>
    /// Keeps many values per key, grouped into buckets by a hash computed from the key and the
    /// index code divisor. At most the configured number of buckets stay in memory; when another
    /// bucket is needed, older buckets are written to files in the user folder and read back on
    /// demand. Every lookup, add or enumeration step first records the bucket's use, then loads it
    /// before touching its keys.
    /// </summary>
    public class BackingStorageDictionary<TValue> : IBackingStorageDictionary<TValue>, IDisposable
    {
        /// <summary>
        /// Per-bucket bookkeeping that stays in memory even while the bucket itself lives in a
        /// file.
        /// </summary>
        internal class ControlData
        {
            /// <summary>
            /// Two slots: Data[0] is the bucket's use counter, bumped each time a different bucket
            /// becomes the current one, and Data[1] is the storage state, 1 for in memory (or newly
            /// registered) and -1 for written to a file.
            /// </summary>
            internal int[] Data;
            /// <summary>
            /// The placeholder name marks a bucket with no backing file; Deserialize puts it back
            /// after reading a file.
            /// </summary>
            internal ControlData() { FileName = "NoFileName"; }
            internal string FileName { get; set; }

        }
        /// <summary>
        /// Cleared by the first Dispose or Close so later calls skip the cleanup; Clear does not
        /// look at this flag.
        /// </summary>
        private bool _isNotClosed = true;

        /// <summary>
        /// Hash of the bucket used last, so repeated use of the same bucket adds no new LRU
        /// entries.
        /// </summary>
        private ISifIndex _prevHash = null;

        private readonly string _userFolder;
        private readonly string _name;
        /// <summary>
        /// Eviction starts once the number of in-memory buckets reaches this value, so loading
        /// another bucket always leaves the count at or below it.
        /// </summary>
        private readonly long _maxNumberOfBucketsInBuffer;
        /// <summary>
        /// Passed with each key to SifIndexCode, which gives the bucket hash and, on write, the
        /// index number that goes into the file name.
        /// </summary>
        private readonly long _indexCodeDivisor;

        // This is the hash map or associative array where all data are kept (mostly on disk).
        private readonly SortedDictionary<
                            ISifIndex,
                            SortedDictionary<
                                    ISifIndex,
                                    Queue<TValue>>> _inMemory;

        // This dicionary hold meta information about what is on disk, a Least Recently used table, and so on.
        private readonly SortedDictionary<
                            ISifIndex,
                            ControlData> _inControl;

        // This is the Least Recenthtly used table in memory.
        private readonly Queue<
                            KeyValuePair<ISifIndex, long >> _lru;

        /// <summary>
        /// Only stores the settings and creates empty structures; no folder or file is touched
        /// until a bucket is evicted.
        /// </summary>
        public BackingStorageDictionary(string userFolder, string name, long maxNumberOfBucketsInBuffer, long indexCodeDivisor)
        {

            _prevHash = null;

            _userFolder = userFolder;
            _name = name;
            _maxNumberOfBucketsInBuffer = maxNumberOfBucketsInBuffer;
            _indexCodeDivisor = indexCodeDivisor;

            Count = 0;

            _inMemory = new SortedDictionary<
                            ISifIndex,
                            SortedDictionary<
                                    ISifIndex,
                                    Queue<TValue>>>();

            _inControl = new SortedDictionary<
                            ISifIndex,
                            ControlData>();

            _lru = new Queue<
                            KeyValuePair<ISifIndex, long>>();
        }

        /// <summary>
        /// Submitted a key value pair to the dictionary, this may causn the current dictionary bucket(s) to be 
        /// stored on disk to free space in memory.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public void Add(ISifIndex key, TValue value)
        {
            // Hash function located here due to efficiency.
            ISifIndex hash = SifIndexCode.GetIndexCode(key, _indexCodeDivisor);

            // Registers the bucket and records its use before loading, so eviction sees its latest
            // use counter.
            SetControl(hash);

            // A bucket not in memory is either on disk or newly registered by SetControl with
            // state 1.
            if (!_inMemory.TryGetValue(hash, out SortedDictionary<ISifIndex, Queue<TValue>> sortedList))
            {
                // Room is made first so that adding this bucket keeps memory within the limit; the
                // current hash is passed so it is never chosen for eviction.
                if (_inMemory.Count >= _maxNumberOfBucketsInBuffer)
                {
                    SerializeBucketsToStream(hash);
                }

                // SetControl has just ensured an entry for this hash, so the lookup is expected to
                // succeed.
                if(_inControl.TryGetValue(hash, out ControlData controlData))
                {
                    sortedList = Deserialize(hash, controlData);
                }
                else
                {
                    throw new ApplicationException("BackingStorageDictionary.Add - Error in _inControl data structure - throw 2.");
                }
            }

            // Values for an existing key are appended, so one key can hold several values; Count
            // counts values, not keys.
            if (sortedList.TryGetValue(key, out Queue<TValue> sifIndexedObject))
            {
                Count++;
                sifIndexedObject.Enqueue(value);
            }
            else
            {
                // First value for this key gets its own queue inside the bucket.
                sifIndexedObject = new Queue<TValue>();
                sortedList.Add(key, sifIndexedObject);
                Count++;
                sifIndexedObject.Enqueue(value);
            }
        }

        /// <summary>
        /// Returns the oldest value stored under the key without removing it; a missing key gives
        /// default and false.
        /// </summary>
        public bool TryGetValue(ISifIndex key, out TValue value)
        {
            // Hash function located here due to efficiency.
            ISifIndex hash = SifIndexCode.GetIndexCode(key, _indexCodeDivisor);
            if (TryGetData(hash, out SortedDictionary<ISifIndex, Queue<TValue>> sortedList))
            {
                if (sortedList.TryGetValue(key, out Queue<TValue> itemQueue))
                {
                    value = itemQueue.Peek();
                    return true;
                }
                else
                {
                    value = default;
                    return false;
                }
            }
            value = default;
            return false;
        }

        /// <summary>
        /// Returns a copy of all values for the key in insertion order; changing the list does not
        /// affect the stored queue.
        /// </summary>
        public bool TryGetValueAll(ISifIndex key, out List<TValue> value)
        {
            // Hash function located here due to efficiency.
            ISifIndex hash = SifIndexCode.GetIndexCode(key, _indexCodeDivisor);
            if (TryGetData(hash, out SortedDictionary<ISifIndex, Queue<TValue>> sortedList))
            {
                if (sortedList.TryGetValue(key, out Queue<TValue> itemQueue))
                {
                    value = itemQueue.ToList();
                    return true;
                }
                else
                {
                    value = null;
                    return false;
                }
            }
            value = null;
            return false;
        }

        /// <summary>
        /// Removes the key and hands back all its values oldest first, lowering Count once per
        /// value.
        /// </summary>
        public bool TryGetValueDequeue(ISifIndex key, out List<TValue> value)
        {
            // Hash function located here due to efficiency.
            ISifIndex hash = SifIndexCode.GetIndexCode(key, _indexCodeDivisor);
            if (TryGetData(hash, out SortedDictionary<ISifIndex, Queue<TValue>> sortedList))
            {
                if (sortedList.TryGetValue(key, out Queue<TValue> itemQueue))
                {
                    value = new List<TValue>();
                    // Draining one by one keeps Count exact, for example three values lower Count
                    // by three.
                    while(itemQueue.Count > 0) {
                        value.Add(itemQueue.Dequeue());
                        Count--;
                    }

                    // The key is known to exist here, so Remove reports true.
                    return sortedList.Remove(key);
                }
                else
                {
                    value = null;
                    return false;
                }
            }
            value = null;
            return false;
        }

        /// <summary>
        /// Walks buckets in the sorted order of their hashes and, within each bucket, keys in
        /// sorted order, yielding one copied list of values per key.
        /// </summary>
        public IEnumerator<List<TValue>> GetEnumerator()
        {
            foreach (var itemInControl in _inControl)
            {
                // hash
                ISifIndex hash = itemInControl.Key;

                // Control Data
                ControlData controlData = itemInControl.Value;

                // Each bucket is loaded, and may evict others, only when the walk reaches it, so
                // at most the buffer limit of buckets is in memory at a time.
                foreach(var itemInIteratorData in GetIteratorData(hash, controlData))
                {
                    yield return itemInIteratorData.Value.ToList();
                }
            }
        }

        /// <summary>
        /// Clear runs the same cleanup as Dispose, so files are deleted and all state is dropped.
        /// It runs every time it is called.
        /// </summary>
        public void Clear()
        {
            Dispose(disposing: true);
        }

        /// <summary>
        /// Total number of values over all keys, raised by Add and lowered by Remove and
        /// TryGetValueDequeue.
        /// </summary>
        public long Count { get; private set; }

        /// <summary>
        /// Loads the bucket if it is on disk, so even this check can cause another bucket to be
        /// written out.
        /// </summary>
        public bool ContainsKey(ISifIndex key)
        {
            ISifIndex hash = SifIndexCode.GetIndexCode(key, _indexCodeDivisor);
            if (TryGetData(hash, out SortedDictionary<ISifIndex, Queue<TValue>> sortedList))
            {
                return sortedList.ContainsKey(key);
            }
            return false;
        }

        /// <summary>
        /// Drops the key with all its values; Count falls by the size of its queue.
        /// </summary>
        public bool Remove(ISifIndex key)
        {
            ISifIndex hash = SifIndexCode.GetIndexCode(key, _indexCodeDivisor);
            if (TryGetData(hash, out SortedDictionary<ISifIndex, Queue<TValue>> sortedList))
            {
                if(sortedList.TryGetValue(key, out Queue<TValue>? value))
                {
                    Count -= value.Count;
                    return sortedList.Remove(key);
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Same guarded cleanup as Dispose, so a second Close does nothing.
        /// </summary>
        public void Close()
        {
            Dispose();
        }

        /// <summary>
        /// Used only by the enumerator; records the bucket's use just like SetControl does for a
        /// known hash, then returns the in-memory bucket, loading it from disk if needed.
        /// </summary>
        private SortedDictionary<ISifIndex, Queue<TValue>> GetIteratorData(ISifIndex hash, ControlData controlData)
        {
            if (!_prevHash.Equals(hash))
            {
                controlData.Data[0]++;
                _lru.Enqueue(new KeyValuePair<ISifIndex, long>(hash, controlData.Data[0]));
                _prevHash = hash;
            }

            // The empty branch means the bucket is already in memory and is used as is.
            if (_inMemory.TryGetValue(hash, out SortedDictionary<ISifIndex, Queue<TValue>> sortedList))
            {
            }
            else
            {
                // Frees a slot before loading; Deserialize adds the loaded bucket to _inMemory
                // itself.
                SerializeBucketsToStream(hash);
                sortedList = Deserialize(hash, controlData);  // This creation has already put the Dictionary in _inMemory.
            }

            return sortedList;
        }

        /// <summary>
        /// Returns false only for a hash never registered; for a known hash it always returns a
        /// bucket, loading it from its file if it was evicted.
        /// </summary>
        private bool TryGetData(ISifIndex hash, out SortedDictionary<ISifIndex, Queue<TValue>> sortedList) { 

            lock (this)
            {
                if (_inControl.ContainsKey(hash))
                {
                    // Recording the use keeps the bucket from being chosen by the eviction that
                    // follows.
                    SetControl(hash);

                    if(_inMemory.TryGetValue(hash, out sortedList))
                    {
                    }
                    else
                    {
                        // Makes room before the load, keeping the in-memory count within the
                        // limit.
                        SerializeBucketsToStream(hash);

                        if(_inControl.TryGetValue(hash, out ControlData? controlData))
                        {
                            sortedList = Deserialize(hash, controlData);
                            return true;
                        }
                    }
                    // Reached when the bucket was already in memory, with sortedList set by
                    // TryGetValue.
                    return true;
                }
                sortedList = null;
                return false;
            }


        }

        /// <summary>
        /// Puts a bucket into _inMemory and returns it, either read back from its file or created
        /// empty.
        /// </summary>
        private SortedDictionary<ISifIndex, Queue<TValue>> Deserialize(ISifIndex hash, ControlData controlData)
        {
            lock (this)
            {
                SortedDictionary<ISifIndex, Queue<TValue>> sortedList;
                // State -1 means Serialize wrote this bucket to the file named in its control
                // data.
                if (controlData.Data[1] == -1)    // Is stored as an object in a file
                {
                    if (FileHelper.IsFileNameValid(controlData.FileName))
                    {
                        if (!File.Exists(controlData.FileName))
                        {
                            throw new ApplicationException("BackingStorageDictionary.Deserialize - Error in _inControl data structure - throw 0 -- backing file does not exist.");
                        }

                        // DeleteOnClose removes the backing file when the stream closes, so a
                        // bucket's file is read at most once and the on-disk copy vanishes after
                        // loading.
                        Stream stream = new FileStream(controlData.FileName, FileMode.Open, SinDecoderLibOperation.FileStreamFileAccess, SinDecoderLibOperation.FileStreamFileShare, SinDecoderLibOperation.FileStreamBufferSize, FileOptions.DeleteOnClose);

                        var formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                        try
                        {
                            // Reads back the bucket written by Serialize with the same formatter.
                            sortedList = formatter.Deserialize(stream) as SortedDictionary<ISifIndex, Queue<TValue>>;
                        }
#pragma warning disable CA1031 // Do not catch general exception types
                        catch (System.Runtime.Serialization.SerializationException exception)
                        {
                            throw new ApplicationException("BackingStorageDictionary.Deserialize - Deserialization failed - throw 1 -- " + exception);
                        }
#pragma warning restore CA1031

                        // The bucket is registered and its state reset to 1 before the stream
                        // closes and the file is deleted.
                        _inMemory.Add(hash, sortedList);
                        controlData.Data[1] = 1;
                        controlData.FileName = "NoFileName";

                        stream.Close();  // FileOptions.DeleteOnClose
                    }
                    else
                    {
                        throw new Exception("BackingStorageDictionary.Deserialize -- Invalid file name = " + controlData.FileName.ToString(System.Globalization.CultureInfo.InvariantCulture));
                    }
                }
                else if (controlData.Data[1] == 1)
                {
                    // State 1 without an in-memory bucket means the hash was just registered by
                    // SetControl, so an empty bucket is created.
                    sortedList = new SortedDictionary<ISifIndex, Queue<TValue>>();
                    _inMemory.Add(hash, sortedList);
                }
                else
                {
                    // Any state other than 1 or -1 means the control data is inconsistent.
                    throw new ApplicationException("BackingStorageDictionary.Deserialize - Error in _inControl data structure - throw 2.");
                }
                return sortedList;
            }
        }

        /// <summary>
        /// Registers a new hash with use counter 0 and state 1, or bumps the counter of a known
        /// hash when it differs from the last used one; each change adds a matching entry to the
        /// LRU queue.
        /// </summary>
        private void SetControl(ISifIndex hash)
        {
            lock (this) {

                // Is in control data structure?
                if (_inControl.TryGetValue(hash, out ControlData controlData))
                {
                    // Is the most recently used hash in memory prvHash a hash of this key?
                    if (!_prevHash.Equals(hash))
                    {

                        // new ControlPosition is max control position + 1;
                        controlData.Data[0]++;

                        // Enqueue the new ControlPosition
                        _lru.Enqueue(new KeyValuePair<ISifIndex, long>(hash, controlData.Data[0]));

                        // update ControlPosition prev
                        _prevHash = hash;
                        return;
                    }
                }
                else
                {
                    // Create new minimum disk usage control data
                    controlData = new ControlData();
                    // Counter 0 and state 1: the bucket counts as in memory even though
                    // Deserialize creates it later.
                    controlData.Data = new int[] { 0, 1 };

                    // Enqueue the new ControlPosition
                    _lru.Enqueue(new KeyValuePair<ISifIndex, long>(hash, controlData.Data[0]));

                    // Add to control data structure.
                    _inControl.Add(hash, controlData);

                    // update ControlPosition prev
                    _prevHash = hash;
                }
            }
        }

        /// <summary>
        /// Evicts buckets in LRU queue order until memory is below the limit, never evicting the
        /// given hash.
        /// </summary>
        private void SerializeBucketsToStream(ISifIndex hash)
        {
            lock (this) { 
                // While there are more in memory than space is allowed for in memory
                while (_inMemory.Count >= _maxNumberOfBucketsInBuffer)
                {
                    // Get hash to delete from memory
                    KeyValuePair<ISifIndex, long> controlPair = _lru.Dequeue();  // controlPair is hash and last control position used

                    ISifIndex candidateHash = controlPair.Key;
                    // An entry for the bucket being loaded is dropped from the queue without
                    // eviction.
                    if(candidateHash != hash)
                    {
                        // An entry is current only if its stored counter still equals the bucket's
                        // counter; older entries are stale. Example: uses A, B, A give entries
                        // (A,0), (B,0), (A,1); the first dequeue finds A at 1, not 0, and skips
                        // it, the second evicts B.
                        long controlPosition = controlPair.Value;
                        if (_inControl.TryGetValue(candidateHash, out ControlData controlData)) { 

                            // Test candidateHash is actually eligible for deletion?
                            if (controlData.Data[1] == 1 && controlData.Data[0] == controlPosition)
                            {
                                // Serialize the sorted list to file.
                                Serialize(candidateHash, controlData);
                            }
                        }
                        else
                        {
                            throw new ApplicationException("BackingStorageDictionary.SerializeBucketsToStream - Error in _inControl data structure.");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes one in-memory bucket to a new file, marks it as on disk and removes it from
        /// _inMemory; its use counter stays as it was.
        /// </summary>
        private void Serialize(ISifIndex thisHash, ControlData controlData)
        {
            if (_inMemory.TryGetValue(thisHash, out SortedDictionary<ISifIndex, Queue<TValue>>? sortedList))
            {
                // The file name is built from the user folder, the dictionary name and the
                // bucket's index number, so each bucket gets its own file.
                controlData.FileName = BucketFileStaticMethods.GetUniqueFileNameForContainerFiles(
                                                        _userFolder,
                                                        _name,
                                                        SifIndexCode.GetIndexNumber(thisHash, _indexCodeDivisor));

                if (FileHelper.IsFileNameValid(controlData.FileName))
                {
                    // FileMode.Create replaces any file already at that name.
                    Stream stream = new FileStream(controlData.FileName, FileMode.Create, SinDecoderLibOperation.FileStreamFileAccess, SinDecoderLibOperation.FileStreamFileShare, SinDecoderLibOperation.FileStreamBufferSize);

                    var formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                    formatter.Serialize(stream, sortedList);

                    stream.Close();
                    // State -1 tells Deserialize and Dispose that this bucket now lives only in
                    // its file.
                    controlData.Data[1] = -1;
                    _inMemory.Remove(thisHash);
                }
                else
                {
                    throw new Exception("BackingStorageDictionary.Serialize -- Invalid file name = " + controlData.FileName.ToString(System.Globalization.CultureInfo.InvariantCulture));
                }
            }
            else
            {
                throw new ApplicationException("BackingStorageDictionary.Serialize - Error in _inMemory data structure.");
            }
        }

        /// <summary>
        /// Deletes every bucket file still on disk, then drops all in-memory state and resets
        /// Count, so the instance can be filled again from empty.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                lock (this) {
                    foreach (var item in _inControl)
                    {
                        // Buckets in memory have no file, so only state -1 needs cleanup.
                        if (item.Value.Data[1] == -1)   // Is in a file
                        {
                            if (FileHelper.IsFileNameValid(item.Value.FileName))
                            {
                                if (!File.Exists(item.Value.FileName))
                                {
                                    throw new ApplicationException("BackingStorageDictionary.Dispose - Error in _inControl data structure -- backing file does not exist.");
                                }

                                // Opening with DeleteOnClose and closing at once is how the file
                                // is deleted.
                                Stream stream = new FileStream(item.Value.FileName, FileMode.Open, SinDecoderLibOperation.FileStreamFileAccess, SinDecoderLibOperation.FileStreamFileShare, SinDecoderLibOperation.FileStreamBufferSize, FileOptions.DeleteOnClose);
                                stream.Close();   // and DeleteOnClose
                            }
                            else
                            {
                                throw new Exception("BackingStorageDictionary.Dispose -- Invalid file name = " + item.Value.FileName.ToString(System.Globalization.CultureInfo.InvariantCulture));
                            }
                        }
                    }
                    // Cleared only after all files are gone, since the file names live in the
                    // control data.
                    _inControl.Clear();
                    _inMemory.Clear();
                    _lru.Clear();
                    _prevHash = null;
                    Count = 0;
                }
            }
        }

        /// <summary>
        /// Runs the cleanup once; further calls, including Close, do nothing.
        /// </summary>
        public void Dispose()
        {
            // Guarded so that Dispose and Close run the cleanup at most once.
            if (_isNotClosed)
            {
                _isNotClosed = false;
                Dispose(disposing: true);
                GC.SuppressFinalize(this);
            }
        }
    }
}
