/*
 * Holds a position number with a property count and a property list, as plain settable data.
 */
using System.Collections.Generic;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    public class PosMap
    {
        public int Ipos { get; set; }
        public int Nposprp { get; set; }
        public List<IParams> Properties { get; set; }
    }
}
