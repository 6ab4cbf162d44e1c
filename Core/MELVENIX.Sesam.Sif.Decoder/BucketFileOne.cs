using MELVENIX.Sesam.SifApi.Core;

using System;
using System.Collections.Generic;
using System.IO;

namespace MELVENIX.Sesam.Sif.Decoder
{
    /// <summary>
    /// BucketFileOne is for LRes Structures with dimensions [x] and ascending indices - that is index
    /// value for last position is always the highest and belongs to the lowest ones. Hence we can handle
    /// any number range, positive, negative or mixed, ascending. This also implies that repeated index is
    /// only legal with the last dimension (1).
    /// </summary>
    public class BucketFileOne : BucketFileOneBase, IBucketFile
    {
        /// <summary>
        /// The backing storage holds the data sets; the bucket stream inherited from the base holds
        /// only indices and positions into this storage.
        /// </summary>
        private readonly IBackingStorage _backingStorage;

        /// <summary>
        /// The ReadProgress index for data in the backing storage
        /// </summary>
        private long DataSizeRead { get; set; }

        /// <summary>
        /// The next backing index for data 
        /// </summary>
        private long NextPosition { get; set; }

        /// <summary>
        /// Starts with FirstTimeRead set, so the first call to
        /// CreateSetInsertionOrderOfNonZeroPositions resets the read progress and seeks to the
        /// caller's start position.
        /// </summary>
        public BucketFileOne(string fileNameBucket, string fileNameBackingStorage, int maxNumberOfSetsInBuffer) : base(fileNameBucket)
        {
            FirstTimeRead = true;
            _backingStorage = BackingStorageFactory.Create(fileNameBackingStorage, maxNumberOfSetsInBuffer);
        }

        /// <summary>
        /// Forwards to the backing storage, whose buffer holds at most maxNumberOfSetsInBuffer sets
        /// before it is written out.
        /// </summary>
        public void FlushBuffer()
        {
            _backingStorage.FlushBuffer();
        }

        /// <summary>
        /// Set this back to true before reading the same structure again, for example with larger
        /// iterators, so that progress restarts from the given position.
        /// </summary>
        public bool FirstTimeRead { private get; set; }

        /// <summary>
        /// Writes one bucket record: the index is written first, then the 8-byte backing position.
        /// The data is appended to the backing storage only after that position has been recorded.
        /// </summary>
        public void Add(ISifIndex id, double[] data, long numberOfSetsLeft, long positionToPreviousSet)
        {
            // Re-seeks to the current position, which puts the stream at the same spot for the
            // writer after earlier reads.
            SeekPosition();
            WriteId(id);
            WriteData(data, numberOfSetsLeft, positionToPreviousSet);
        }

        /// <summary>
        /// Only the single-position overload taking a name is supported here; the other Get
        /// overloads throw.
        /// </summary>
        public List<ISifData?> Get(string name, long position, bool addChainedData)
        {
            return _backingStorage.GetDataOnPosition(name, position, addChainedData);
        }

        public List<ISifData?> Get(string name, List<long> positions, bool addChainedData)
        {
            // This should never be reached - but the interface member need to be implemented.
            throw new NotImplementedException("NotImplementedException -- BucketFileOne.Get -- List<long> positions, For SupLRes SIF/SIU");
        }

        public List<ISifData?> Get(IDataGroupTable dataGroupTable, long position, bool addChainedData)
        {
            // This should never be reached - but the interface member need to be implemented.
            throw new NotImplementedException("NotImplementedException -- BucketFileOne.Get -- long position, For SupLRes SIN");
        }

        public List<ISifData?> Get(IDataGroupTable dataGroupTable, List<long> positions, bool addChainedData)
        {
            // This should never be reached - but the interface member need to be implemented.
            throw new NotImplementedException("NotImplementedException -- BucketFileOne.Get -- List<long> positions, For SupLRes SIN");
        }

