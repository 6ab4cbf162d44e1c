using System.Collections.Generic;
using System.IO;

namespace MELVENIX.Sesam.SifApi.Core;

/// <summary>
/// Reads data group tables from a SIN stream through the pointer tables.
/// </summary>
public interface IDataGroupReader : IDataGroupAdmin
{
    /// <summary>
    /// nspi is the number of 2-byte units per word and sets how words are decoded.
    /// </summary>
    void Create(ref Stream sinFileStream, List<IPointerTableArray> pointerTableArrays, int nspi);
    /// <summary>
    /// The Create variants build the tables in different arrangements from the same stream and
    /// pointer tables.
    /// </summary>
    void CreateOneSorted(ref Stream sinFileStream, List<IPointerTableArray> pointerTableArrays, int nspi);
    void CreateSetOfOneSorted(ref Stream sinFileStream, List<IPointerTableArray> pointerTableArrays, int nspi);

    /// <summary>
    /// Used by SIU files; select SIF names from SIN file.
    /// </summary>
    CachedKeyValueSortedDictionary<string, IDataGroupTable> GetListOfUserSpecifiedDataOrAllData(ref Stream sinFileStream, List<IPointerTableArray> pointerTableArrays, IUserDataTypes userDataTypes, int nspi);

    /// <summary>
    /// Only used when superelement reduction is applied in a select statement
    /// </summary>
    SortedDictionary<int, SortedDictionary<string, IDataGroupTable>> GetListOfUserSpecifiedDataOrAllDataForAllSuperElements(ref Stream sinFileStream, List<int> superElementReferenceId, List<IPointerTableArray> pointerTableArrays, IUserDataTypes userDataTypes, int nspi);
}
