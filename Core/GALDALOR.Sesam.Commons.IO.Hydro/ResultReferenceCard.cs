/*
 * Parses a result reference card into per-type rows. Each of the numtyp blocks holds a type code
 * followed by nresrf pairs of an integer and a value, starting at field 4.
 */
namespace GALDALOR.Sesam.Commons.IO.Hydro
{
    using System.IO;

    internal class ResultReferenceCard
    {
        internal int[,] idref;

        // Reference type (1: wave direction, 2: wave frequency)
        internal int[] irefty;

        // Result case reference number
        internal int iwres;

        internal int nresrf;

        // Number of reference types
        internal int numtyp;

        internal double[,] refdat;

        public ResultReferenceCard(SifCard card)
        {
            this.iwres = (int)card[1];
            this.nresrf = (int)card[2];
            this.numtyp = (int)card[3];

            // Checks the card is long enough before allocating. For example, 2 types with 3
            // references each need 4 + 2×(1+6) = 18 fields. Long arithmetic avoids overflow, and
            // negative counts are rejected.
            if (this.numtyp < 0 || this.nresrf < 0 ||
                4L + this.numtyp * (1L + 2L * this.nresrf) > card.Length)
            {
                throw new InvalidDataException($"Result reference card {this.iwres} declares {this.numtyp} reference types with {this.nresrf} references each, which does not match its {card.Length} fields.");
            }

            this.irefty = new int[this.numtyp];
            this.idref = new int[this.numtyp, this.nresrf];
            this.refdat = new double[this.numtyp, this.nresrf];

            var ifield = 4;
            for (var i = 0; i < this.numtyp; i++)
            {
                this.irefty[i] = (int)card[ifield++];
                for (var j = 0; j < this.nresrf; j++)
                {
                    this.idref[i, j] = (int)card[ifield++];
                    this.refdat[i, j] = card[ifield++];
                }
            }
        }
    }
}
