/*
 * Holds one node's mass values, one per degree of freedom. The values are read from the LF layout,
 * which has a leading field count, or from the SIF layout, which has none. Mass is allocated only
 * when Ndof is positive, and the writers read it only in that case. A card with Ndof 0 therefore
 * writes out just its header, with no mass array.
 */
using System;
using System.Diagnostics;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    [Serializable]
    [DebuggerDisplay(
        "Id = {" + nameof(Nodeno) + "}" +
        "   Ndof = {" + nameof(Ndof) + "}"
    )]
    public class Bnmass : Card
    {
        public Bnmass()
            : base("BNMASS  ")
        {
        }

        public double[] Mass { get; private set; }

        public int Ndof { get; private set; }

        public int Nodeno { get; private set; }

        public override void Initialize(double[] dataArray)
        {
            Nodeno = (int)dataArray[1];
            Ndof = (int)dataArray[2];
            if (Ndof > 0)
            {
                Mass = new double[Ndof];
                for (var i = 0; i < Ndof; i++)
                    Mass[i] = dataArray[3 + i];
            }
        }

        public override void InitializeSif(double[] dataArray)
        {
            Nodeno = (int)dataArray[0];
            Ndof = (int)dataArray[1];
            if (Ndof > 0)
            {
                Mass = new double[Ndof];
                for (var i = 0; i < Ndof; i++)
                    Mass[i] = dataArray[2 + i];
            }
        }

        public override double[] GetLfData()
        {
            // Example: Ndof 3 gives 3 + 3 = 6 elements, and the first element holds 6.
            var item = new double[3 + Ndof];
            item[0] = item.Length;
            item[1] = Nodeno;
            item[2] = Ndof;
            if (Ndof > 0)
                for (var i = 0; i < Ndof; i++)
                    item[3 + i] = Mass[i];
            return item;
        }

        public override double[] GetSifDataArray()
        {
            // Same values as GetLfData without the count slot, so the masses start at index 2.
            var item = new double[2 + Ndof];
            item[0] = Nodeno;
            item[1] = Ndof;
            if (Ndof > 0)
                for (var i = 0; i < Ndof; i++)
                    item[2 + i] = Mass[i];
            return item;
        }
    }
}
