/*
 * Holds a hot-spot number with its property list, and nothing in this class keeps Nproperties
 * equal to Properties.Count.
 */
using System.Collections.Generic;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    public class HotSpotEntry : IHotSpotEntry
    {
        public int Ihotspot { get; set; }

        public int Nproperties { get; set; }

        public List<IParams> Properties { get; set; }
    }
}
