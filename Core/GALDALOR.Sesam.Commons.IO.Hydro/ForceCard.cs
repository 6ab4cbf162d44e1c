/*
 * Parses a section force card: four header values, then six complex values when field 4 equals 1,
 * or six real values otherwise.
 */
using System.Numerics;
namespace GALDALOR.Sesam.Commons.IO.Hydro
{
    internal class ForceCard
    {
        internal int ibcond;

        internal int icompl;

        internal int isect;

        internal int iwres;

        internal Complex[] rbm;

        public ForceCard(SifCard card)
        {
            this.ibcond = (int)card[1];
            this.isect = (int)card[2];
            this.iwres = (int)card[3];
            this.icompl = (int)card[4];

            // rbm stays null when field 0 is negative or the field count is wrong: complex cards
            // need exactly 17 fields, real ones 11.
            if ((int)card[0] >= 0)
            {
                var hasComplex = this.icompl == 1;
                var inc = hasComplex ? 2 : 1;
                var ifield = 5;
                if (card.Length == 5 + 6 * inc)
                {
                    this.rbm = new Complex[6];
                    for (var i = 0; i < 6; i++)
                    {
                        this.rbm[i] = hasComplex ? new Complex(card[ifield++], card[ifield++]) : new Complex(card[ifield++], 0d);
                    }
                }
            }
        }
    }
}