        /// <summary>
        /// Fill the scratch file with object of type T, represents a data set or an SIE directory entry,
        /// in a sorted order based on the structure's access indexes and then by position
        /// Only implemented for BucketFileOne class
        /// </summary>
        /// <param name="sifIndexType">Type of sif data index type</param>
        /// <param name="numberOfEntriesInBucketStructure">Total number of Data entries in bucket structure </param>
        /// <param name="nextPosition">new file position to write to</param>
        /// <param name="numberOfDataSetsToRead">number of data set to read</param>
        /// <param name="onFirstDim">true if this is a call on the first dimension</param>
        /// <returns>positions of the data sets read</returns>
        public List<long> CreateSetInsertionOrderOfNonZeroPositions(SifIndexType sifIndexType, long numberOfEntriesInBucketStructure, long nextPosition,
            long numberOfDataSetsToRead, bool onFirstDim = true)
        {
            // Returns an empty list when every entry has already been consumed, because
            // numberOfLoops is then zero or less.
            List<long> listPositions = new();

            // Resets are done only on the first call of a read pass; later calls continue from
            // where the bucket stream was left.
            if (FirstTimeRead)
            {
                // first re reset the progress index so that we can start over, if we are re reading the file,for instance 
                // with bigger iterators since last round.
                DataSizeRead = 0;
                // Set the next position to what came as parameter.
                NextPosition = nextPosition;
                // Move the position in file to the down stream bucket position.
                BucketStream.Seek(NextPosition, SeekOrigin.Begin);
                FirstTimeRead = false;
            }

            // Reads at most the remaining entries. For example, with 100 entries, 80 already read
            // and a batch of 50, min(50, 20) gives 20 records.
            var numberOfLoops = Math.Min(numberOfDataSetsToRead, numberOfEntriesInBucketStructure - DataSizeRead);
            // The record size depends on the index type: 4 bytes per index plus an 8-byte
            // position. Reads and NextPosition steps must match the layout written by WriteId and
            // WriteData.
            switch (sifIndexType)
            {
                case SifIndexType.IndexForLRes:
                    // in_nameindex
                    // x

                    // +------------------+------------------+-------------------+------------------+
                    // | int bytes        | bytes            | bytes             |  long            |
                    // +------------------+------------------+-------------------+------------------+
                    // | in_indexPrimary_x1   | empty            | empty             | out_position1    |
                    // +------------------+------------------+-------------------+------------------+

                    // just get all to memory as well - we need the position to read data
                    for (int i = 0, n = (int)numberOfLoops; i < n; i++)
                    {
                        // read in_indexPrimary -- 4 bytes
                        var indexX = BinaryBucketReader.ReadInt32();
                        // read out_position -- 8 bytes
                        var outPos = BinaryBucketReader.ReadInt64();
                        // One 4-byte index plus one 8-byte position gives 12 bytes.
                        NextPosition += 12;
                        DataSizeRead++;
                        // Add the position to the list.
                        listPositions.Add(outPos);
                    }

                    break;
                case SifIndexType.IndexForLResIres:
                    // in_nameindex
                    // x y

                    // +------------------+------------------+-------------------+------------------+
                    // | int bytes        | bytes            | bytes             |  long            |
                    // +------------------+------------------+-------------------+------------------+
                    // | in_indexPrimary_x   | in_indexSecond_y | empty             | out_position1    |
                    // +------------------+------------------+-------------------+------------------+

                    // just get all to memory as well - we need the position to read data
                    for (int i2 = 0, n2 = (int)numberOfLoops; i2 < n2; i2++)
                    {
                        // read in_indexPrimary -- 4 bytes
                        var indexX = BinaryBucketReader.ReadInt32();
                        // read in_indexSecond -- 4 bytes
                        var indexY = BinaryBucketReader.ReadInt32();

                        // read out_position -- 8 bytes
                        var outPos = BinaryBucketReader.ReadInt64();
                        // Account for used record info in Bucket file:
                        NextPosition += 16;
                        // Two 4-byte indices plus one 8-byte position gives 16 bytes.
                        DataSizeRead++;
                        // Add the position to the list.
                        listPositions.Add(outPos);
                    }

                    break;
                case SifIndexType.IndexForLresIresIres:
                    // in_nameindex
                    // x z z

                    // +------------------+------------------+-------------------+------------------+
                    // | int bytes        | bytes            | bytes             |  long            |
                    // +------------------+------------------+-------------------+------------------+
                    // | in_indexPrimary_x| in_indexSecond_y | in_indexThird_z   | out_position1    |
                    // +------------------+------------------+-------------------+------------------+

                    // just get all to memory as well - we need the position to read data
                    for (int i3 = 0, n3 = (int)numberOfLoops; i3 < n3; i3++)
                    {
                        // read in_indexPrimary -- 4 bytes
                        var indexX = BinaryBucketReader.ReadInt32();
                        // read in_indexSecond -- 4 bytes
                        var indexY = BinaryBucketReader.ReadInt32();
                        // read in_indexThird -- 4 bytes
                        var indexZ = BinaryBucketReader.ReadInt32();

                        // read out_position -- 8 bytes
                        var outPos = BinaryBucketReader.ReadInt64();
                        // Three 4-byte indices plus one 8-byte position gives 20 bytes.
                        NextPosition += 20;
                        DataSizeRead++;
                        // Add the position to the list.
                        listPositions.Add(outPos);
                    }

                    break;
                // Only index types with one to three dimensions have a bucket layout; any other
                // type is rejected before anything is read.
                default:
                    throw new ApplicationException("BucketFileOne.CreateSetInsertionOrderOfNonZeroPositions -- Illegal index type for this operation.");
            }

            return listPositions;
        }

