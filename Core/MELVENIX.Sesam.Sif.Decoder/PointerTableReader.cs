/*
 * Decodes the pointer structures for a list of result headers. It first reads one pointer table
 * per result header, at that header's pointer, and then reads one pointer array per table, at the
 * address the table supplies. The tables must be complete before the arrays are read. Both lists
 * end up indexed in the same order as the results.
 */
using MELVENIX.Sesam.SifApi.Core;
using System.Collections.Generic;
using System.IO;

namespace MELVENIX.Sesam.Sif.Decoder
{
    public class PointerTableReader : PointerTableAdmin,
      IPointerTableReader
    {
        #region Interface (IPointerTableReader)

        /// <summary>
        /// Both lists are replaced on each call, so an empty results list leaves them empty.
        /// oldPtab affects only how the tables are decoded, while nspi applies to tables and arrays
        /// alike.
        /// </summary>
        public void Create(ref Stream sinFileStream, List<IResultsHeader> results, int nspi, bool oldPtab = false)
        {
            PointerTables = new List<IPointerTable>();
            foreach (IResultsHeader result in results)
            {
                IPointerTable pointerTable = PointerTableFactory.CreateReader();

                pointerTable.Create(ref sinFileStream, result, nspi, oldPtab);

                PointerTables.Add(pointerTable);
            }
            PointerTableArrays = new List<IPointerTableArray>();
            foreach (IPointerTable pointerTable in PointerTables)
            {
                PointerTableArray pointerTableArray = new PointerTableArray();

                pointerTableArray.Create(ref sinFileStream, pointerTable, nspi);

                PointerTableArrays.Add(pointerTableArray);
            }
        }

        #endregion Interface (IPointerTableReader)
    }

    /// <summary>
    /// Factory class
    /// </summary>
    public static class PointerTableReaderFactory
    {
        public static IPointerTableReader Create()
        {
            return new PointerTableReader();
        }
    }
}
