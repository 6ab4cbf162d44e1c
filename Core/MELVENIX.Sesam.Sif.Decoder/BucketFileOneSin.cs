using MELVENIX.Sesam.SifApi.Core;

using System;
using System.Collections.Generic;
using System.IO;

namespace MELVENIX.Sesam.Sif.Decoder
{
    /// <summary>
    /// Bucket file for SIN input: the bucket stream is written only through Add(id, position), and
    /// data is read from a caller-provided SIN stream through the group-table Get overloads.
    /// </summary>
    public class BucketFileOneSin: BucketFileOneBase, IBucketFile
    {
        private readonly IBackingStorage _backingStorage;
        /// <summary>
        /// The SIN stream is passed in by the caller, unlike BucketFileOne, which creates its
        /// backing file from a name.
        /// </summary>
        public BucketFileOneSin(string fileNameBucket, Stream sinBackingStorage) : base(fileNameBucket)
        {
            _backingStorage = BackingStorageFactory.CreateSin(sinBackingStorage);
        }

        public void FlushBuffer()
        {
            throw new NotImplementedException("NotImplementedException -- BucketFileOneSin.FlushBuffer - only for SIF/SIU.");
        }

        /// <summary>
        /// Stored but not read by this class.
        /// </summary>
        public bool FirstTimeRead { get; set; }

        public long AddDataOnlyNonStruct(double[] data, long numberOfSetsLeft, long positionToPreviousSet)
        {
            // This should not be used for SIN - but the code is cef6d and cw9
            throw new NotImplementedException("NotImplementedException -- BucketFileOneSin.AddDataOnlyNonStruct");
        }

        public double[] GetNonStruct(long position)
        {
            // This should not be used for SIN - but the code is cef6d and cw9
            throw new NotImplementedException("NotImplementedException -- BucketFileOneSin.GetNonStruct");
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
            // This should not be used for SIN - but the code is cef6d and cw9
            throw new NotImplementedException("NotImplementedException -- BucketFileOneSin.CreateSetInsertionOrderOfNonZeroPositions");
        }

        public List<ISifData?> GetAllFromListOfPositions(string name, IEnumerable<long> listOfPositions, long sizeToRead, bool addChainedData = false)
        {
            // This should not be used for SIN - but the code is cef6d and cw9
            throw new NotImplementedException("NotImplementedException -- BucketFileOneSin.GetAllFromListOfPositions");
        }

        public List<ISifData?> Get(string name, long position, bool addChainedData)
        {
            // This should never be reached - but the interface member need to be implemented.
            throw new NotImplementedException("NotImplementedException -- BucketFileOneSin.Get -- long position, For SupLRes SIF/SIU");
        }

        public List<ISifData?> Get(string name, List<long> positions, bool addChainedData)
        {
            // This should never be reached - but the interface member need to be implemented.
            throw new NotImplementedException("NotImplementedException -- BucketFileOneSin.Get -- List<long> positions, For SupLRes SIF/SIU");
        }

        /// <summary>
        /// Fill the scratch file with object of type T, represents a data set or an SIE directory entry,
        /// in a sorted order based on the structure's access indexes and then by position
        /// Only implemented for BucketFileOne class
        /// </summary>
        /// <param name="name">Name of data type</param>
        /// <param name="startPositionAtFile">start position in bucket structure of this bucket</param>
        /// <param name="numberOfEntriesInBucket"></param>
        /// <param name="sifIndexType">Type of sif data index type</param>
        public List<ISifData> GetAllDataCardInBucket(string name, long startPositionAtFile, int numberOfEntriesInBucket, SifIndexType sifIndexType)
        {
            // Need to fill out the index to get all the index positions in bucket!! This should only happen for buckets with  numberOfEntriesInBucket < 20!!
            // Fill the index info
            List<long> positionIndices = new();

            // Same record layout and reading as BucketFileOne.GetAllDataCardInBucket, but the data
            // comes from the SIN backing storage.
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
            // This should not be used for SIN - but the code is cef6d and cw9
            throw new NotImplementedException("NotImplementedException -- BucketFileOneSin.GetNumberOfSetsLeft");
        }

        // This should never be reached - but the interface member need to be implemented.
        public List<double[]> GetNextForWhichRepeatedIndexIsLegal(long positionToStartOfLinkedList)
        {
            throw new NotImplementedException("NotImplementedException -- BucketFileOneSin.GetNextForWhichRepeatedIndexIsLegal");
        }

        public long AddLinkedDataWithRepeatedIndex(double[] data, long numberOfSetsLeft, long positionToPreviousDataSet)
        {
            // This should not be used for SIN - but the code is cef6d and cw9
            throw new NotImplementedException("NotImplementedException -- BucketFileOneSin.AddLinkedDataWithRepeatedIndex");
        }

        public void Add(ISifIndex id, double[] data, long numberOfSetsLeft, long positionToPreviousSet)
        {
            throw new NotImplementedException("NotImplementedException -- BucketFileOneSin.Add");
        }

        public List<ISifData?> Get(IDataGroupTable dataGroupTable, long position, bool addChainedData)
        {
            // A negative position means the index was not found, so an empty list is returned
            // without touching storage.
            if (position < 0)
            {
                return new List<ISifData?>();
            }

            return _backingStorage.GetDataOnPosition(dataGroupTable, position, addChainedData);
        }

        public List<ISifData?> Get(IDataGroupTable dataGroupTable, List<long> positions, bool addChainedData)
        {
            return _backingStorage.GetDataListOfPositions(dataGroupTable, positions, addChainedData);
        }

        /// <summary>
        /// The position is written directly, because SIN data already exists in the backing stream
        /// and nothing is appended.
        /// </summary>
        public void Add(ISifIndex id, long position)
        {
            WriteId(id, position);
        }
    }
}
