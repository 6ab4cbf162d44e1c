/*
 * Holds result values for one position, with its identifiers and a value count stored next to the
 * Res list.
 */
using System.Collections.Generic;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    public class PosRes
    {
        public int Ipos { get; set; }
        public int Iname { get; set; }
        public int Ijoint { get; set; }
        public int Nposval { get; set; }
        public List<IParams> Res { get; set; }
    }
}
