/*
 * Holds the global card's gravity, density and depth values. Create returns null when field 0 is
 * negative and sets depth to 0 when field 4 is absent.
 */
namespace GALDALOR.Sesam.Commons.IO.Hydro
{
    internal class GlobalAnalysisDataCard
    {
        internal double depth;

        internal double g;

        internal int idepth;

        internal double ro; // Fluid density

        internal static GlobalAnalysisDataCard Create(SifCard card)
        {
            if (card[0] < 0)
            {
                return null;
            }

            return new GlobalAnalysisDataCard { g = card[1], ro = card[2], idepth = (int)card[3], depth = card.Length > 4 ? card[4] : 0 };
        }
    }
}
