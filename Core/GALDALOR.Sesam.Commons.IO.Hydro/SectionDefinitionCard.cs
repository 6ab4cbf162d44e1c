/*
 * Reads a section definition card. The condition, section number and type are always read, the
 * user identifier only when a fifth field exists, and the three points only when fields 5 to 13
 * are all present. Absent values stay 0.
 */
namespace GALDALOR.Sesam.Commons.IO.Hydro
{
    internal class SectionDefinitionCard
    {
        internal int ibcond;

        internal int isect;

        internal int isecty;
        internal int secusr;

        internal double xp1;

        internal double xp2;

        internal double xp3;

        internal double yp1;

        internal double yp2;

        internal double yp3;

        internal double zp1;

        internal double zp2;

        internal double zp3;

        public SectionDefinitionCard(SifCard card)
        {
            this.ibcond = (int)card[1];
            this.isect = (int)card[2];
            this.isecty = (int)card[3];
            if (card.Length > 4)
            {
                this.secusr = (int)card[4];
            }

            // A length greater than 13 means index 13, the last coordinate, exists. A card with
            // exactly 13 fields skips all nine.
            if (card.Length > 13)
            {
                this.xp1 = card[5];
                this.yp1 = card[6];
                this.zp1 = card[7];
                this.xp2 = card[8];
                this.yp2 = card[9];
                this.zp2 = card[10];
                this.xp3 = card[11];
                this.yp3 = card[12];
                this.zp3 = card[13];
            }
        }
    }
}
