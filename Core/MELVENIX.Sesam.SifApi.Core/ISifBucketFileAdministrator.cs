/*
 * Administers bucketed ISifData for one data type. Data is added by index, by raw position, or as
 * sets whose index may repeat. Buckets are created from a first and last index with an entry
 * count, or from a map of indices to position arrays. CompleteSinBucketStructure and Complete
 * finish the structures. Reads return double arrays or ISifData cards in several ways: by index
 * (optionally filling data into memory, with dataFound reporting success), as the next card, as a
 * whole bucket, or from a list of positions. Nonzero positions can be listed in insertion order.
 */
using System.Collections.Generic;

namespace MELVENIX.Sesam.SifApi.Core;

public interface ISifBucketFileAdministrator : ISifBucketFileAdm<ISifData>
{
    bool AllDataInMemory { get; }
    void FlushBuffer();
    void Close();
    long AddData(double[] data, long numberOfSetsLeft, long positionToPreviousSet);

    void CreateBuckets(Dictionary<ISifIndex, long[]> list);

    void StoreBucketInformation(ISifIndex id, long position);    // For old buckets, i.e., created when id followed subsequent increments

    void CreateBucket(ISifIndex first, ISifIndex last, int numberOfEntries);

    void CompleteSinBucketStructure();

    double[] GetData(ISifIndex id, bool fillDataInMemory, bool alwaysThrowWhenIndexIsMissing = false);

    double[] GetData(ISifIndex id, IDataGroupTable dataGroupTable, bool fillDataInMemory, bool alwaysThrowWhenIndexIsMissing = false);

    List<ISifData> GetDataCard(ISifIndex id, IDataGroupTable dataGroupTable, bool fillDataInMemory, out bool dataFound);

    List<ISifData> GetDataCard(ISifIndex id, string name, bool fillDataInMemory, out bool dataFound);
    void SetFirstTimeReadAll();
    List<ISifData> GetNextDataCard(string name, SifIndexType sifIndexType);
    List<ISifData> GetAllDataCardInBucket(string name, ISifBucketDefinition sifBucketDefinition, SifIndexType sifIndexType);
    List<long> CreateSetInsertionOrderOfNonZeroPositions(SifIndexType sifIndexType, long numberOfDataSetsToRead, bool onFirstDim = true);

    List<ISifData> GetAllFromListOfPositions(string name, IEnumerable<long> listOfPositions, long sizeToRead, bool addChainedData = false);
    void AddForOneBucketOnly(ISifIndex id, double[] data);
    void AddDataForWhichRepeatedIndexIsLegal(ISifIndex id, double[] data, bool firstTime);
    void Complete();
    void Add(ISifIndex id, double[] data);
    int TotalNumberOfEntriesInBucketStructure { get; }
    void Add(ISifIndex id, long position);
}
