/*
 * Base for result-combination cards that map a flat numeric record onto a header of Nfield, Ires,
 * Icompl and Num, followed by one Id, Fact and Phase triple per combined item. Initialize parses
 * the record into three parallel arrays, and GetLfData writes them back in the same layout, so a
 * record survives a round trip.
 */
using System;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    [Serializable]
    public abstract class RCombinationCard : Card
    {
        protected RCombinationCard(string name)
            : base(name)
        {
        }

        public double[] Fact { get; protected set; }
        public int Icompl { get; protected set; }
        public int[] Id { get; protected set; }
        /// <summary>
        /// Unlike the other values, Ires has a public setter, and it is tagged with InputRef naming
        /// Rdresref.
        /// </summary>
        [InputRef(new Type[] { typeof(Rdresref) })]
        public int Ires { get; set; }
        public int Num { get; protected set; }
        public double[] Phase { get; protected set; }

        public override double[] GetLfData()
        {
            // The buffer length comes from Nfield, not from Num, so Nfield must be at least 4 + 3
            // * Num for the loop to fit.
            double[] i = new double[Nfield];
            i[0] = Nfield;
            i[1] = Ires;
            i[2] = Icompl;
            i[3] = Num;
            for (int j = 0; j < Num; j++)
            {
                // Triple j starts at 4 + 3j; with Num = 2 the triples take indices 4 to 6 and 7 to
                // 9.
                int I = 4 + (j * 3);
                i[I] = Id[j];
                i[I + 1] = Fact[j];
                i[I + 2] = Phase[j];
            }
            return i;
        }
        public override double[] GetSifDataArray()
        {
            throw new NotImplementedException("RCombinationCard.GetSifDataArray()");
        }
        public override void Initialize(double[] dataArray)
        {
            Nfield = (int)dataArray[0];
            Ires = (int)dataArray[1];
            Icompl = (int)dataArray[2];
            Num = (int)dataArray[3];

            // The arrays are reallocated on every call, so earlier contents are replaced rather
            // than merged.
            Id = new int[Num];
            Fact = new double[Num];
            Phase = new double[Num];
            for (int i = 0; i < Num; i++)
            {
                int I = 4 + (i * 3);
                Id[i] = (int)dataArray[I];
                Fact[i] = dataArray[I + 1];
                Phase[i] = dataArray[I + 2];
            }
        }
        public override void InitializeSif(double[] dataArray)
        {
            throw new NotImplementedException("RCombinationCard.InitializeSif()");
        }
    }
}
