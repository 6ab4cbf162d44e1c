/*
 * Defines an immutable hot-spot result holding an index, a damage value and a cycle count.
 * HotSpotFactory.Create builds it behind the IHotSpot interface, and ToString formats it as one
 * fixed-width text row.
 */
using System.Globalization;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    public static class HotSpotFactory
    {
        public static IHotSpot Create(int ihotspot, double damage, double cycles)
        {
            return new HotSpot(ihotspot, damage, cycles);
        }
    }
    public class HotSpot : IHotSpot
    {
        public HotSpot(int ihotspot, double damage, double cycles)
        {
            Ihotspot = ihotspot;
            Damage = damage;
            Cycles = cycles;
        }
        public int Ihotspot { get; }

        public double Damage { get; }

        public double Cycles { get; }

        public string ToString(int widthPerItem)
        {
            // Builds three columns of widthPerItem characters each, using invariant culture. With
            // width 16, Ihotspot 7 becomes "   7" padded on the right to 16, and Damage 0.0015
            // becomes "1.50000000E-03" right-aligned in 16.
            return
                string.Empty
                + string.Format(CultureInfo.InvariantCulture, "{0:0}", Ihotspot).PadLeft(widthPerItem / 4).PadRight(widthPerItem)
                + string.Format(CultureInfo.InvariantCulture, "{0:0.00000000E+00}", Damage).PadLeft(widthPerItem)
                + string.Format(CultureInfo.InvariantCulture, "{0:0.00000000E+00}", Cycles).PadLeft(widthPerItem)
                ;
        }
    }
}
