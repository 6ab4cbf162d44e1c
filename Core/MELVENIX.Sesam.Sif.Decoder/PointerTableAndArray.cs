using MELVENIX.Sesam.SifApi.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace MELVENIX.Sesam.Sif.Decoder
{
    /// <summary>
    /// This class contain extra information related to the structure.
    /// During SIN file index processing, we know the pointer table array has been registered to be a part of the file index
    /// by adding the current file pointer for array to a sorted dictionary named SorteOfPointerArrayPointers.
    ///
    ///  The pointer to the pointer table from norsam is placed in the array along with the individual pointers to the index
    /// to the sinfile to start decode.
    /// </summary>
    public class PointerTableAndArray : IPointerTableAndArray
    {
        #region Interface (IPointerTableAndArray)
        
        /// <summary>
        /// Written as the first 8-byte entry of the array, before the pointers.
        /// </summary>
        public int PointerTableReference { get; set; }
        public SortedDictionary<string, long> PointerTableArray { get; set; } = new SortedDictionary<string, long>();

        public IHeaderData PointerTable { get; set; }

        /// <summary>
        /// Entries follow the SortedDictionary key order, not the order in which they were added.
        /// </summary>
        public List<byte> GetByteListPointerTableArray()
        {
            List<byte> enc = new List<byte>();
            enc.AddRange(BitConverter.GetBytes(Convert.ToInt64(PointerTableReference)));
            foreach ( var item in PointerTableArray)
            {
                enc.AddRange(BitConverter.GetBytes(StaticHelper.GetConvertedAddressInverse(item.Value)));
            }
            return enc;
        }

        /// <summary>
        /// A duplicate name throws from the dictionary before the counts are changed. NGFILE and
        /// NWALL are raised only after a successful add, so the counts match the entries.
        /// </summary>
        public void AddToPointerTableArray(string name, long address)
        {
            this.PointerTableArray.Add(key: name, value: address);
            if (this.PointerTable is IPointerTable)
            {
                IPointerTable convert = this.PointerTable as IPointerTable;
                convert.IncrementCounts();
            }
            else
            {
                throw new ApplicationException("PointerTableAndArray.AddToPointerTableArray -- the pointer table is not IPointerTable");
            }
        }

        //
        // Computed - For open and read , we create this as a cache to avoid decoding several times.
        //
        public CachedKeyValueSortedDictionary<string, IHeaderData> DataGroupTablesDictionary { get; set; } = new CachedKeyValueSortedDictionary<string, IHeaderData>();
        #endregion
    }

    /// <summary>
    /// Factory class
    /// </summary>
    public static class PointerTableAndArrayFactory
    {
        public static IPointerTableAndArray Create()
        {
            return new PointerTableAndArray();
        }
    }
}
