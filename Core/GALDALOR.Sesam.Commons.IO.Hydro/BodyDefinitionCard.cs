/*
 * Reads a body definition card field by field in a fixed order: the condition number, five
 * scalars, three points that BodyCondition copies into its properties, then a 4×4 matrix.
 */
namespace GALDALOR.Sesam.Commons.IO.Hydro
{
    internal class BodyDefinitionCard
    {
        public BodyDefinitionCard(SifCard card)
        {
            // Field 0 is skipped. Index moves one field per value, so the order of the assignments
            // below is the card layout.
            var index = 1;

            this.ibcond = (int)card[index++];
            this.clenb = card[index++];
            this.bmass = card[index++];
            this.wsarea = card[index++];
            this.wparea = card[index++];
            this.vol = card[index++];

            this.xcg = card[index++];
            this.ycg = card[index++];
            this.zcg = card[index++];

            this.xcb = card[index++];
            this.ycb = card[index++];
            this.zcb = card[index++];

            this.xrb = card[index++];
            this.yrb = card[index++];
            this.zrb = card[index++];

            // The 16 matrix values fill column by column, because the outer loop walks columns j
            // and the inner loop walks rows i. Fields 16 to 19 become column 0 and field 31
            // becomes T[3,3].
            this.T = new double[4, 4];
            for (var j = 0; j < 4; j++)
            {
                for (var i = 0; i < 4; i++)
                {
                    this.T[i, j] = card[index++];
                }
            }
        }

        internal double bmass;

        internal double clenb;

        internal int ibcond;

        // The transformation matrix from the body input coordinate system to the global coordinate system
        internal double[,] T;

        internal double vol;

        internal double wparea;

        internal double wsarea;

        internal double xcb;

        internal double xcg;

        internal double xrb;

        internal double ycb;

        internal double ycg;

        internal double yrb;

        internal double zcb;

        internal double zcg;

        internal double zrb;
    }
}
