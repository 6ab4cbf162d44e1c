/*
 * Groups indices into fixed-size buckets, first by data type name and then by a bucket index code
 * computed from each index and the divisor. The first index that falls into a bucket creates its
 * definition at the data type's running file position, and that position then moves forward by the
 * bucket's byte size. Later indices in the same bucket only widen its min/max range and raise its
 * count. Close, which Dispose also calls, closes every bucket definition. For example, with
 * divisor 10 and a two-index type, each bucket holds 10*10 = 100 entries of 16 bytes, so
 * successive buckets start at 0, 1600, 3200.
 */
using MELVENIX.Sesam.SifApi.Core;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace MELVENIX.Sesam.Sif.Decoder;

public class SifBucketHandler : ISifBucketHandler, IDisposable
{
    /// <summary>
    /// Per data type name: its bucket map and the next free position in its file.
    /// </summary>
    private readonly SortedDictionary<string, ISifBucketHandlerData> _sortedSifBucketData;
    private readonly int _indexCodeDivisor;

    public SifBucketHandler(string userFolder, int indexCodeDivisor)
    {
        _indexCodeDivisor = indexCodeDivisor;
        _sortedSifBucketData = new SortedDictionary<string, ISifBucketHandlerData>();
    }

    /// <summary>
    /// A new data type is registered before its bucket is worked out, so it stays even if the
    /// index-count lookups below throw.
    /// </summary>
    public void Add(string dataTypeName, ISifIndex sifIndex)
    {
        if (!_sortedSifBucketData.TryGetValue(key: dataTypeName, value: out ISifBucketHandlerData? sifBucketHandlerData))
        {
            sifBucketHandlerData = SifBucketHandlerDataFactory.Create(sortedBucketData: new SortedDictionary<ISifIndex, ISifBucketDefinition>());
            _sortedSifBucketData.Add(key: dataTypeName, value: sifBucketHandlerData);
        }

        // Indices that give the same code here share one bucket definition.
        ISifIndex bucketIndex = SifIndexCode.GetIndexCodeForBuckets(sifIndex: sifIndex, indexCodeDivisor: _indexCodeDivisor);
        
        if (!sifBucketHandlerData.SortedBucketData.TryGetValue(key: bucketIndex, value: out ISifBucketDefinition? sifBucketDefinition))
        {
            // The bucket starts at the position reserved so far, before it is advanced below.
            sifBucketDefinition = SifBucketDefinitionFactory.Create(filePositionInBucketStructure: sifBucketHandlerData.PositionAtFile, firstEntry: sifIndex);
            sifBucketDefinition.MaximalNumberOfEntriesInBucket = (int)GetNumberOfEntriesInBucket(dataTypeName: dataTypeName, dataTypeNumberOfIndices: CoreDefinitions.GetInfoAboutIndexInfo(name: dataTypeName));
            // Space for a full bucket is reserved at once, whatever number of entries it ends up
            // holding.
            sifBucketHandlerData.PositionAtFile += IncrementPositionAtFile(dataTypeName: dataTypeName);
            sifBucketHandlerData.SortedBucketData.Add(key: bucketIndex,value: sifBucketDefinition);
        }
        else
        {
            sifBucketDefinition.UpdateMinMaxIndexIfNeeded(sifIndex: sifIndex);
            sifBucketDefinition.IncrementCurrentNumberOfEntriesInBucket(sifIndex);
        }
    }

    public void Dispose()
    {
        Close();
    }

    public void Close()
    {
        foreach (var keyValue in _sortedSifBucketData)
        {
            foreach (var secondKeyValue in keyValue.Value.SortedBucketData)
            {
                secondKeyValue.Value.Close();
            }
        }
    }

    /// <summary>
    /// Sets the size of the positions.
    /// </summary>
    private long IncrementPositionAtFile(string dataTypeName)
    {
        var dataTypeNumberOfIndices = CoreDefinitions.GetInfoAboutIndexInfo(name: dataTypeName);
        // Bytes per entry grow by 4 per extra int32 index: 12 for 0 or 1 index, 20 for 3, and any
        // other count throws.
        switch (dataTypeNumberOfIndices)
        {
            case 0 or 1:
                return GetNumberOfEntriesInBucket(dataTypeName: dataTypeName, 1) * 12;
            case 2:
                // For a two-dimensional array we have two indices, each int32 (4 bytes), 
                // and the values are stored as an array of double (8 bytes), i.e. 4+4+8 = 16 bytes
                return GetNumberOfEntriesInBucket(dataTypeName: dataTypeName, 2) * 16;
            case 3:
                return GetNumberOfEntriesInBucket(dataTypeName: dataTypeName, 3) * 20;
            default:
                throw new NotImplementedException(
                    $"SifBucketHandler.IncrementPositionAtFile - Undefined number of indices for data type = {dataTypeName.ToString(provider: CultureInfo.InvariantCulture)} - dataTypeNumberOfIndices = {CoreDefinitions.GetInfoAboutIndexInfo(name: dataTypeName).ToString(provider: CultureInfo.InvariantCulture)}");
        }
    }

    /// <summary>
    /// Capacity is the divisor raised to the number of indices, treating 0 like 1: with divisor 10,
    /// a three-index type gives 1000.
    /// </summary>
    private long GetNumberOfEntriesInBucket(string dataTypeName, int dataTypeNumberOfIndices)
    {
        switch (dataTypeNumberOfIndices)
        {
            case 0 or 1:
                return _indexCodeDivisor;
            case 2:
                return _indexCodeDivisor * _indexCodeDivisor;
            case 3:
                return _indexCodeDivisor * _indexCodeDivisor * _indexCodeDivisor;
            default:
                throw new NotImplementedException(
                    $"SifBucketHandler.GetNumberOfEntriesInBucket - Undefined number of indices for data type = {dataTypeName.ToString(provider: CultureInfo.InvariantCulture)} - dataTypeNumberOfIndices = {dataTypeNumberOfIndices.ToString(provider: CultureInfo.InvariantCulture)}");
        }
    }
}
