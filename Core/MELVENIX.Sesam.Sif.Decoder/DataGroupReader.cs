using MELVENIX.Sesam.SifApi.Core;
using Ident = System.String;
using CollectionReferenceKey = System.Int32;

namespace MELVENIX.Sesam.Sif.Decoder;

/// <summary>
/// DataGroupReader class
/// </summary>
public class DataGroupReader : DataGroupAdmin, IDataGroupReader
{
    /// <summary>
    /// Get a list of user specified data group. Mainly used for CustomElements. <br />
    /// CustomElement will also on default return super element data. Use this function to only
    /// get the specified data. <br />
    /// This functionality will ONLY work if you specify data like "CADTYPE ANTO" as element name.
    /// </summary>
    /// <param name="sinFileStream"></param>
    /// <param name="superElementReferenceId"></param>
    /// <param name="pointerTableArrays"></param>
    /// <param name="userDataTypes"></param>
    /// <param name="nspi"></param>
    /// <returns>a new list of superelementdata</returns>
    public SortedDictionary<CollectionReferenceKey, SortedDictionary<Ident, IDataGroupTable>>
        GetListOfUserSpecifiedDataOrAllDataForAllSuperElements(ref Stream sinFileStream,
            List<int> superElementReferenceId,
            List<IPointerTableArray> pointerTableArrays, IUserDataTypes userDataTypes, int nspi)
    {
        var superElementData = new SortedDictionary<CollectionReferenceKey, SortedDictionary<Ident, IDataGroupTable>>();

        //DataGroupTableSorted maps dataGroupName to an object containing the address and dimensionality of the data
        var index = 0;

        foreach (var pointerTable in pointerTableArrays)
        {
            var supereleRef = superElementReferenceId[index++];

            var pair =
                GetListOfUserSpecifiedDataOrAllData(ref sinFileStream, new() { pointerTable }, userDataTypes, nspi);

            superElementData.Add(supereleRef, pair);
        }

        return superElementData;
    }

    /// <summary>
    /// Get a list of user specified data group. Mainly used for CustomElements. <br />
    /// CustomElement will also on default return super element data. Use this function to only
    /// get the specified data. <br />
    /// This functionality will ONLY work if you specify data like "CADTYPE ANTO" as element name.
    /// </summary>
    /// <param name="sinFileStream"></param>
    /// <param name="pointerTableArrays"></param>
    /// <param name="userDataTypes"></param>
    /// <param name="nspi"></param>
    /// <returns>a new list of superelementdata</returns>
    public CachedKeyValueSortedDictionary<Ident, IDataGroupTable> GetListOfUserSpecifiedDataOrAllData(
        ref Stream sinFileStream,
        List<IPointerTableArray> pointerTableArrays, IUserDataTypes userDataTypes, int nspi)
    {
        if (pointerTableArrays.Count == 1)
        {
            var datagroupTableSorted = new CachedKeyValueSortedDictionary<Ident, IDataGroupTable>();

            //DataGroupTableSorted maps dataGroupName to an object containing the address and dimensionality of the data

            var buffer = new byte[96];

            DataGroupTableSorted = new SortedDictionary<Ident, IDataGroupTable>();

            foreach (var pointerTable in pointerTableArrays)
            foreach (var dataGroupAddress in pointerTable.PointerTableRecordArray)
            {
                sinFileStream.Seek(dataGroupAddress, SeekOrigin.Begin);
                sinFileStream.Read(buffer, 0, buffer.Length);
                var dataGroup = DataGroupTableFactory.Create(ref buffer, nspi);
                var dataGroupName = dataGroup.DataGroupName.Trim().ToUpperInvariant();

                if (userDataTypes.HasUserSpecifiedDataTypes)
                {
                    if (userDataTypes.IsUserSpecifiedDataType(dataGroupName))
                    {
                        datagroupTableSorted.Add(dataGroupName, dataGroup);
                    }
                }
                else
                {
                    datagroupTableSorted.Add(dataGroupName, dataGroup);
                }
            }

            // Return it
            return datagroupTableSorted;
        }

        throw new ApplicationException(
            "DataGroupReader.CreateSetOfOneSortedModelData - Did not find exactly one super element result set at the sin file - cannot continue");
    }

    public List<IDataGroupTable> GetListOfModelData(ref Stream sinFileStream,
        List<IPointerTableArray> pointerTableArrays, int nspi)
    {
        if (pointerTableArrays.Count == 1)
        {
            var listOfOneDataGroup = new List<IDataGroupTable>();

            //DataGroupTableSorted maps dataGroupName to an object containing the address and dimensionality of the data

            var buffer = new byte[96];

            DataGroupTableSorted = new SortedDictionary<Ident, IDataGroupTable>();

            foreach (var pointerTable in pointerTableArrays)
            foreach (var dataGroupAddress in pointerTable.PointerTableRecordArray)
            {
                sinFileStream.Seek(dataGroupAddress, SeekOrigin.Begin);
                sinFileStream.Read(buffer, 0, buffer.Length);
                var dataGroup = DataGroupTableFactory.Create(ref buffer, nspi);
                if (CoreDefinitions.IsSifModelDataType(dataGroup.DataGroupName))
                {
                    listOfOneDataGroup.Add(dataGroup);
                }
            }

            // Return it
            return listOfOneDataGroup;
        }

        throw new ApplicationException(
            "DataGroupReader.CreateSetOfOneSortedModelData - Did not find exacatly one super element result set at the sin file - cannot continue");
    }