        /// <summary>
        /// Fill the scratch file with object of type T, represents a data set or an SIE directory entry,
        /// in a sorted order based on the structure's access indexes and then by position
        /// Only implemented for BucketFileOne class
        /// </summary>
        /// <param name="name">Name of data type</param>
        /// <param name="listOfPositions">List of positions to get the data from</param>
        /// <param name="sizeToRead"></param>
        /// <param name="addChainedData">Flag to true if we need all the dynamic chained data</param>
        /// <returns>the data read, including chained data</returns>
        public List<ISifData?> GetAllFromListOfPositions(string name, IEnumerable<long> listOfPositions, long sizeToRead, bool addChainedData = false)
        {
            // Follows chains breadth-first. First the given positions are read, then each chained
            // position they return, then the chains of those, until no chains remain.
            var _dataToReturn = new List<ISifData?>();
            var positionRead = new List<long>(listOfPositions);
            var positionChained = new List<long>();
            while (positionRead.Count > 0)
            {
                // Positions are sorted so the backing storage is read in ascending file order
                // within each round.
                positionRead.Sort();
                foreach (long postion in positionRead)
                {
                    var sifDataAndChainedPosition = _backingStorage.GetDataOnPositionAndPositionOfChainedData(name, postion);
                    // A null data item is skipped, but its chain link is still followed.
                    if (sifDataAndChainedPosition.Item1 != null)
                    {
                        _dataToReturn.Add(sifDataAndChainedPosition.Item1);
                    }
                    // A chained position of -1 or less marks the end of a chain.
                    if (sifDataAndChainedPosition.Item2 > -1)
                    {
                        positionChained.Add(sifDataAndChainedPosition.Item2);
                    }
                }
                // A copy is needed because positionChained is cleared and reused in the next
                // round.
                positionRead = new List<long>(positionChained);                
                positionChained.Clear();
            }

            return _dataToReturn;
        }

        /// <summary>
        /// Hides the base Close so the backing storage is closed as well; a call made through a
        /// base-typed reference skips it.
        /// </summary>
        public new void Close()
        {
            base.Close();
            _backingStorage.Close();
        }

        /// <summary>
        /// Hides the base Dispose; a call made through a base-typed reference or IDisposable
        /// disposes only the bucket stream.
        /// </summary>
        public new void Dispose()
        {
            base.Dispose();
            (_backingStorage as IDisposable)?.Dispose();
        }

        public double[] GetNonStruct(long position)
        {
            return _backingStorage.GetDataNonStruct(position);
        }

