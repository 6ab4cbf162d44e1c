/*
 * Provides shared read and write helpers for model file administrators that keep card data in
 * bucket files, keyed by trimmed upper-case card names. Card and extended reads dispatch on the
 * index type. They build a single, pair or triplet index from the first one to three entries of id
 * and pass it, with the bucket administrator found in ModelData, to virtual hooks that derived
 * classes override; the base hooks throw. Text reads come from two lazily created in-memory maps,
 * one keyed by name and then by numeric id, the other by name only. Writes of non-structured data
 * go through AddDataTypeNonStructBase, which keeps each name's dimension in the bucket index
 * administration and caches the dimension used last.
 */
using MELVENIX.Sesam.SifApi.Core;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;

namespace MELVENIX.Sesam.Sif.Decoder
{
  public class SifModelFileAdministratorBase<TW, TX> : SifBucketFileAdm<TX> where TW : ISifTextData
                                                                            where TX : class, ISifBucketFileAdm<TW>
  {
    /// <summary>
    /// Passed as the in-memory data count when a new bucket file administrator is created for a
    /// card name.
    /// </summary>
    protected const int NumberOfDataInMemory = 100;
    /// <summary>
    /// Handed to each new bucket file administrator; both constructors set it.
    /// </summary>
    protected readonly string UserFolder;
    /// <summary>
    /// Caches the last dimension that was written so that runs of the same card skip the dictionary
    /// lookup. The "FDA" start value holds a null dimension, so the fast path is skipped until a
    /// dimension has been cached.
    /// </summary>
    private (string, ISifDataTypeDimension) _nameAndDimension = ("FDA", null);
    /// <summary>
    /// Holds the dimension of each card name. Only the three-argument constructor sets it, and
    /// AddDataTypeNonStructBase calls it whenever its cache misses, so writes need that
    /// constructor.
    /// </summary>
    protected readonly IBucketIndexAdministrator BucketIndexAdministration;

    /// <summary>
    /// Passed to each new bucket file administrator as its limit on buffered sets; the one-argument
    /// constructor sets it to 1.
    /// </summary>
    private int MaxNumberOfSetsInBuffer { get; }
    /// <summary>
    /// Read from the global configuration when the instance is constructed, and used as the bucket
    /// size for new administrators.
    /// </summary>
    protected readonly int SizeOfBuckets = GlobalConfiguration.SizeOfBuckets;

    /// <summary>
    /// Maps a card name to its entries for lookups by name alone; Lazy defers creating the
    /// dictionary until Value is first read.
    /// </summary>
    protected readonly Lazy<CachedKeyValueSortedDictionary<string, List<TW>>> DataNonIndexed = new();

    // Text Data
    protected readonly Lazy<SortedDictionary<string, SortedDictionary<long, List<TW>>>> TextDataIndexed = new();

    public SifModelFileAdministratorBase(string userFolder)
    {
      UserFolder = userFolder;
      MaxNumberOfSetsInBuffer = 1;
    }

    public SifModelFileAdministratorBase(string userFolder, IBucketIndexAdministrator bucketIndexAdministration, int maxNumberOfSetsInBuffer)
    {
      UserFolder = userFolder;
      BucketIndexAdministration = bucketIndexAdministration;
      MaxNumberOfSetsInBuffer = maxNumberOfSetsInBuffer;
    }

    /// <summary>
    /// protected string GetText
    /// </summary>
    /// <exception cref="NotImplementedException"></exception>
    protected virtual string GetText(List<TW> list)
    {
      // ReadTextBase calls this hook, so a derived class must override it before text can be read
      // as a string.
      throw new NotImplementedException("NotImplementedException -- SifModelFileAdministratorBase.GetText");
    }

    /// <summary>
    /// protected virtual double[] GetNonStructuredDataBucketFileAdministrator
    /// </summary>
    /// <exception cref="NotImplementedException"></exception>
    protected virtual double[] GetNonStructuredDataBucketFileAdministrator(string name, TX bucketFileAdmInt, ISifIndex id)
    {
      throw new NotImplementedException("NotImplementedException -- SifModelFileAdministratorBase.GetNonStructuredDataBucketFileAdmInt");
    }

    /// <summary>
    /// protected virtual List-SifData GetCardDataBucketFileAdministrator
    /// </summary>
    /// <exception cref="NotImplementedException"></exception>
    protected virtual List<ISifData> GetCardDataBucketFileAdministrator(string name, TX bucketFileAdmInt, ISifIndex id)
    {
      throw new NotImplementedException("NotImplementedException -- SifModelFileAdministratorBase.GetCardDataBucketFileAdministrator");
    }

    /// <summary>
    /// protected List-SifData ReadCardBase
    /// </summary>
    protected List<ISifData> ReadCardBase(string name, long[] id, SifIndexType indexType)
    {
      // Single, Pair and Triplet read one, two or three entries of id, so id must hold at least
      // that many. An unknown name or any other index type gives an empty list, not an error.
      switch (indexType)
      {
        case SifIndexType.Single:
          if (ModelData.TryGetValue(name, out TX bFAO))
          {
            return GetCardDataBucketFileAdministrator(name, bFAO, SifIndexFactory.Create((int)id[0]));
          }
          else
          {
            return new List<ISifData>();
          }
        case SifIndexType.Pair:
          if (ModelData.TryGetValue(name, out TX bFAT))
          {
            // Example: id {12, 3} with Pair becomes SifIndexFactory.Create(12, 3), handed to the
            // override together with the administrator for name.
            return GetCardDataBucketFileAdministrator(name, bFAT, SifIndexFactory.Create((int)id[0], (int)id[1]));
          }
          else
          {
            return new List<ISifData>();
          }
        case SifIndexType.Triplet:
          if (ModelData.TryGetValue(name, out TX bFATr))
          {
            return GetCardDataBucketFileAdministrator(name, bFATr, SifIndexFactory.Create((int)id[0], (int)id[1], (int)id[2]));
          }
          else
          {
            return new List<ISifData>();
          }
        default:
          return new List<ISifData>();
      }
    }

    /// <summary>
    /// protected double[] ReadExtBase
    /// </summary>
    protected double[] ReadExtBase(string name, long[] id, SifIndexType indexType)
    {
      // Follows the same dispatch as ReadCardBase but returns raw doubles. A missing name or an
      // unhandled index type gives an empty array.
      switch (indexType)
      {
        case SifIndexType.Single:
          if (ModelData.TryGetValue(name, out TX bFAO))
          {
            return GetNonStructuredDataBucketFileAdministrator(name, bFAO, SifIndexFactory.Create((int)id[0]));
          }
          else
          {
            return Array.Empty<double>();
          }
        case SifIndexType.Pair:
          if (ModelData.TryGetValue(name, out TX bFAT))
          {
            return GetNonStructuredDataBucketFileAdministrator(name, bFAT, SifIndexFactory.Create((int)id[0], (int)id[1]));
          }
          else
          {
            return Array.Empty<double>();
          }
        case SifIndexType.Triplet:
          if (ModelData.TryGetValue(name, out TX bFATr))
          {
            return GetNonStructuredDataBucketFileAdministrator(name, bFATr, SifIndexFactory.Create((int)id[0], (int)id[1], (int)id[2]));
          }
          else
          {
            return Array.Empty<double>();
          }
        default:
          return Array.Empty<double>();
      }
    }

    /// <summary>
    /// protected double[] ReadAllRangeBase
    /// </summary>
    /// <exception cref="NotImplementedException"></exception>
    protected double[] ReadAllRangeBase(string cardName, SifIndexType indexType)
    {
      throw new NotImplementedException("NotImplementedException -- SifModelFileAdministratorBase.ReadAllRangeBase");
    }

    protected virtual bool ReadTextBase(string cardName, long[] id, SifIndexType indexType, out string text)
    {
      throw new NotImplementedException("NotImplementedException -- SifModelFileAdministratorBase.ReadTextBase");
    }

    /// <summary>
    /// Ignores the index type. It looks up id[0] in the indexed map and tries the non-indexed map
    /// only if the name is absent there. A name that is in the indexed map but lacks id[0] gives
    /// false with no fallback. It returns true only when GetText yields non-empty text, and text is
    /// always assigned.
    /// </summary>
    protected virtual bool ReadTextBase(string cardName, long[] id, out string text)//SifIndexType indexType is not relevant here
    {
      string nameOfData = cardName.ToUpperInvariant().Trim();
      if (TextDataIndexed.Value.TryGetValue(nameOfData, out var orderedByLong))
      {
        // read it from memory
        if (orderedByLong.TryGetValue(id[0], out var list))
        {
          text = GetText(list);
          return text != string.Empty;
        }
      }
      else if (DataNonIndexed.Value.TryGetValue(nameOfData, out var list))
      {
        text = GetText(list);
        return text != string.Empty;
      }
      text = string.Empty;
      return false;
    }

    /// <summary>
    /// Uses the same lookup order as the bool overload but returns the stored list itself, so a
    /// caller that changes it changes the map. A miss returns a new empty list.
    /// </summary>
    protected virtual List<TW> ReadTextBase(string cardName, long[] id)//SifIndexType indexType is not relevant here
    {
      string nameOfData = cardName.ToUpperInvariant().Trim();
      if (TextDataIndexed.Value.TryGetValue(nameOfData, out var orderedByLong))
      {
        // read it from memory
        if (orderedByLong.TryGetValue(id[0], out var list))
        {
          return list;
        }
      }
      else if (DataNonIndexed.Value.TryGetValue(nameOfData, out var list))
      {
        return list;
      }
      return new List<TW>();
    }

    /// <summary>
    /// Looks only in the non-indexed map; a hit returns the stored list instance.
    /// </summary>
    protected virtual List<TW> ReadAllBase(string cardName)
    {
      if (DataNonIndexed.Value.TryGetValue(cardName.ToUpperInvariant().Trim(), out var data))
      {
        return data;
      }
      return new List<TW>();
    }



    protected virtual void AddDataTypeNonStructBase(string dataTypeName,
                                                    int hierarchyRef,
                                                    SifIndexType sifIndexType,
                                                    ISifIndex sifIndex,
                                                    double[] data)
    {
      var nOfDataInMemory = NumberOfDataInMemory;
      // Trimming and upper-casing in this order gives the same key as the read methods' order,
      // since upper-casing leaves whitespace unchanged.
      var key = dataTypeName.Trim().ToUpperInvariant();
      // Fast path: the name matches the previous write and a dimension is cached, so neither
      // ContainsKey nor the index administration is consulted.
      if (key == _nameAndDimension.Item1 && _nameAndDimension.Item2 != null)
      {
        // The number of sets left and the previous set's position are computed from newArr. The
        // position returned by the write becomes the dimension's Position, and then UpdateArr
        // stores newArr.
        _nameAndDimension.Item2.AddIndex(sifIndex, out var newArr);
        _nameAndDimension.Item2.Position = AddNonStructuredData(key,
                                                                data, //These are the data to be added
                                                                DataTypeDimension.GetNumberOfSetsLeft(newArr),
                                                                DataTypeDimension.GetPositionToPreviousSet(newArr));
        _nameAndDimension.Item2.UpdateArr(newArr);
      }
      else if (!ContainsKey(key))
      {
        var dataTypeDimension = DataTypeDimensionFactory.Create(key, hierarchyRef, sifIndexType);
        dataTypeDimension.AddIndex(sifIndex, out var newArr);
        dataTypeDimension.Position = NewBucketFileAdmAndAddNonStructuredData(key, UserFolder, hierarchyRef, SizeOfBuckets, nOfDataInMemory, data,
                                        DataTypeDimension.GetNumberOfSetsLeft(newArr),
                                        DataTypeDimension.GetPositionToPreviousSet(newArr),
                                        MaxNumberOfSetsInBuffer);
        dataTypeDimension.UpdateArr(newArr);

        // Registering the dimension lets the last branch find it when this name is written again
        // after a different name.
        BucketIndexAdministration.AddDimension(key, dataTypeDimension);
        _nameAndDimension = (key, dataTypeDimension);
      }
      else
      {
        // The name already has a bucket administrator but is not the cached one. Its dimension
        // must be registered; otherwise an ApplicationException is thrown.
        if (BucketIndexAdministration.GetDimension(key, out var dataTypeDimension))
        {
          dataTypeDimension.AddIndex(sifIndex, out var newArr);
          dataTypeDimension.Position = AddNonStructuredData(key,
                                          data, //These are the data to be added
                                          DataTypeDimension.GetNumberOfSetsLeft(newArr),
                                          DataTypeDimension.GetPositionToPreviousSet(newArr));
          dataTypeDimension.UpdateArr(newArr);
          // Caching this name makes the following writes of the same name take the fast path.
          _nameAndDimension = (key, dataTypeDimension);
        }
        else throw new ApplicationException($"SifModelFileAdministratorBase.AddDataTypeNonStruct -- DataTypeDimension not defined for repeated index Pair({sifIndex.FirstIndex.ToString(CultureInfo.InvariantCulture)}" +
          $",{sifIndex.SecndIndex.ToString(CultureInfo.InvariantCulture)})");
      }
    }
  }
}