    public void Create(ref Stream sinFileStream, List<IPointerTableArray> pointerTableArrays, int nspi)
    {
        var buffer = new byte[96];

        DataGroupTables = [];

        foreach (var pointerTable in pointerTableArrays)
        {
            List<IDataGroupTable> dataGroupTable = [];

            foreach (var dataGroupAddress in pointerTable.PointerTableRecordArray)
            {
                sinFileStream.Seek(dataGroupAddress, SeekOrigin.Begin);

                sinFileStream.Read(buffer, 0, buffer.Length);

                dataGroupTable.Add(DataGroupTableFactory.Create(ref buffer, nspi));
            }

            DataGroupTables.Add(dataGroupTable);
        }
    }

    /// <summary>
    /// The pointerTableArrays should only contain one element. 
    /// </summary>
    public void CreateOne(ref Stream sinFileStream, List<IPointerTableArray> pointerTableArrays, int nspi)
    {
        if (pointerTableArrays.Count == 1)
        {
            var buffer = new byte[96];

            DataGroupTable = [];

            foreach (var pointerTable in pointerTableArrays)
            foreach (var dataGroupAddress in pointerTable.PointerTableRecordArray)
            {
                sinFileStream.Seek(dataGroupAddress, SeekOrigin.Begin);

                sinFileStream.Read(buffer, 0, buffer.Length);

                DataGroupTable.Add(DataGroupTableFactory.Create(ref buffer, nspi));
            }
        }
        else
        {
            throw new ApplicationException(
                "DataGroupReader.CreateOne - Did not find exacatly one super element result set at the sin file - cannot continue");
        }
    }

    /// <summary>
    /// The pointerTableArrays should only contain one element. The difference
    /// from CreateOne is that we create a sorted list of datagroup type with the datagroup
    /// name as an key.
    /// </summary>
    /// <param name="sinFileStream"></param>
    /// <param name="pointerTableArrays"></param>
    /// <param name="nspi"></param>
    public void CreateOneSorted(ref Stream sinFileStream, List<IPointerTableArray> pointerTableArrays, int nspi)
    {
        if (pointerTableArrays.Count == 1)
        {
            var buffer = new byte[96];

            DataGroupTableSorted = [];

            foreach (var pointerTable in pointerTableArrays)
            foreach (var dataGroupAddress in pointerTable.PointerTableRecordArray)
            {
                sinFileStream.Seek(dataGroupAddress, SeekOrigin.Begin);

                sinFileStream.Read(buffer, 0, buffer.Length);

                var dataGroupDecoded = DataGroupTableFactory.Create(ref buffer, nspi);

                DataGroupTableSorted.Add(dataGroupDecoded.DataGroupName, dataGroupDecoded);
            }
        }
        else
        {
            throw new ApplicationException(
                "DataGroupReader.CreateOneSorted - Did not find exactly one super element result set at the sin file - cannot continue");
        }
    }

    /// <summary>
    /// The pointerTableArrays should only contain one element. The difference
    /// from CreateOne is that we create a sorted list of datagroup type with the datagroup
    /// name as an key.
    /// </summary>
    /// <param name="sinFileStream"></param>
    /// <param name="pointerTableArrays"></param>
    /// <param name="nspi"></param>
    public void CreateSetOfOneSorted(ref Stream sinFileStream, List<IPointerTableArray> pointerTableArrays, int nspi)
    {
        if (pointerTableArrays.Count == 1)
        {
            var buffer = new byte[96];

            DataGroupTableSorted = [];

            foreach (var pointerTable in pointerTableArrays)
            foreach (var dataGroupAddress in pointerTable.PointerTableRecordArray)
            {
                sinFileStream.Seek(dataGroupAddress, SeekOrigin.Begin);

                sinFileStream.Read(buffer, 0, buffer.Length);

                var dataGroupDecoded = DataGroupTableFactory.Create(ref buffer, nspi);

                var dataGroupName = dataGroupDecoded.DataGroupName;

                var addDatagroup = true;

                if (CoreDefinitions.IsSifModelDataType(dataGroupName))
                {
                    if (!CoreDefinitions.IsModelDataTypesToReadFromResultFile(dataGroupName))
                    {
                        addDatagroup = false;
                    }
                }
                else
                {
                    if (!CoreDefinitions.IsResultDataTypesToReadFromResultFile(dataGroupName))
                    {
                        addDatagroup = false;
                    }
                }

                if (addDatagroup)
                {
                    // check empty results
                    if (DataGroupTableDimensionHelpers.GetWordsToRead(dataGroupDecoded.AssignedDimension.First,
                            dataGroupDecoded.AssignedDimension.Second,
                            dataGroupDecoded.AssignedDimension.Third) > 0)
                    {
                        DataGroupTableSorted.Add(dataGroupName, dataGroupDecoded);
                    }
                }
            }
        }
        else
        {
            throw new ApplicationException(
                "DataGroupReader.CreateSetOfOneSorted - Did not find exacatly one super element result set at the sin file - cannot continue");
        }
    }
}
