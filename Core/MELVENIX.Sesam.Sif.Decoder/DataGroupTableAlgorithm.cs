/*
 * Turns the data group tables of a sin file into lists of decoded records, one list per super
 * element. For each table, a fresh DataGroupTableArray reads the address table and
 * DataGroupContents reads the records at those addresses. DataGroupAlgorithm then appends the
 * records to the super element's list, and an IEND record closes each list.
 */
using MELVENIX.Sesam.SifApi.Core;
using System.Collections.Generic;
using System.IO;

namespace MELVENIX.Sesam.Sif.Decoder
{
    public static class DataGroupTableAlgorithm
    {
        public static List<List<ISifData>> BuildSuperElementsToOneList<T>(ref Stream sinFileStream, List<List<T>> dataGroupTables, bool bResultReader = false) where T : IDataGroupTable
        {
            var currentIndex = 1;
            var numberOfSuperElements = dataGroupTables.Count;
            var returnList = new List<List<ISifData>>();

            foreach (var dataGroupTableList in dataGroupTables)
            {
                var superElementList = BuildOneSuperElement(ref sinFileStream, dataGroupTableList, bResultReader);
                // IEND marks the position in the sequence. A lone super element gets 0; otherwise
                // every one but the last gets 1 and the last gets 2, so three super elements give
                // 1, 1, 2.
                var iEND = SifDataFactory.Create("IEND");
                if (numberOfSuperElements == 1)
                    iEND.SetData(new double[] { 0 });
                else
                    iEND.SetData(new double[] { (currentIndex < numberOfSuperElements) ? 1 : 2 });
                superElementList.Add(iEND);
                returnList.Add(superElementList);
                currentIndex++;
            }

            return returnList;
        }

        public static List<ISifData> BuildOneSuperElement<T>(ref Stream sinFileStream, List<T> dataGroupTables, bool bResultReader = false) where T : IDataGroupTable
        {

            var superElementList = new List<ISifData>();

            foreach (var dataGroupTable in dataGroupTables)
            {
                // A new array per table keeps each table's addresses and read state apart from the
                // others.
                IDataGroupTableArray dataGroupArray = new DataGroupTableArray();
                dataGroupArray.Create(ref sinFileStream, dataGroupTable);
                var list = DataGroupContents.GetAll(ref sinFileStream, dataGroupTable, ref dataGroupArray);
                DataGroupAlgorithm.BuildDataGroupVector(ref superElementList, dataGroupTable.DataGroupTypeCode, ref list, bResultReader);
            }

            return superElementList;
        }
    }
}
