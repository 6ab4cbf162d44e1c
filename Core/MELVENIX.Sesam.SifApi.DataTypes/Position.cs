/*
 * Holds one position's identifiers, Irsncurv, properties and extended hot spots as settable data.
 * Each count is stored separately from the list it describes.
 */
using System.Collections.Generic;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    public class Position
    {
        public int Ipos { get; set; }
        public int Iname { get; set; }
        public int Ijoint { get; set; }
        public int Irsncurv { get; set; }
        public int Nposprop { get; set; }
        public List<IParams> PosProp { get; set; }
        public int Nhots { get; set; }
        public List<HotSpotExt> HotSpots { get; set; }
    }
}
