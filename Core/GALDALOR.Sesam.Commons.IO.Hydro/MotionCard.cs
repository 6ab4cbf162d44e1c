/*
 * Parses a motion-style card into six complex values. When field 3 is 1, they are real and
 * imaginary pairs from field 4; otherwise each is one real value with a zero imaginary part. A
 * negative field 0 yields null.
 */
using System.Numerics;
namespace GALDALOR.Sesam.Commons.IO.Hydro
{
    internal class MotionCard
    {
        public int ibcond;

        // Result case reference number
        public int iwres;

        public Complex[] rbm;

        internal static MotionCard Create(SifCard card)
        {
            if ((int)card[0] < 0)
            {
                return null;
            }

            var result = new MotionCard();
            result.ibcond = (int)card[1];
            result.iwres = (int)card[2];
            result.rbm = new Complex[6];
            var complex = (int)card[3] == 1;
            var index = 4;
            for (var i = 0; i < 6; i++)
            {
                // Arguments are evaluated left to right, so the first field of each pair is the
                // real part.
                result.rbm[i] = complex ? new Complex(card[index++], card[index++]) : new Complex(card[index++], 0d);
            }

            return result;
        }
    }
}
