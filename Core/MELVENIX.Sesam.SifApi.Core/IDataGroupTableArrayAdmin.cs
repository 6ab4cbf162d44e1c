/*
 * Takes a data group table and lists its data groups read from a stream, and exposes a FirstTime
 * flag.
 */
using System.Collections.Generic;
using System.IO;

namespace MELVENIX.Sesam.SifApi.Core;

public interface IDataGroupTableArrayAdmin
{
    bool FirstTime { get; }
    void SetDataGroupTable(IDataGroupTable dataGroupTable);
    List<ISifData> ListOfDataGroups(Stream sinFileStream);
}
