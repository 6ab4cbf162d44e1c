/*
 * Defines a position record and its hot spots behind IPos, created through PosFactory, and renders
 * a list of positions as indented report lines. The constructor does not fill HotSpots, so it must
 * be set before the report is built for any position with Nhots above zero.
 */
using System.Collections.Generic;
using System.Globalization;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    public static class PosFactory
    {
        public static IPos Create(int ipos, int iname, int ijoint, int nhots)
        {
            return new Pos(ipos, iname, ijoint, nhots);
        }
    }
    public class Pos : IPos
    {
        public Pos(int ipos, int iname, int ijoint, int nhots)
        {
            Ipos = ipos;
            Iname = iname;
            Ijoint = ijoint;
            Nhots = nhots;
        }
        public int Ipos { get; set; }

        public int Iname { get; set; }

        public int Ijoint { get; set; }

        public int Nhots { get; set; }

        public List<IHotSpot> HotSpots { get; set; }

        public static List<string> GetPositionData(List<IPos> listOfPositions)
        {
            // Each position adds its Ipos, Iname and Ijoint lines, followed by either a single
            // Nhots line or a table of its hot spots.
            var list = new List<string>() { "Position data" };

            foreach (var item in listOfPositions)
            {
                list.Add(Core.CoreDefinitions.GetBlanks(3) + "Ipos = " + item.Ipos.ToString(CultureInfo.InvariantCulture));
                list.Add(Core.CoreDefinitions.GetRvfatdamOrRvfatdmgInameProperty(item.Iname, true));
                list.Add(Core.CoreDefinitions.GetRvfatdamIjointProperty(item.Ijoint));
                // Nhots decides whether the hot-spot table is printed, not HotSpots.Count, and
                // with Nhots 0 only a single count line appears.
                if (item.Nhots > 0)
                {
                    list.Add(Core.CoreDefinitions.GetBlanks(6) + "Nhots = " + item.Nhots.ToString(CultureInfo.InvariantCulture) + ". Position hot spot data:");
                    // Column headings use 16-character fields to match the width passed to
                    // IHotSpot.ToString below.
                    list.Add(Core.CoreDefinitions.GetBlanks(9) + "Ihot".PadLeft(6).PadRight(16)
                        + "Damage".PadLeft(8).PadRight(16)
                        + "Cycles".PadLeft(8).PadRight(16));
                    foreach (var hs in item.HotSpots)
                    {
                        list.Add(Core.CoreDefinitions.GetBlanks(9) + hs.ToString(16));
                    }
                }
                else
                {
                    list.Add(Core.CoreDefinitions.GetBlanks(6) + "Nhots = " + item.Nhots.ToString(CultureInfo.InvariantCulture));
                }
            }
            return list;
        }
    }
}
