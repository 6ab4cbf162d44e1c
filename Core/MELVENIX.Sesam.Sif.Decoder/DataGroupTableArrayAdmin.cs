/*
 * Fetches the records of one data group through a single DataGroupTableArray that it owns.
 * SetDataGroupTable must be called before ListOfDataGroups. Each call then asks the array's shared
 * cursor for up to NumberOfDataGroups addresses and reads the records at them, so repeated calls
 * continue where the last one stopped.
 */
using System.Collections.Generic;
using System.IO;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.Decoder;

public class DataGroupTableArrayAdmin : IDataGroupTableArrayAdmin
{
    public DataGroupTableArrayAdmin()
    {
        FirstTime = true;
        MyDataGroupTableArray = new DataGroupTableArray();
    }

    public bool FirstTime { get; private set; }

    public void SetDataGroupTable(IDataGroupTable dataGroupTable)
    {
        FirstTime = false;
        DataGroupTable = dataGroupTable;
    }

    public List<ISifData> ListOfDataGroups(Stream sinFileStream)
    {
        var addresses =
            MyDataGroupTableArray.CreateSetOfAddresses(ref sinFileStream, DataGroupTable, DataGroupTable.NumberOfDataGroups);

        return DataGroupContents.GetAllFromListOfPositions(ref sinFileStream, DataGroupTable, addresses);
    }

    private IDataGroupTable DataGroupTable { get; set; }
    private IDataGroupTableArray MyDataGroupTableArray { get; }
}
