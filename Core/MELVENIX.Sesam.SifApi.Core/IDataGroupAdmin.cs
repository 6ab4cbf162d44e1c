/*
 * Exposes data group tables both as nested lists and sorted by string key.
 */
using System.Collections.Generic;

namespace MELVENIX.Sesam.SifApi.Core;

public interface IDataGroupAdmin
{
    List<List<IDataGroupTable>> DataGroupTables { get; }

    SortedDictionary<string, IDataGroupTable> DataGroupTableSorted { get; }
}
