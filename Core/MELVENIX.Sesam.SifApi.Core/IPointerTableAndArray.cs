/*
 * Pairs a pointer table reference and its header data with a name-to-address array and a cached
 * dictionary of data group headers. The array can be extended and turned into bytes.
 */
using System.Collections.Generic;

namespace MELVENIX.Sesam.SifApi.Core;

public interface IPointerTableAndArray
{
    int PointerTableReference { get; set; }
    IHeaderData PointerTable { get; set; }
    SortedDictionary<string, long> PointerTableArray { get; set; }
    CachedKeyValueSortedDictionary<string, IHeaderData> DataGroupTablesDictionary { get; set; }
    List<byte> GetByteListPointerTableArray();
    void AddToPointerTableArray(string name, long address);
}
