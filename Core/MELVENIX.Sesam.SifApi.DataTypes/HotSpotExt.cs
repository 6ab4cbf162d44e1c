/*
 * Holds a hot-spot number, a property count and its property list as settable data, with no
 * behaviour.
 */
using System.Collections.Generic;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    public class HotSpotExt
    {
        public int Ihotspot { get; set; }
        public int Nhotprop { get; set; }
        public List<IParams> HotSpotProperties { get; set; }
    }
}
