/*
 * Unpacks one body condition card into three parallel arrays: it reads a three-value header, then
 * one type, reference and value triple per declared condition, starting at field 4.
 */
namespace GALDALOR.Sesam.Commons.IO.Hydro
{
    using System.IO;

    internal class BodyConditionCard
    {
        internal double[] condat;

        internal int ibcond;

        internal int ibody;

        internal int[] iconty;

        internal int[] icoref;

        public BodyConditionCard(SifCard card)
        {
            this.ibcond = (int)card[1];
            this.ibody = (int)card[2];
            var number = (int)card[3];

            // With a count of zero or less, the arrays stay null, and BodyCondition then treats
            // the card as having no conditions.
            if (number > 0)
            {
                // Example: 2 conditions need fields 0 to 9, so a card with fewer than 10 fields is
                // rejected. Long arithmetic keeps a huge count from overflowing.
                if (4L + 3L * number > card.Length)
                {
                    throw new InvalidDataException($"Body condition card {this.ibcond} declares {number} conditions, which does not match its {card.Length} fields.");
                }

                this.iconty = new int[number];
                this.icoref = new int[number];
                this.condat = new double[number];
                var ibase = 4;
                for (var i = 0; i < number; i++)
                {
                    this.iconty[i] = (int)card[ibase++];
                    this.icoref[i] = (int)card[ibase++];
                    this.condat[i] = card[ibase++];
                }
            }
        }
    }
}
