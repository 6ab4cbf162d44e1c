using System.Collections.Generic;
using MELVENIX.Sesam.Sif.Decoder;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;

namespace MELVENIX.Sesam.Sif.ResultInterpreter
{
    /// <summary>
    /// Utility to read FlatIron files in to simple list struct
    /// </summary>
    public class ReaderFlatIron
    {
        /// <summary>
        /// Read data from *.sin file and return sorted list
        /// </summary>
        /// <param name="sinFileStream"></param>
        /// <param name="inputFolder"></param>
        /// <param name="processSelectedDataTypes"></param>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static SortedDictionary<ISifIndex, T> Read<T>(System.IO.Stream sinFileStream, string inputFolder, bool processSelectedDataTypes) where T : Card, new()
        {
            // The stream is read in sequence: header, pointer tables, data groups, then the data
            // sets, so the calls must keep this order.
            var listOfDataGroups = GetListOfDataGroupTables(sinFileStream, inputFolder, processSelectedDataTypes);
            // The data sets are built from the groups collected above and then filtered down to T
            // cards.
            var listOfDataSet = DataGroupTableAlgorithm.BuildOneSuperElement(ref sinFileStream, listOfDataGroups, false);

            return InterpreterConverter.ToSortedList<T>(listOfDataSet);
        }

        /// <summary>
        /// Returns a list of all updated, new and unchanged data group tables at a given time step
        /// </summary>
        /// <returns></returns>
        private static List<IDataGroupTable> GetListOfDataGroupTables(System.IO.Stream sinFileStream, string inputFolder, bool processSelectedDataTypes)
        {
            var headerReader = HeaderReaderFactory.Create(); // read and check header
            // Must come first, since the pointer tables are built from the decoded header results.
            headerReader.DecodeSinHeader(ref sinFileStream);

            var pointerTableReader = PointerTableReaderFactory.Create();
            // The literal 2 is passed here and again to the data group reader; the two should stay
            // matched.
            pointerTableReader.Create(ref sinFileStream, headerReader.Results, 2, false);

            var dataGroupReader = DataGroupReaderFactory.Create();

            // Decides whether only user-selected data types or all data are read.
            var userDataTypes = UserDataTypesFactory.Create(inputFolder, processSelectedDataTypes);
            var listOfDataGroupElementsPerResultFileResultCase = dataGroupReader.GetListOfUserSpecifiedDataOrAllData(ref sinFileStream, pointerTableReader.PointerTableArrays, userDataTypes, 2);

            var listOfTables = new List<IDataGroupTable>();
            // Only the table values are kept; the keys are dropped.
            foreach (var item in listOfDataGroupElementsPerResultFileResultCase)
            {
                listOfTables.Add(item.Value);
            }

            return listOfTables;
        }
    }
}
