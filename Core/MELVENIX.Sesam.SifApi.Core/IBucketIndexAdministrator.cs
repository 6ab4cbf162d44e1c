/*
 * A disposable registry of dimensions and table lookups keyed by card name. Lookups are added
 * either from a data group table or from a count plus the maximum first, second and third index.
 * CreateBuckets takes a file type and per-name bucket administrators.
 */
using System;
using System.Collections.Generic;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.SifApi.Core;

public interface IBucketIndexAdministrator : IDisposable
{
    SortedDictionary<string, IDataTypeTableLookUp<int>> TableLookUp { get; }
    void AddDimension(string name, ISifDataTypeDimension dataTypeDimension);
    bool GetDimension(string name, out ISifDataTypeDimension dataTypeDimension);
    void AddToLookUp(string name, IDataGroupTable dataGroupTable);
    void AddToLookUp(string name, int count, int maxFirstIndex, int maxSecndIndex, int maxThirdIndex);
    void CreateBuckets(SifFileType sifFileType, SortedDictionary<string, ISifBucketFileAdministrator> modelData);
    bool GetTableLookUp(string cardName, out IDataTypeTableLookUp<int> tableLookUp);
}
