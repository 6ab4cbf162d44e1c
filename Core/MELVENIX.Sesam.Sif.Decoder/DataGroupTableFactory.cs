using MELVENIX.Sesam.SifApi.Core;
using Ident = System.String;

namespace MELVENIX.Sesam.Sif.Decoder;

/// <summary>
/// DataGroupTableFactory class
/// </summary>
public static class DataGroupTableFactory
{
    /// <summary>
    /// Create a IDataGroupTable derived
    /// </summary>
    /// <param name="buffer">content of stream as an byte array</param>
    /// <param name="nspi">the offset to start reading</param>
    /// <returns>the IDataGroupTable object</returns>
    public static IDataGroupTable Create(ref byte[] buffer, int nspi)
    {
        // Builds the table from the bytes in buffer, starting at offset nspi.
        return new DataGroupTable(ref buffer, nspi);
    }

    /// <summary>
    /// Create a IHeaderData derived type
    /// </summary>
    /// <param name="dataGroupName">the string defining the group</param>
    /// <param name="tableLookUp"></param>
    /// <returns>the IHeaderData object</returns>
    public static IHeaderData Create(Ident dataGroupName, IDataTypeTableLookUp<int> tableLookUp)
    {
        // The same concrete DataGroupTable type also serves as header data, built here from a
        // group name and a lookup instead of file bytes.
        return new DataGroupTable(dataGroupName, tableLookUp);
    }
}
