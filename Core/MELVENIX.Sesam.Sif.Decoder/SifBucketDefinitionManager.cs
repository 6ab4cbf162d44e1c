/*
 * Keeps an ordered list of bucket definitions in a temporary file and finds the bucket that holds
 * a given index. AddBucket packs each definition into a 36-byte record and collects records in a
 * write buffer that goes to the file every 100 records. FinalizeBuckets writes the remainder and
 * switches to read mode, after which AddBucket throws. TryGetBucket scans the records forward
 * through a read buffer and caches the last bucket found, so a lookup for a later index continues
 * where the previous one stopped, while an earlier index restarts the scan. Dispose closes and
 * deletes the file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using MELVENIX.Sesam.SifApi.Core;
using System.Runtime.InteropServices;

namespace MELVENIX.Sesam.Sif.Decoder
{
    public class SifBucketDefinitionManager : ISifBucketDefinitionManager, IDisposable
    {
        #region private fields and properties

        /// <summary>
        /// Index range of the bucket most recently found by LoadNextIntoMemory, paired with
        /// _bucketDefinitionReadonly. It stays null until a lookup has succeeded, and IsInMemory
        /// compares targets against it.
        /// </summary>
        private ISifBucketDefinitionIndex? _bucketDefinitionIndex;
        private SifBucketDefinitionReadonly? _bucketDefinitionReadonly;
        private bool _finalized;
        /// <summary>
        /// Record layout: the first index as three Int32 at offsets 0, 4 and 8, the last index at
        /// 12, 16 and 20, the start position as Int64 at 24 and the entry count as Int32 at 32,
        /// giving 6*4 + 8 + 4 = 36 bytes.
        /// </summary>
        private readonly int _sizeOfBucketData = 36;
        private readonly int _numberOfBucketsToBuffer = 100;
        private readonly Stream _bucketStream;
        /// <summary>
        /// Bytes used in _bucketStreamBuffer, a multiple of 36; it returns to 0 each time the
        /// 3600-byte buffer is written out.
        /// </summary>
        private int _bufferCount;
        private readonly byte[] _bucketStreamBuffer;
        private readonly byte[] _readStreamBuffer;
        private readonly string _bucketAdminFilename;
        /// <summary>
        /// Only the first added bucket is kept here, outside the file, and First returns it.
        /// </summary>
        private SifBucketDefinitionReadonly? _firstDefinition;
        /// <summary>
        /// Index range of the last added bucket, used to check that each new bucket starts after
        /// the previous one ends.
        /// </summary>
        private ISifBucketDefinitionIndex? _previousDefinitionIndex;
        /// <summary>
        /// File length taken at finalization; the scan stops once fewer than 36 bytes remain after
        /// _simulatedPosition.
        /// </summary>
        private long _baseStreamLength;
        /// <summary>
        /// Overall first and last indices of all added buckets; TryGetBucket rejects targets
        /// outside them without touching the file.
        /// </summary>
        private ISifIndex? _firstPossibleIndex;
        private ISifIndex? _lastPossibleIndex;
        private long _firstPositionInBuffer;
        private long _lastPositionInBuffer;
        /// <summary>
        /// Offset of the next record to examine. It is kept apart from the stream position because
        /// the stream is read a whole block ahead; the buffered block spans _firstPositionInBuffer
        /// up to, but not including, _lastPositionInBuffer.
        /// </summary>
        private long _simulatedPosition;
        #endregion

        #region public

        /// <inheritdoc/>
        public void Dispose()
        {
            _bucketStream.Close();
            _bucketStream.Dispose();
            File.Delete(_bucketAdminFilename);
        }

        public SifBucketDefinitionManager(string folder)
        {
            _simulatedPosition = 0;
            _firstPositionInBuffer = 0;
            _lastPositionInBuffer = 0;

            // 100 * 36 bytes. 36 bytes are the bytes we need to store for each bucket information.
            _readStreamBuffer = new byte[_sizeOfBucketData * _numberOfBucketsToBuffer];
            _bucketStreamBuffer = new byte[_sizeOfBucketData * _numberOfBucketsToBuffer];
            // A fresh GUID name lets several managers share one folder; FileMode.CreateNew throws
            // if the file already exists.
            _bucketAdminFilename = Path.Combine(folder, Guid.NewGuid().ToString() + ".srs");
            _bucketStream = new FileStream(_bucketAdminFilename, FileMode.CreateNew);
            _finalized = false;
        }

        /// <inheritdoc/>
        public void FinalizeBuckets()
        {
            if (_finalized)
            {
                // Already done.
            }
            else
            {
                // Only the partly filled tail is written here, since full buffers were written in
                // AddBucket. Example: 250 buckets give two 3600-byte writes there plus 1800 bytes
                // here, 9000 bytes in total.
                _bucketStream.Write(_bucketStreamBuffer, 0, _bufferCount);
                _bucketStream.Flush();
                _bucketStream.Seek(0, SeekOrigin.Begin);
                _baseStreamLength = _bucketStream.Length;
                _finalized = true;
            }
        }

        /// <inheritdoc/>
        public void AddBucket(ISifBucketDefinition bucketDefinition)
        {
            if (_finalized == false)
            {
                if (_previousDefinitionIndex == null)
                {
                    _firstDefinition =
                        new SifBucketDefinitionReadonly(bucketDefinition.StartPositionAtFile,
                            bucketDefinition.CurrentNumberOfEntriesInBucket);
                    _previousDefinitionIndex = bucketDefinition.Index;
                }
                else
                {
                    // Buckets must not overlap and must ascend, because LoadNextIntoMemory stops
                    // at the first record whose last index reaches the target.
                    if (bucketDefinition.Index.FirstIndexInBucket.CompareTo(_previousDefinitionIndex
                            .LastIndexInBucket) <= 0)
                    {
                        throw new Exception("Buckets must be added in strictly increasing order.");
                    }

                    _previousDefinitionIndex = bucketDefinition.Index;
                }

                if (_firstPossibleIndex == null)
                {
                    _firstPossibleIndex = bucketDefinition.Index.FirstIndexInBucket;
                }

                _lastPossibleIndex = bucketDefinition.Index.LastIndexInBucket;

                // BitConverter and MemoryMarshal.Read both use the machine's native byte order, so
                // the reads in LoadNextIntoMemory match these writes.
                BitConverter.GetBytes(bucketDefinition.Index.FirstIndexInBucket.FirstIndex).CopyTo(_bucketStreamBuffer,
                    _bufferCount);
                BitConverter.GetBytes(bucketDefinition.Index.FirstIndexInBucket.SecndIndex).CopyTo(_bucketStreamBuffer,
                    _bufferCount + 4);
                BitConverter.GetBytes(bucketDefinition.Index.FirstIndexInBucket.ThirdIndex).CopyTo(_bucketStreamBuffer,
                    _bufferCount + 8);
                BitConverter.GetBytes(bucketDefinition.Index.LastIndexInBucket.FirstIndex).CopyTo(_bucketStreamBuffer,
                    _bufferCount + 12);
                BitConverter.GetBytes(bucketDefinition.Index.LastIndexInBucket.SecndIndex).CopyTo(_bucketStreamBuffer,
                    _bufferCount + 16);
                BitConverter.GetBytes(bucketDefinition.Index.LastIndexInBucket.ThirdIndex).CopyTo(_bucketStreamBuffer,
                    _bufferCount + 20);

                BitConverter.GetBytes(bucketDefinition.StartPositionAtFile).CopyTo(_bucketStreamBuffer,
                    _bufferCount + 24);
                BitConverter.GetBytes(bucketDefinition.CurrentNumberOfEntriesInBucket).CopyTo(_bucketStreamBuffer,
                    _bufferCount + 24 + 8);

                _bufferCount += _sizeOfBucketData;

                // Write it to the file if the buffer is full.
                if (_bufferCount >= _bucketStreamBuffer.Length)
                {
                    _bufferCount = 0;
                    _bucketStream.Write(_bucketStreamBuffer, 0, _bucketStreamBuffer.Length);
                }
            }
            else
            {
                throw new Exception("Buckets cannot be added when the manager is finalized.");
            }
        }

        /// <summary>
        /// Reset the simulated current read position and fill the buffer.
        /// </summary>
        /// <param name="fillBuffer"></param>
        private void ResetReadBuffer(bool fillBuffer)
        {
            _bucketStream.Seek(0, SeekOrigin.Begin);
            _simulatedPosition = 0;
            _firstPositionInBuffer = 0;
            if (fillBuffer)
            {
                _bucketStream.Read(_readStreamBuffer, 0, _readStreamBuffer.Length);
            }

            // Marks the end of the buffered region. With fillBuffer false this is 0, so the next
            // scan step reads from the start of the file at once.
            _lastPositionInBuffer = _bucketStream.Position;
        }

        private int GetInt32FromBuffer(int pos)
        {
            return MemoryMarshal.Read<Int32>(new ArraySegment<byte>(_readStreamBuffer, pos, 4));
        }

        /// <summary>
        /// Scans from _simulatedPosition, or from the file start, for the first record whose last
        /// index is not below target. If that record's first index is not above target, it caches
        /// the bucket and returns true. It returns false when target falls in a gap between buckets
        /// or no record qualifies.
        /// </summary>
        private bool LoadNextIntoMemory(bool startFromBeginningOfBucketFile, ISifIndex target)
        {
            if (startFromBeginningOfBucketFile)
            {
                ResetReadBuffer(true);
            }

            while (_baseStreamLength - _simulatedPosition >= _sizeOfBucketData)
            {
                if (_simulatedPosition >= _lastPositionInBuffer)
                {
                    _firstPositionInBuffer = _bucketStream.Position;
                    _bucketStream.Read(_readStreamBuffer, 0, _readStreamBuffer.Length);
                    _lastPositionInBuffer = _bucketStream.Position;
                }

                // Example: record 103 starts at file offset 3708; with the second block loaded
                // (_firstPositionInBuffer 3600), pos is 108.
                var pos = (int)(_simulatedPosition - _firstPositionInBuffer);
                _simulatedPosition += _sizeOfBucketData;
                var idx = SifIndexFactory.CreateMinimalType(GetInt32FromBuffer(pos + 12),
                    GetInt32FromBuffer(pos + 16), GetInt32FromBuffer(pos + 20));

                if (idx.CompareTo(target) >= 0)
                {
                    var id2 = SifIndexFactory.CreateMinimalType(GetInt32FromBuffer(pos),
                        GetInt32FromBuffer(pos + 4),
                        GetInt32FromBuffer(pos + 8));
                    if (id2.CompareTo(target) > 0)
                    {
                        // Target lies between this bucket and the previous one. Stepping back
                        // keeps this record as the next one examined, so a later, larger target
                        // can still match it.
                        _simulatedPosition -= _sizeOfBucketData;
                        return false;
                    }

                    _bucketDefinitionIndex = SifBucketDefinitionIndexFactory.Create(
                        id2, idx);

                    _bucketDefinitionReadonly = new SifBucketDefinitionReadonly(
                        MemoryMarshal.Read<Int64>(new ArraySegment<byte>(_readStreamBuffer, pos + 24, 8)),
                        GetInt32FromBuffer(pos + 24 + 8));

                    return true;
                }
            }

            // We have not found anything so we need to reread - scanning through.
            ResetReadBuffer(false);
            // The reset above makes the next forward scan begin again at the first record.
            return false;
        }

        /// <summary>
        /// Returns 0 when index lies within the cached bucket, and 1 when it lies past the cached
        /// bucket's last index, so the scan can go on forward. It returns -1 when nothing is cached
        /// or index lies before the cached bucket, which forces a scan from the start.
        /// </summary>
        private int IsInMemory(ISifIndex index)
        {
            // _bucketDefinitionIndex null means nothing has been found yet.
            if (_bucketDefinitionIndex == null)
            {
                return -1;
            }

            if (index.CompareTo(_bucketDefinitionIndex.FirstIndexInBucket) >= 0)
            {
                if (index.CompareTo(_bucketDefinitionIndex.LastIndexInBucket) <= 0)
                {
                    return 0;
                }

                return 1;
            }

            return -1;
        }

        /// <inheritdoc/>
        public bool TryGetBucket(ISifIndex index, out SifBucketDefinitionReadonly? bucketDefinition)
        {
            bucketDefinition = null;
            // The first lookup ends the writing phase, and AddBucket throws from then on.
            FinalizeBuckets();
            if (_firstPossibleIndex == null)
            {
                return false;
            }

            if (index.CompareTo(_firstPossibleIndex) < 0)
            {
                return false;
            }

            if (index.CompareTo(_lastPossibleIndex!) > 0)
            {
                return false;
            }

            // A result of 0 needs no file access, and the cached bucket is returned as it is.
            var isInMem = IsInMemory(index);
            if (isInMem > 0)
            {
                if (LoadNextIntoMemory(false, index) == false)
                {
                    return false;
                }
            }
            else if (isInMem < 0)
            {
                if (LoadNextIntoMemory(true, index) == false)
                {
                    return false;
                }
            }

            bucketDefinition = _bucketDefinitionReadonly;
            return bucketDefinition != null;
        }

        public SifBucketDefinitionReadonly? First()
        {
            if (_firstDefinition is not null)
            {
                return _firstDefinition;
            }

            return null;
        }

        #endregion
    }
}
