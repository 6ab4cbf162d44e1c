using MELVENIX.Sesam.SifApi.Core;

using System;
using System.Globalization;
using System.IO;

namespace MELVENIX.Sesam.Sif.Decoder
{
    /// <summary>
    /// BucketFileOneBase use for first dimension ascending, descending unique or unordered - that is index value for last position can be repeated
    /// which means no order all. This means that the BucketFileOne or BucketFileOneSin can be used for chronological access. For negative
    /// chronological the there is a bit need for repeating top layers all the time. Otherwise we need code we start from the bottom and move
    /// upwards which I still think would be a better way. 
    /// The optimization for chronological access will not be observed for unordered because we have to search the entire bucket - mostly in the same
    /// order, only if the iterators are incremented or decremented in the same direction, that better hold!:-)
    /// </summary>
    public class BucketFileOneBase : IDisposable
    {
        /// <summary>
        /// One stream is shared by a writer and a reader, so every read or write depends on the
        /// current stream position left by the previous operation.
        /// </summary>
        protected readonly Stream BucketStream;
        protected readonly BinaryWriter BinaryBucketWriter;
        protected readonly BinaryReader BinaryBucketReader;

        /// <summary>
        /// Raw bytes of the most recently read bucket, used only when chronological access
        /// optimisation is on.
        /// </summary>
        private byte[] _currentBucketBuffer;
        /// <summary>
        /// -1 means no bucket is cached yet.
        /// </summary>
        private long _currentCachedBucketStartPosition = -1;
        private bool _isNotClosed;

        /// <summary>
        /// Read once from global configuration at construction; later changes to that configuration
        /// do not affect this instance.
        /// </summary>
        private readonly bool _optimizeForChronologicalAccess;

        public BucketFileOneBase(string fileNameBucket, bool dontDeleteScratchFiles = false)
        {
            _isNotClosed = true;
            _optimizeForChronologicalAccess = GlobalConfiguration.OptimizeForChronologicalAccess;
            FileInfo fileInfo = new(fileNameBucket);
            if (FileHelper.IsFileNameValid(fileInfo.FullName))
            {
                // Any existing file with this name is cleaned up before the scratch stream is
                // created.
                FileHelper.FileCleanUp(fileInfo);
                // Unless dontDeleteScratchFiles is set, the scratch file is opened with
                // DeleteOnClose and disappears when the stream is disposed.
                BucketStream = dontDeleteScratchFiles ? new FileStream(
                        fileInfo.FullName,
                        SinDecoderLibOperation.FileStreamFileMode,
                        SinDecoderLibOperation.FileStreamFileAccess,
                        SinDecoderLibOperation.FileStreamFileShare,
                        SinDecoderLibOperation.FileStreamBufferSize) :
                    new FileStream(
                        fileInfo.FullName,
                        SinDecoderLibOperation.FileStreamFileMode,
                        SinDecoderLibOperation.FileStreamFileAccess,
                        SinDecoderLibOperation.FileStreamFileShare,
                        SinDecoderLibOperation.FileStreamBufferSize,
                        FileOptions.DeleteOnClose);
                BinaryBucketWriter = new BinaryWriter(BucketStream);
                BinaryBucketReader = new BinaryReader(BucketStream);
                return;
            }

            // Reached only when the file name fails validation; no stream is created in that case.
            throw new Exception("BucketFileOneBase -- Invalid file name = " + fileInfo.Name.ToString(CultureInfo.InvariantCulture));
        }

        public void Close()
        {
            Dispose();
        }

