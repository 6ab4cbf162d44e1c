/*
 * Reads a 6×6 matrix card: after skipping field 1 it takes two body condition numbers, a result
 * case and a matrix type, then 36 values from field 6. A negative field 0 yields null.
 */
namespace GALDALOR.Sesam.Commons.IO.Hydro
{
    internal class MatrixCard
    {
        internal double[,] hmat;

        internal int ibconi;
        internal int ibconj;

        internal int imtyp;

        // Result case reference number
        internal int iwres;

        internal static MatrixCard Create(SifCard card)
        {
            if (card[0] < 0)
            {
                return null;
            }

            var result = new MatrixCard();
            var ifield = 1;
            _ = card[ifield++];
            result.ibconi = (int)card[ifield++];
            result.ibconj = (int)card[ifield++];
            result.iwres = (int)card[ifield++];
            result.imtyp = (int)card[ifield++];
            result.hmat = new double[6, 6];
            var field = 6;
            // Values fill column by column, so fields 6 to 11 form column 0 and field 41 becomes
            // hmat[5,5].
            for (var j = 0; j < 6; j++)
            {
                for (var i = 0; i < 6; i++)
                {
                    result.hmat[i, j] = card[field++];
                }
            }

            return result;
        }
    }
}
