/*
 * A bucket-organised file of double sets keyed by ISifIndex. Sets are added with an id, or without
 * one, together with a count of sets left and the previous set's position, and WriteId records an
 * index at a position. Positions inside a bucket are found from the bucket's start position and
 * entry count. They are then turned into ISifData lists by name or by IDataGroupTable. Sets whose
 * index may repeat are read as a linked list from its start position.
 */
using System.Collections.Generic;

namespace MELVENIX.Sesam.SifApi.Core;

public interface IBucketFile
{
    void FlushBuffer();
    void Close();

    void WriteId(ISifIndex id, long position);

    long AddDataOnlyNonStruct(double[] data, long numberOfSetsLeft, long positionToPreviousSet);

    long GetPosition(long startPositionAtFile, int numberOfEntriesInBucket, ISifIndex iSifIndex);
    long GetNextPositionInBucket(long startPositionAtFile, SifIndexType sifIndexType);
    /// <summary>
    /// The out storagePositionForNewPosition is the value that
    /// UpdatePositionForLinkedDataWithRepeatedIndex takes next, together with the position of the
    /// new data set.
    /// </summary>
    long GetPositionForLinkedDataWithRepeatedIndex(long startPositionAtFile, int numberOfEntriesInBucket, ISifIndex iSifIndex, out long storagePositionForNewPosition);
    long GetNextFilePosition();
    long GetNumberOfSetsLeft(long positionToPreviousSet);
    List<double[]> GetNextForWhichRepeatedIndexIsLegal(long positionToStartOfLinkedList);
    void UpdatePositionForLinkedDataWithRepeatedIndex(long storagePositionForNewPosition, long positionToThisDataSet);
    long AddLinkedDataWithRepeatedIndex(double[] data, long numberOfSetsLeft, long positionToPreviousDataSet);
    void Add(ISifIndex id, double[] data, long numberOfSetsLeft, long positionToPreviousSet);
    double[] GetNonStruct(long position);
    bool FirstTimeRead { set; }
    List<long> CreateSetInsertionOrderOfNonZeroPositions(SifIndexType sifIndexType, long numberOfEntriesInBucketStructure, long nextPosition, long numberOfDataSetsToRead, bool onFirstDim = true);
    
    List<ISifData> GetAllFromListOfPositions(string name, IEnumerable<long> listOfPositions, long sizeToRead, bool addChainedData = false);
    List<ISifData> GetAllDataCardInBucket(string name, long startPositionAtFile, int numberOfEntriesInBucket, SifIndexType sifIndexType);

    List<ISifData> Get(string name, long position, bool addChainedData);
    List<ISifData> Get(string name, List<long> positions, bool addChainedData);
    List<ISifData> Get(IDataGroupTable dataGroupTable, long position, bool addChainedData);
    List<ISifData> Get(IDataGroupTable dataGroupTable, List<long> positions, bool addChainedData);
}
