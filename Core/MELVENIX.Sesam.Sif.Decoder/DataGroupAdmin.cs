/*
 * Holds data group tables in three forms: grouped per pointer table, as one flat list, and keyed
 * by name. Only subclasses can assign them.
 */
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.Decoder;

/// <summary>
/// DataGroupAdmin class
/// </summary>
public class DataGroupAdmin: IDataGroupAdmin
{
    public List<List<IDataGroupTable>> DataGroupTables { get; protected set; }
    public List<IDataGroupTable> DataGroupTable { get; protected set; }
    public SortedDictionary<string, IDataGroupTable> DataGroupTableSorted { get; protected set; }

}
