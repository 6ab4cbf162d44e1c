/*
 * Holds a nodal acceleration load card: load case, load type, a real or complex flag, node number,
 * degree-of-freedom count and the acceleration values. The readers take Ndof real values into Racc
 * and, when Complx is 1, Ndof imaginary values into Iacc. The two layouts differ only by a leading
 * field count, and both skip one slot before the node number. GetBeamInertiaLoad turns the first
 * three acceleration components into an inertia load at one end of a beam element.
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
        "   Nodeno = {" + nameof(Nodeno) + "}" +
        "   Ndof = {" + nameof(Ndof) + "}"
    )]
    public class Bnacclo : NodeWithLoadCard
    {
        public Bnacclo()
            : base("BNACCLO ")
        {
        }

        [DebuggerDisplay(
            "Llc = {Llc}" +
            "   Lotyp = {Lotyp}" +
            "   Complx = {Complx}" +
            "   Id = {Nodeno}" +
            "   Ndof = {" + nameof(Ndof) + "}"
        )]
        public int Lotyp { get; private set; }

        public int    Complx { get; private set; }
        public int    Ndof   { get; set; }

        /// <summary>
        /// Null until an initializer runs. Both writers size their output from its length, so they
        /// need Initialize or InitializeSif to have been called first.
        /// </summary>
        public double[] Racc { get; private set; }
        /// <summary>
        /// Allocated only when Complx is 1. For real data it is left untouched, so it stays null or
        /// keeps the values from an earlier complex initialization.
        /// </summary>
        public double[] Iacc { get; private set; }

        #region Overridden methods

        public override void Initialize(double[] dataArray)
        {
            Nfield = (int)dataArray[0];
            Llc = (int)dataArray[1];
            Lotyp = (int)dataArray[2];
            Complx = (int)dataArray[3];
            // Index 4 is skipped by both readers and left at zero by both writers.
            Nodeno = (int)dataArray[5];
            Ndof = (int)dataArray[6];

            IntializeArrays(7, dataArray);
        }

        public override void InitializeSif(double[] dataArray)
        {
            Llc    = (int)dataArray[0];
            Lotyp  = (int)dataArray[1];
            Complx = (int)dataArray[2];
            Nodeno = (int)dataArray[4];
            Ndof   = (int)dataArray[5];
            IntializeArrays(6, dataArray);
            Nfield = Complx == 0 ? 6 + Ndof : 6 + 2 * Ndof;
        }

        public override double[] GetSifDataArray()
        {
            // Complx + 1 is 1 for real data and 2 for complex data. For example, Ndof 3 with
            // complex data gives 6 + 3 * 2 = 12 elements.
            var item = new double[6 + Racc.Length * (Complx + 1)];

            item[0] = Llc;
            item[1] = Lotyp;
            item[2] = Complx;
            item[4] = Nodeno;
            item[5] = Ndof;
            for (var i = 0; i < Racc.Length; i++)
                item[6 + i] = Racc[i];
            if (Complx == 1)
                for (var i = 0; i < Iacc.Length; i++)
                    item[6 + Racc.Length + i] = Iacc[i];
            return item;
        }

        public override double[] GetLfData()
        {
            // Nfield is recomputed from the arrays here, so whatever value initialization left has
            // no effect on this output. For example, six real and six imaginary values give 7 + 6
            // * 2 = 19.
            Nfield = 7 + Racc.Length * (Complx + 1);
            var item = new double[Nfield];

            item[0] = Nfield;
            item[1] = Llc;
            item[2] = Lotyp;
            item[3] = Complx;
            item[5] = Nodeno;
            item[6] = Ndof;
            for (var i = 0; i < Racc.Length; i++)
                item[7 + i] = Racc[i];
            if (Complx == 1)
                for (var i = 0; i < Iacc.Length; i++)
                    item[7 + Racc.Length + i] = Iacc[i];
            return item;
        }

        #endregion

        public Beload1 GetBeamInertiaLoad(int elementNumber, double crossSectionArea, double density, bool atNode1 = true)
        {
            //changes sign to get inertia due to acceleration of beam node up left to right.
            if (Complx == 1)
                return atNode1
                    ? Beload1.GetBeamInertiaLoadComplex(Llc, elementNumber, crossSectionArea, density, -Racc[0], -Racc[1],
                        -Racc[2], 0, 0, 0, -Iacc[0], -Iacc[1], -Iacc[2], 0, 0, 0)
                    : Beload1.GetBeamInertiaLoadComplex(Llc, elementNumber, crossSectionArea, density, 0, 0, 0, -Racc[0],
                        -Racc[1], -Racc[2], 0, 0, 0, -Iacc[0], -Iacc[1], -Iacc[2]);
            else
                return atNode1
                    ? Beload1.GetBeamInertiaLoadReal(Llc, elementNumber, crossSectionArea, density, -Racc[0], -Racc[1],
                        -Racc[2], 0, 0, 0)
                    : Beload1.GetBeamInertiaLoadReal(Llc, elementNumber, crossSectionArea, density, 0, 0, 0, -Racc[0],
                        -Racc[1], -Racc[2]);
        }

        /// <summary>
        /// Ndof and Complx must be set before this call. It reads Ndof real values starting at idx,
        /// then the next Ndof imaginary values when the data is complex.
        /// </summary>
        private void IntializeArrays(int idx, double[] dataArray)
        {
            Racc = new double[Ndof];
            for (int j = 0; j < Ndof; j++)
                Racc[j] = dataArray[idx++];
            if (Complx == 1)
            {
                Iacc = new double[Ndof];
                for (int j = 0; j < Ndof; j++)
                    Iacc[j] = dataArray[idx++];
            }
        }
    }
}
