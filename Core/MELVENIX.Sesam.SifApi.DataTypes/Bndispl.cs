using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    [Serializable]
    [DebuggerDisplay(
        "Llc = {" + nameof(Llc) + "}" +
        "   DType = {" + nameof(DType) + "}" +
        "   Complx = {" + nameof(Complx) + "}" +
        "   Id = {" + nameof(Nodeno) + "}" +
        "   Ndof = {" + nameof(Ndof) + "}"
    )]
    public sealed class Bndispl : NodeWithLoadCard
    {
        public Bndispl()
            : base("BNDISPL ")
        {
        }

        public Bndispl(double[] dataArray, bool isSifFormattedData = true)
            : base("BNDISPL ")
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

        public int DType { get; private set; }
        public int Complx { get; private set; }
        public int Ndof { get; private set; }

        public double[] Rdisp { get; private set; }
        public double[] Idisp { get; private set; }

        #region Overrides

        public override double[] GetLfData()
        {
            // As in the other node-load cards, index 4 is left as zero in both layouts.
            var item = new double[7 + Rdisp.Length * (Complx + 1)];
            item[0] = item.Length;
            item[1] = Llc;
            item[2] = DType;
            item[3] = Complx;
            item[5] = Nodeno;
            item[6] = Ndof;
            for (var i = 0; i < Ndof; i++)
            {
                item[7 + i] = Rdisp[i];
            }
            if (Complx == 1)
            {
                for (var i = 0; i < Ndof; i++)
                {
                    item[7 + Ndof + i] = Idisp[i];
                }
            }
            return item;
        }

        public override double[] GetSifDataArray()
        {
            var item = new double[6 + Rdisp.Length * (Complx + 1)];
            item[0] = Llc;
            item[1] = DType;
            item[2] = Complx;
            item[4] = Nodeno;
            item[5] = Ndof;
            for (var i = 0; i < Ndof; i++)
            {
                item[6 + i] = Rdisp[i];
            }
            if (Complx == 1)
            {
                for (var i = 0; i < Ndof; i++)
                {
                    item[6 + Ndof + i] = Idisp[i];
                }
            }
            return item;
        }

        public override void Initialize(double[] dataArray)
        {
            Llc = (int)dataArray[1];
            DType = (int)dataArray[2];
            Complx = (int)dataArray[3];
            Nodeno = (int)dataArray[5];
            Ndof = (int)dataArray[6];
            Rdisp = new double[Ndof];
            for (var i = 0; i < Ndof; i++)
            {
                Rdisp[i] = dataArray[7 + i];
            }
            if (Complx == 1)
            {
                Idisp = new double[Ndof];
                for (var i = 0; i < Ndof; i++)
                {
                    Idisp[i] = dataArray[7 + Ndof + i];
                }
            }
        }

        public override void InitializeSif(double[] dataArray)
        {
            Llc = (int)dataArray[0];
            DType = (int)dataArray[1];
            Complx = (int)dataArray[2];
            Nodeno = (int)dataArray[4];
            Ndof = (int)dataArray[5];
            Rdisp = new double[Ndof];
            for (var i = 0; i < Ndof; i++)
            {
                Rdisp[i] = dataArray[6 + i];
            }
            if (Complx == 1)
            {
                Idisp = new double[Ndof];
                for (var i = 0; i < Ndof; i++)
                {
                    Idisp[i] = dataArray[6 + Ndof + i];
                }
            }
        }
        #endregion
        /// <summary>
        /// Converts a prescribed displacement into a set of nodal displacement results (RVNODDIS/CVNODDIS).
        /// </summary>
        /// <param name="resultCase">Number for result case this result data will become part of.</param>
        /// <param name="referenceToNodeResultDefinition">Reference to node result definition (1-6); Reference to result in this definition that is fixed (result(s) not belonging to this REFERENCE_TO_NODE_RESULT_DEFINITION will be zero).</param>
        /// <param name="transformation">Control how the displacement components shall be transformed to Basic system.
        ///     Transformation(0):
        ///         if displacement is specified for 3 DOFs; displacements specified for reference node is transformed to the Basic system.
        ///         In any other case no transformation is performed.
        ///         Transformation(1): displacements specified for the reference node is transformed to the Basic system.
        ///         Transformation(2): no transformation of the displacements is done.
        /// </param>
        /// <returns><see cref="Rvnoddis"/> result object.</returns>
        public Rvnoddis ConvertToDisplacements(int resultCase, int referenceToNodeResultDefinition, int transformation = 0)
        {
            // Slot 0 holds the count, which is patched in after the loop once the final size is
            // known.
            var items = new List<double>
            {
                0,              //[1] Nfield
                resultCase,
                Nodeno,
                referenceToNodeResultDefinition,
                transformation
            };

            // Here the real and imaginary values are interleaved per DOF, whereas the card layouts
            // store all the real values first and then all the imaginary ones.
            if (Complx == 1)
            {
                for (var i = 0; i < Ndof; i++)
                {
                    items.Add(Rdisp[i]);
                    items.Add(Idisp[i]);
                }
            }
            else
            {
                for (var i = 0; i < Ndof; i++)
                {
                    items.Add(Rdisp[i]);
                }
            }

            // Example: Complx 1 and Ndof 3 give 5 + 6 = 11.
            items[0] = items.Count;
            return new Rvnoddis((Complx == 1), items.ToArray());
        }
    }
}
