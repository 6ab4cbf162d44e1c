/*
 * Holds a nodal load card: load case, load type, a real or complex flag, node number,
 * degree-of-freedom count and the real and imaginary load values. The two standard layouts differ
 * only by a leading field count, and both skip one slot before the node number. The card can also
 * be built from a Bnwalo object or from the Bnwalo array layouts, where the node number comes
 * before the complex flag and there is no type field. Every Bnwalo path sets Lotyp to 0.
 */
using System;
using System.Diagnostics;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    [Serializable]
    [DebuggerDisplay(
        "Llc = {" + nameof(Llc) + "}" +
        "   Lotyp = {" + nameof(Lotyp) + "}" +
        "   Complx = {" + nameof(Complx) + "}" +
        "   Id = {" + nameof(Nodeno) + "}" +
        "   Ndof = {" + nameof(Ndof) + "}"
    )]
    public sealed class Bnload : NodeWithLoadCard
    {
        public Bnload()
            : base("BNLOAD  ")
        {
        }

        public Bnload(double[] dataArray, bool isSifFormattedData = true)
            : base("BNLOAD  ")
        {
            if (isSifFormattedData)
            {
                InitializeSif(dataArray);
            }
            else
            {
                Initialize(dataArray);
            }
        }

        /// <summary>
        ///     Creates a new object from a Bnwalo object by removing Laod system number {Lsys].
        /// </summary>
        /// <param name="bnwalo">a Bnwalo object.</param>
        public Bnload(Bnwalo bnwalo)
            : base("BNLOAD  ")
        {
            Llc      = bnwalo.Llc;
            Lotyp    = 0; //Bnwalo redundant. 0=Max 3 points Walo(x) definition
            Complx   = bnwalo.Complx;
            Nodeno   = bnwalo.Nodeno;
            Ndof     = bnwalo.Ndof;
            // The arrays are cloned, so the new card does not share them with the Bnwalo object.
            // Iload is copied only when Complx is 1.
            Rload    = (double[])bnwalo.Rload.Clone();
            if (Complx == 1)
                Iload = (double[])bnwalo.Iload.Clone();
        }

        public int Complx { get; private set; }

        public double[] Iload { get; private set; }

        /// <summary>
        ///     0=Load at node or Max 3 points WALO(x) definition are equal (complex only); 1=Different WALO(x) at all points
        /// </summary>
        public int Lotyp { get; private set; }

        public int Ndof { get; private set; }

        public double[] Rload { get; private set; }

        #region Overrides

        public override double[] GetLfData()
        {
            // The length comes from Rload.Length while the loops run to Ndof; the initializers
            // make the two equal. Example: Ndof 6 with real data gives 7 + 6 = 13 elements, and
            // index 4 stays zero.
            var item = new double[7 + Rload.Length * (Complx + 1)];
            item[0] = item.Length;
            item[1] = Llc;
            item[2] = Lotyp;
            item[3] = Complx;
            item[5] = Nodeno;
            item[6] = Ndof;
            for (int i = 0; i < Ndof; i++)
                item[7 + i] = Rload[i];
            // The imaginary values follow all the real ones rather than alternating with them.
            if (Complx == 1)
                for (int i = 0; i < Ndof; i++)
                    item[7 + Ndof + i] = Iload[i];
            return item;
        }

        public override double[] GetSifDataArray()
        {
            // Holds the same values as GetLfData without the count, so every index is one lower.
            var item = new double[6 + Rload.Length * (Complx + 1)];
            item[0] = Llc;
            item[1] = Lotyp;
            item[2] = Complx;
            item[4] = Nodeno;
            item[5] = Ndof;
            for (int i = 0; i < Ndof; i++)
                item[6 + i] = Rload[i];
            if (Complx == 1)
                for (int i = 0; i < Ndof; i++)
                    item[6 + Ndof + i] = Iload[i];
            return item;
        }

        public override void Initialize(double[] dataArray)
        {
            Llc    = (int)dataArray[1];
            Lotyp  = (int)dataArray[2];
            Complx = (int)dataArray[3];
            Nodeno = (int)dataArray[5];
            // Ndof fixes how many values are read from index 7 onward: Ndof real values, then Ndof
            // imaginary values when Complx is 1.
            Ndof   = (int)dataArray[6];
            Rload  = new double[Ndof];
            for (int i = 0; i < Ndof; i++)
                Rload[i] = dataArray[7 + i];
            // For real data Iload is not reset, so a value from an earlier initialization stays in
            // place.
            if (Complx == 1)
            {
                Iload = new double[Ndof];
                for (int i = 0; i < Ndof; i++)
                    Iload[i] = dataArray[7 + Ndof + i];
            }
        }

        public override void InitializeSif(double[] dataArray)
        {
            Llc    = (int)dataArray[0];
            Lotyp  = (int)dataArray[1];
            Complx = (int)dataArray[2];
            Nodeno = (int)dataArray[4];
            Ndof   = (int)dataArray[5];
            Rload  = new double[Ndof];
            for (int i = 0; i < Ndof; i++)
                Rload[i] = dataArray[6 + i];
            if (Complx == 1)
            {
                Iload = new double[Ndof];
                for (int i = 0; i < Ndof; i++)
                    Iload[i] = dataArray[6 + Ndof + i];
            }
        }
        #endregion
        /// <summary>
        /// Reads the Bnwalo LF layout, which has no load type and no spare slot. The order is
        /// count, load case, node, complex flag, Ndof, then the values from index 5. Index 0 is not
        /// read.
        /// </summary>
        public void InitializeFromBnwaloDataArray(double[] dataArray)
        {
            Llc = (int)dataArray[1];
            Nodeno = (int)dataArray[2];
            Complx = (int)dataArray[3];
            Ndof = (int)dataArray[4];
            Lotyp = 0;
            Rload = new double[Ndof];
            for (int i = 0; i < Ndof; i++)
                Rload[i] = dataArray[5 + i];
            if (Complx == 1)
            {
                Iload = new double[Ndof];
                for (int i = 0; i < Ndof; i++)
                    Iload[i] = dataArray[5 + Ndof + i];
            }
        }

        /// <summary>
        /// Works like InitializeFromBnwaloDataArray with every index one lower, for the Bnwalo
        /// layout without a count.
        /// </summary>
        public void InitializeSifFromBnwaloDataArray(double[] dataArray)
        {
            Llc = (int)dataArray[0];
            Nodeno = (int)dataArray[1];
            Complx = (int)dataArray[2];
            Ndof = (int)dataArray[3];
            Lotyp = 0;
            Rload = new double[Ndof];
            for (int i = 0; i < Ndof; i++)
                Rload[i] = dataArray[4 + i];
            if (Complx == 1)
            {
                Iload = new double[Ndof];
                for (int i = 0; i < Ndof; i++)
                    Iload[i] = dataArray[4 + Ndof + i];
            }
        }
    }
}
