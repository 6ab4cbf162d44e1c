/*
 * Reads and writes a per-node load card as flat doubles. The layout is Llc, Nodeno, Complx and
 * Ndof, then Ndof Rload values and, when Complx is 1, Ndof Iload values. Initialize and GetLfData
 * use the layout with a leading field count. InitializeSif and GetSifDataArray drop that count, so
 * every index is one lower. The readers size Rload and Iload from Ndof. The writers size their
 * output from Rload.Length but loop over Ndof, so the two must agree.
 */
using System;
using System.Diagnostics;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    [Serializable]
    [DebuggerDisplay("Llc = {Llc}   Complx = {Complx}   Id = {Nodeno}   Ndof = {Ndof}")]
    public class Bnwalo : NodeWithLoadCard
    {
        #region Constructors

        public Bnwalo() : base("BNWALO  ") { }

        #endregion Constructors

        #region Properties

        public int Complx { get; private set; }

        public double[] Iload { get; private set; }

        public int Ndof { get; private set; }

        public double[] Rload { get; private set; }

        #endregion Properties

        #region Export Methods

        public override double[] GetLfData()
        {
            // Five header words plus the loads: Ndof 6 with Complx 1 gives 5 + 6 * 2 = 17, which
            // is also stored in sif[0].
            var sif = new double[5 + Rload.Length * (Complx + 1)];
            sif[0] = sif.Length;
            sif[1] = Llc;
            sif[2] = Nodeno;
            sif[3] = Complx;
            sif[4] = Ndof;
            // Real loads fill indices 5 to 5 + Ndof - 1, and the imaginary loads follow straight
            // after them.
            for (var i = 0; i < Ndof; i++)
            {
                sif[5 + i] = Rload[i];
            }
            if (Complx == 1)
            {
                for (var i = 0; i < Ndof; i++)
                {
                    sif[5 + Ndof + i] = Iload[i];
                }
            }
            return sif;
        }

        public override double[] GetSifDataArray()
        {
            // The same as GetLfData without the count word: Ndof 6 with Complx 0 gives 4 + 6 = 10
            // values.
            var sif = new double[4 + Rload.Length * (Complx + 1)];
            sif[0] = Llc;
            sif[1] = Nodeno;
            sif[2] = Complx;
            sif[3] = Ndof;
            for (var i = 0; i < Ndof; i++)
            {
                sif[4 + i] = Rload[i];
            }
            if (Complx == 1)
            {
                for (var i = 0; i < Ndof; i++)
                {
                    sif[4 + Ndof + i] = Iload[i];
                }
            }
            return sif;
        }

        #endregion Export Methods

        #region Import Methods

        public override void Initialize(double[] dataArray)
        {
            Llc = (int)dataArray[1];
            Nodeno = (int)dataArray[2];
            Complx = (int)dataArray[3];
            Ndof = (int)dataArray[4];
            // Rload is reallocated on every call. Iload is only allocated when Complx is 1;
            // otherwise it keeps its previous value, which is null on a new card.
            Rload = new double[Ndof];
            for (var i = 0; i < Ndof; i++)
            {
                Rload[i] = dataArray[5 + i];
            }
            if (Complx == 1)
            {
                Iload = new double[Ndof];
                for (var i = 0; i < Ndof; i++)
                {
                    Iload[i] = dataArray[5 + Ndof + i];
                }
            }
        }

        public override void InitializeSif(double[] dataArray)
        {
            Llc = (int)dataArray[0];
            Nodeno = (int)dataArray[1];
            Complx = (int)dataArray[2];
            Ndof = (int)dataArray[3];
            Rload = new double[Ndof];
            for (var i = 0; i < Ndof; i++)
            {
                // The SIF array has no count word, so the loads start at index 4 instead of 5.
                Rload[i] = dataArray[4 + i];
            }
            if (Complx == 1)
            {
                Iload = new double[Ndof];
                for (var i = 0; i < Ndof; i++)
                {
                    Iload[i] = dataArray[4 + Ndof + i];
                }
            }
        }

        #endregion Import Methods
    }
}