        /// <summary>
        /// Records of a backup file is: UpdatePositionAdministrator
        ///
        /// +------------------+------------------+-------------------+------------------+-----------------+
        /// | long,            |  long            | long              |  int             |  int            |
        /// +------------------+------------------+-------------------+------------------+-----------------+
        /// | position to this | posPrevData      | position new      | out_index        |  size           |
        /// +------------------+------------------+-------------------+------------------+-----------------+
        /// | j                | nextPosition     | newPositionNoData |   n              |  backing store  |
        /// +------------------+------------------+-------------------+------------------+-----------------+
        /// </summary>
        /// <param name="data"></param>
        /// <param name="numberOfSetsLeft"></param>
        /// <param name="positionToPreviousSet">position of previous record in data file</param>
        /// <returns>where the position is in the bucket file</returns>
        /// <exception cref="Exception">When something goes wrong</exception>
        public long AddDataOnlyNonStruct(double[] data, long numberOfSetsLeft, long positionToPreviousSet)
        {
            // Writes only to the backing storage, not to the bucket file, and returns the storage
            // position where the data begins.
            return WriteDataWithRepeatedIndex(data, numberOfSetsLeft, positionToPreviousSet);
        }

        /// <summary>
        /// Fill the scratch file with object of type T, represents a data set or an SIE directory entry,
        /// in a sorted order based on the structure's access indexes and then by position
        /// Only implemented for BucketFileOne class
        /// Used when numberOfEntriesInBucket &lt; 20
        /// </summary>
        /// <param name="startPositionAtFile">start position in bucket structure of this bucket</param>
        /// <param name="sifIndexType">Type of sif data index type</param>
        public List<ISifData> GetAllDataCardInBucket(string name, long startPositionAtFile, int numberOfEntriesInBucket, SifIndexType sifIndexType)
        {
            // Need to fill out the index to get all the index positions in bucket!! This should only happen for buckets with  numberOfEntriesInBucket < 20!!
            // Fill the index info
            List<long> positionIndices = new();

            // Reads numberOfEntriesInBucket consecutive records starting at startPositionAtFile.
            // The record size depends on the index type, as in
            // CreateSetInsertionOrderOfNonZeroPositions.
            BucketStream.Seek(startPositionAtFile, SeekOrigin.Begin);

            switch (sifIndexType)
            {
                case SifIndexType.IndexForLRes:
                    // in_nameindex
                    // x
                    // just get all to memory as well - we need the position to read data
                    for (int i = 0, n = numberOfEntriesInBucket; i < n; i++)
                    {
                        // read in_indexPrimary -- 4 bytes
                        var indexX = BinaryBucketReader.ReadInt32();
                        // read out_position -- 8 bytes
                        var outPos = BinaryBucketReader.ReadInt64();
                        positionIndices.Add(outPos);
                    }

                    break;
                case SifIndexType.IndexForLResIres:
                    // in_nameindex
                    // x y
                    // just get all to memory as well - we need the position to read data
                    for (int i2 = 0, n2 = numberOfEntriesInBucket; i2 < n2; i2++)
                    {
                        // read in_indexPrimary -- 4 bytes
                        var indexX = BinaryBucketReader.ReadInt32();
                        // read in_indexSecond -- 4 bytes
                        var indexY = BinaryBucketReader.ReadInt32();
                        // read out_position -- 8 bytes
                        var outPos = BinaryBucketReader.ReadInt64();
                        // Add the position to the list.
                        positionIndices.Add(outPos);
                    }

                    break;
                case SifIndexType.IndexForLresIresIres:
                    // in_nameindex
                    // x z z
                    // just get all to memory as well - we need the position to read data
                    for (int i3 = 0, n3 = numberOfEntriesInBucket; i3 < n3; i3++)
                    {
                        // read in_indexPrimary -- 4 bytes
                        var indexX = BinaryBucketReader.ReadInt32();
                        // read in_indexSecond -- 4 bytes
                        var indexY = BinaryBucketReader.ReadInt32();
                        // read in_indexThird -- 4 bytes
                        var indexZ = BinaryBucketReader.ReadInt32();
                        // read out_position -- 8 bytes
                        var outPos = BinaryBucketReader.ReadInt64();
                        positionIndices.Add(outPos);
                    }

                    break;
                default:
                    throw new ApplicationException("BucketFileOne.GetDataInBucket -- Illegal index type for this operation.");
            }

            // Chained data is always included, so one bucket entry can yield several data items.
            List<ISifData> listData = new();
            foreach (long item in positionIndices)
            {
                listData.AddRange(_backingStorage.GetDataOnPosition(name, item, true));
            }

            return listData;
        }

        /// <summary>
        /// Return number of sets left -- use to calculate end position.
        /// </summary>
        /// <param name="positionToPreviousSet">position pointer of previous set</param>
        /// <returns></returns>
        public long GetNumberOfSetsLeft(long positionToPreviousSet)
        {
            return _backingStorage.GetNumberOfSetsLeft(positionToPreviousSet);
        }