        /// <summary>
        /// Function to get position in data file for indexed data. When data is repeated -- that is index is equal to previous index --
        /// is set set out parameter storagePositionForNewPosition to position in file where the new index is written.
        /// The storagePositionForNewPosition is used by the next call to UpdatePositionForLinkedDataWithRepeatedIndex to update the
        /// position
        /// </summary>
        /// <param name="startPositionAtFile"></param>
        /// <param name="numberOfEntriesInBucket"></param>
        /// <param name="iSifIndex"></param>
        /// <param name="storagePositionForNewPosition"></param>
        /// <returns></returns>
        public long GetPositionForLinkedDataWithRepeatedIndex(long startPositionAtFile, int numberOfEntriesInBucket, ISifIndex iSifIndex, out long storagePositionForNewPosition)
        {
            // -1 in both outputs means the index was not found, including when the bucket is
            // empty.
            long newPosition = -1;
            storagePositionForNewPosition = -1;

            if (numberOfEntriesInBucket > 0)
            {
                // We have data to inspect -- repeated fields gain access to GetPosition ;-)

                // Move to position in file to start reading-
                BucketStream.Seek(startPositionAtFile, SeekOrigin.Begin);

                // Inspect all data in file at position startPositionAtFile and then forward -- we have data numberOfEntriesInBucket.
                for (int i = 0; i < numberOfEntriesInBucket; i++)
                {
                    // We are using an implementation of the SifIndex object, that should update the values of its data to to what just was read.
                    if (iSifIndex.ReadIndexAndCompare(BinaryBucketReader))
                    {
                        // Keep a pointer to the linked list - the position pointer in bucket file - we can use this to update that pointer with a new position
                        // in data file.
                        storagePositionForNewPosition = GetNextFilePosition();  // We have passed the index - so the 8 bytes left are to positions in data file - we need the current position to update it , I mean pointer to data file!
                        // Set our return value
                        newPosition = BinaryBucketReader.ReadInt64();
                        break;
                    }
                    // Skips the position of a record that does not match, so the next loop starts
                    // at the next index.
                    BinaryBucketReader.ReadInt64();
                }
            }

            return newPosition;
        }

        private bool CompareBytes(byte[] a, byte[] b, int indexInB, int lengthToCompare)
        {
            return a.AsSpan(0, lengthToCompare).SequenceEqual(b.AsSpan(indexInB, lengthToCompare));
        }

        public long GetPosition(long startPositionAtFile, int numberOfEntriesInBucket, ISifIndex iSifIndex)
        {
            // With the optimisation on, the whole bucket is read once and later lookups in the
            // same bucket use memory.
            if (_optimizeForChronologicalAccess)
            {
                return GetPositionFromCachedBucket(startPositionAtFile, numberOfEntriesInBucket, iSifIndex);
            }

            long newPosition = -1;
            // This means no LRes structure in file so we don't need to test for numberOfEntriesInBucket == 0!

            // We need to move to position in file where this was.
            BucketStream.Seek(startPositionAtFile - BucketStream.Position, SeekOrigin.Current);

            // Inspect all data in file at position startPositionAtFile and then forward -- we have data numberOfEntriesInBucket.
            for (int i = 0; i < numberOfEntriesInBucket; i++)
            {
                // Read the index and the position from file.
                var dataValues = BinaryBucketReader.ReadBytes(8 + iSifIndex.SizeOfIndices());

                // Compare the index read with the index we are looking for -- if equal we have the search index
                if (CompareBytes(dataValues, iSifIndex.GetAsBytes(), 0, iSifIndex.SizeOfIndices()))
                {
                    // In and found the new position -- set the return value to point to this.
                    newPosition = BitConverter.ToInt64(dataValues, iSifIndex.SizeOfIndices());
                    break;
                }
            }
            // Returns -1 when no record in the bucket matches.
            return newPosition;
        }

        private long GetPositionFromCachedBucket(long startPositionAtFile, int numberOfEntriesInBucket, ISifIndex iSifIndex)
        {
            // The cache covers only one bucket and is keyed by its start offset; a different start
            // reloads it.
            if (startPositionAtFile == _currentCachedBucketStartPosition)
            {
                var bytesToFind = iSifIndex.GetAsBytes();
                // Inspect all data in file at position startPositionAtFile and then forward -- we have data numberOfEntriesInBucket.
                for (int i = 0; i < numberOfEntriesInBucket; i++)
                {
                    // Record i starts at i * (8 + index size). For example, with two indices,
                    // record 3 starts at 3 * 16 = 48.
                    if (CompareBytes(bytesToFind, _currentBucketBuffer, i * (8 + iSifIndex.SizeOfIndices()), bytesToFind.Length))
                    {
                        return BitConverter.ToInt64(_currentBucketBuffer, i * (8 + iSifIndex.SizeOfIndices()) +
                                                                          iSifIndex.SizeOfIndices());
                    }
                }

                return -1;
            }

            // we have not cached this bucket
            // We need to move to position in file where this was.
            BucketStream.Seek(startPositionAtFile - BucketStream.Position, SeekOrigin.Current);
            // The whole bucket is read in one call: entries × (8 + index size) bytes.
            _currentBucketBuffer = BinaryBucketReader.ReadBytes(numberOfEntriesInBucket * (8 + iSifIndex.SizeOfIndices()));
            _currentCachedBucketStartPosition = startPositionAtFile;

            // After loading, the lookup itself is done by reading the file again through
            // GetPosition, not through the new cache.
            return GetPosition(startPositionAtFile, numberOfEntriesInBucket, iSifIndex);
        }

