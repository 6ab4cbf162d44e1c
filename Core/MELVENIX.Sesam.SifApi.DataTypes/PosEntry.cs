/*
 * Holds the entry data for one position: its identifiers, Irsncurv, a property list and a list of
 * hot-spot entries. Each list has its own count property, and nothing here keeps the count in step
 * with the list.
 */
using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    public class PosEntry : IPositionEntry
    {
        public int Ipos { get; set; }
        public int Iname { get; set; }
        public int Ijoint { get; set; }
        public int Irsncurv { get; set; }
        public int Nposprop { get; set; }
        public List<IParams> PositionProperties { get; set; }
        public int Nhots { get; set; }
        public List<IHotSpotEntry> HotSpots { get; set; }
    }
}