        // This should never be reached - but the interface member need to be implemented.
        public List<double[]> GetNextForWhichRepeatedIndexIsLegal(long positionToStartOfLinkedList)
        {
            throw new NotImplementedException("NotImplementedException -- BucketFileOne.GetNextForWhichRepeatedIndexIsLegal -- Don't use with SupLRes");
        }

        // This should never be reached - but the interface member need to be implemented.
        public double[] Get(long position)
        {
            throw new NotImplementedException("NotImplementedException -- BucketFileOne.Get -- Don't use with SupLRes");
        }

        /// <summary>
        /// Records added when AddLinkedDataWithRepeatedIndex is called the first time are:
        /// 1. Will write index when AddDataOnlyNonStruct is called
        /// ---------------------------
        /// 2. UpdatePositionAdministrator - the first one: AddDataOnlyNonStruct ---
        ///
        /// +------------------+------------------+-------------------+------------------+-----------------+
        /// | long             |  long            | long              |  int             |  int            |
        /// +------------------+------------------+-------------------+------------------+-----------------+
        /// | position to this |  posPrevData     | position of new   | out_index        |  size           |
        /// +------------------+------------------+-------------------+------------------+-----------------+
        /// | j                | nextPosition     | newPositionNoData |   n              |  backing store  |
        /// +------------------+------------------+-------------------+------------------+-----------------+
        /// 3. BucketFile Add to this file position
        /// +------------------+------------------+-------------------+------------------+
        /// | int              |  int             |      long         |        long      |
        /// +------------------+------------------+-------------------+------------------+
        /// | index1           | index2           |  out_position     |     positionChain| -- argh we don't know, we have to add this whenever we have the chained index.
        /// +------------------+------------------+-------------------+------------------+
        /// </summary>
        /// <param name="data"></param>
        /// <param name="numberOfSetsLeft"></param>
        /// <param name="positionToPreviousDataSet">position of previous record in bucket file</param>
        /// <returns>where the position is in the bucket file</returns>
        /// <exception cref="Exception">When something goes wrong</exception>
        public long AddLinkedDataWithRepeatedIndex(double[] data, long numberOfSetsLeft, long positionToPreviousDataSet)
        {
            // Same as AddDataOnlyNonStruct. The returned backing position is what the caller later
            // stores through UpdatePositionForLinkedDataWithRepeatedIndex.
            return WriteDataWithRepeatedIndex(data, numberOfSetsLeft, positionToPreviousDataSet);
        }

        private long WriteDataWithRepeatedIndex(double[] data, long numberOfSetsLeft, long positionToPreviousSet)
        {
            // The position must be captured before AddData, because AddData advances NextPosition
            // past the new set.
            var postionToBackingStorage = _backingStorage.NextPosition;
            _backingStorage.AddData(data, numberOfSetsLeft, positionToPreviousSet);
            return postionToBackingStorage;
        }

        /// <summary>
        /// Records of a backup file is: UpdatePositionAdministrator
        ///
        /// +------------------+------------------+-------------------+------------------+-----------------+
        /// | long,            |  long            | long              |  int             |  int            |
        /// +------------------+------------------+-------------------+------------------+-----------------+
        /// | physical index   | posPrevData      | position new      | out_index        |  size           |
        /// +------------------+------------------+-------------------+------------------+-----------------+
        /// | j                | nextPosition     | newPositionNoData |   n              |  backing store  |
        /// +------------------+------------------+-------------------+------------------+-----------------+
        /// </summary>
        /// <param name="data"></param>
        /// <param name="numberOfSetsLeft"></param>
        /// <param name="positionToPreviousSet"></param>
        /// <exception cref="Exception"></exception>
        private void WriteData(double[] data, long numberOfSetsLeft, long positionToPreviousSet)
        {
            // This 8-byte position directly follows the index written by WriteId, which completes
            // the bucket record read back by GetPosition.
            BinaryBucketWriter.Write(_backingStorage.NextPosition);
            _backingStorage.AddData(data, numberOfSetsLeft, positionToPreviousSet);
        }
    }
}