        /// <summary>
        /// Get position when we have negative chronology -- we need to read from position in current bucket.
        /// Store the position if numberOfEntriesInBucket == 1 also to last position in Bucket Structure (BucketFileSin).
        /// </summary>
        /// <param name="startPositionAtFile">position to read current index</param>
        /// <param name="sifIndexType">kind of index we are looking for</param>
        /// <returns>new position in data or negative data file</returns>
        public long GetNextPositionInBucket(long startPositionAtFile, SifIndexType sifIndexType)
        {
            // Pass -1 to read from the current stream position, for example to continue with the
            // following record.
            if (startPositionAtFile > -1)
            {
                BucketStream.Seek(startPositionAtFile, SeekOrigin.Begin);
            }

            // Dismiss the index read, we are just using it to go to next position - which is:
            switch (sifIndexType)
            {
                case SifIndexType.IndexForLRes:
                    // dismiss 1 int - this is index in dim 1
                    _ = BinaryBucketReader.ReadInt32();
                    break;
                case SifIndexType.IndexForLResIres:
                    // dismiss 2 ints - this is index in dim 1, index in dim 2,
                    _ = BinaryBucketReader.ReadInt32();
                    _ = BinaryBucketReader.ReadInt32();
                    break;
                case SifIndexType.IndexForLresIresIres:
                    // dismiss 3 ints - this is index in dim 1, index in dim 2 and index in dim 3
                    _ = BinaryBucketReader.ReadInt32();
                    _ = BinaryBucketReader.ReadInt32();
                    _ = BinaryBucketReader.ReadInt32();
                    break;
                default:
                    throw new NotImplementedException(
                        "NotImplementedException -- BucketFileOneBase.GetNextPositionInBucket - only 1, to 3 index types implemented - this is an app error");
            }

            // Here is the new position to return - just move to the new position in next Bucket
            return BinaryBucketReader.ReadInt64();
        }

        public void WriteId(ISifIndex iSifIndex, long position)
        {
            // The record is written as the index followed by the 8-byte position, the layout that
            // GetPosition and GetAllDataCardInBucket read back.
            iSifIndex.WriteIndex(BinaryBucketWriter);
            BinaryBucketWriter.Write(position);
        }

        public long GetNextFilePosition()
        {
            return BucketStream.Position;
        }

        public void UpdatePositionForLinkedDataWithRepeatedIndex(long storagePositionForNewPosition, long positionToThisDataSet)
        {
            // Overwrites the 8-byte position in place and leaves the stream just after it, not at
            // the end of the file.
            BucketStream.Seek(storagePositionForNewPosition, SeekOrigin.Begin);
            BinaryBucketWriter.Write(positionToThisDataSet);
        }

        protected void SeekPosition()
        {
            // Seeking to the current position moves nothing, but it synchronises the stream before
            // switching between reading and writing.
            BucketStream.Seek(BucketStream.Position, SeekOrigin.Begin);
        }

        protected void SeekPosition(long bucketFilePosition)
        {
            BucketStream.Seek(bucketFilePosition, SeekOrigin.Begin);
        }

        protected void WriteId(ISifIndex iSifIndex)
        {
            iSifIndex.WriteIndex(BinaryBucketWriter);
        }

        public void Dispose()
        {
            // Locking on this serialises concurrent Dispose calls, and the flag makes any repeat
            // call do nothing.
            lock (this)
            {
                if (_isNotClosed)
                {
                    _isNotClosed = false;
                    // The stream is disposed first; disposing the writer afterwards does not flush
                    // buffered bytes into it.
                    BucketStream?.Dispose();
                    BinaryBucketWriter?.Dispose();
                    BinaryBucketReader?.Dispose();
                }
            }
        }
    }
}
