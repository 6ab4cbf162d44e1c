/*
 * Reads and writes a card with a model node, reference coordinates and six-component vectors Racc
 * and Iacc, with Iacc used when Complx is 1. From these it also builds a beam inertia load. The LF
 * layout has the count at index 0 and leaves indices 4 and 8 unused. The SIF layout is the same
 * shifted down by one, leaving 3 and 7 unused. GetBeamInertiaLoad moves the vector from (Xcoord,
 * Ycoord, Zcoord) to each beam node with GetNodeRepresentationWithModifiedTranslations. It then
 * passes the first three components per node to Beload1.
 */
using MELVENIX.Sesam.SifApi.Core;
using System;
using System.Diagnostics;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    [Serializable]
    [DebuggerDisplay("Llc = {Llc}   ModelNode = {ModelNode}   Complx = {Complx}   Xcoord = {Xcoord}   Ycoord = {Ycoord}   Zcoord = {Zcoord}")]
    public class Brigac : LoadCard
    {
        #region Constructors

        public Brigac() : base("BRIGAC  ") { }

        #endregion Constructors

        #region Properties

        public int ModelNode { get; private set; }

        public double Xcoord { get; private set; }

        public double Ycoord { get; private set; }

        public double Zcoord { get; private set; }

        public int Complx { get; protected set; }

        public double[] Racc { get; private set; }

        public double[] Iacc { get; private set; }
        #endregion Properties

        #region Export Methods

        public override double[] GetLfData()
        {
            // Nfield is recomputed from the current Racc: six values give 9 + 6 = 15 with Complx
            // 0, or 9 + 12 = 21 with Complx 1.
            Nfield = 9 + Racc.Length * (Complx + 1);
            var sif = new double[Nfield];
            sif[0] = Nfield;
            sif[1] = Llc;
            sif[2] = ModelNode;
            sif[3] = Complx;
            // Indices 4 and 8 are never written, so they stay zero in the output.
            sif[5] = Xcoord;
            sif[6] = Ycoord;
            sif[7] = Zcoord;
            // Racc starts at index 9, and Iacc starts directly after the last Racc value.
            for (var i = 0; i < Racc.Length; i++)
            {
                sif[9 + i] = Racc[i];
            }
            if (Complx == 1)
            {
                for (var i = 0; i < Iacc.Length; i++)
                {
                    sif[9 + Racc.Length + i] = Iacc[i];
                }
            }
            return sif;
        }

        public override double[] GetSifDataArray()
        {
            // Without the count word the header is 8 words, giving 14 or 20 values for
            // six-component vectors.
            var sif = new double[8 + Racc.Length * (Complx + 1)];
            sif[0] = Llc;
            sif[1] = ModelNode;
            sif[2] = Complx;
            sif[4] = Xcoord;
            sif[5] = Ycoord;
            sif[6] = Zcoord;
            for (var i = 0; i < Racc.Length; i++)
            {
                sif[8 + i] = Racc[i];
            }
            if (Complx == 1)
            {
                for (var i = 0; i < Iacc.Length; i++)
                {
                    sif[8 + Racc.Length + i] = Iacc[i];
                }
            }
            return sif;
        }

        #endregion Export Methods

        #region Import Methods

        public override void Initialize(double[] dataArray)
        {
            // Here Nfield comes from the data itself, whereas InitializeSif derives it from
            // Complx.
            Nfield = (int)dataArray[0];
            Llc = (int)dataArray[1];
            ModelNode = (int)dataArray[2];
            Complx = (int)dataArray[3];
            Xcoord = dataArray[5];
            Ycoord = dataArray[6];
            Zcoord = dataArray[7];
            // Exactly six values are read whatever Nfield says, so the array needs at least 15
            // entries, or 21 when Complx is 1.
            Racc = new double[] { dataArray[9], dataArray[10], dataArray[11], dataArray[12], dataArray[13], dataArray[14] };
            // For Complx 0, Iacc is not assigned and stays null on a new card; the writers read it
            // only when Complx is 1.
            if (Complx == 1)
            {
                Iacc = new double[] { dataArray[15], dataArray[16], dataArray[17], dataArray[18], dataArray[19], dataArray[20] };
            }
        }

        public override void InitializeSif(double[] dataArray)
        {
            Llc = (int)dataArray[0];
            ModelNode = (int)dataArray[1];
            Complx = (int)dataArray[2];
            Xcoord = dataArray[4];
            Ycoord = dataArray[5];
            Zcoord = dataArray[6];
            // The SIF layout has no count word, so Racc starts at index 8 and Iacc at 14.
            Racc = new double[] { dataArray[8], dataArray[9], dataArray[10], dataArray[11], dataArray[12], dataArray[13] };
            if (Complx == 1)
            {
                Iacc = new double[] { dataArray[14], dataArray[15], dataArray[16], dataArray[17], dataArray[18], dataArray[19] };
            }
            // Matches what GetLfData would compute for six-component vectors: 15 for Complx 0, and
            // 9 + 12 = 21 otherwise.
            Nfield = Complx == 0 ? 15 : 21;
        }

        /// <param name="node1">Node 1 of beam element</param>
        /// <param name="node2">Node 2 of beam element</param>
        public Beload1 GetBeamInertiaLoad(int elementNumber, double crossSectionArea, double density, Gcoord node1, Gcoord node2)
        {
            // Real and imaginary parts are each transferred separately to both nodes, about the
            // same reference point. Only components 0 to 2 of each result reach Beload1.
            // elementNumber, crossSectionArea and density pass through unchanged. Iacc must be set
            // when Complx is 1.
            if (Complx == 1)
            {
                double[] modifiedLoadVectorNode1;
                double[] modifiedLoadVectorNode2;
                double[] modifiedLoadVectorNode1Complex;
                double[] modifiedLoadVectorNode2Complex;

                modifiedLoadVectorNode1 = GetNodeRepresentationWithModifiedTranslations(Racc, new double[3] { node1.Xcoord, node1.Ycoord, node1.Zcoord }, new double[3] { Xcoord, Ycoord, Zcoord });
                modifiedLoadVectorNode2 = GetNodeRepresentationWithModifiedTranslations(Racc, new double[3] { node2.Xcoord, node2.Ycoord, node2.Zcoord }, new double[3] { Xcoord, Ycoord, Zcoord });
                modifiedLoadVectorNode1Complex = GetNodeRepresentationWithModifiedTranslations(Iacc, new double[3] { node1.Xcoord, node1.Ycoord, node1.Zcoord }, new double[3] { Xcoord, Ycoord, Zcoord });
                modifiedLoadVectorNode2Complex = GetNodeRepresentationWithModifiedTranslations(Iacc, new double[3] { node2.Xcoord, node2.Ycoord, node2.Zcoord }, new double[3] { Xcoord, Ycoord, Zcoord });
                return Beload1.GetBeamInertiaLoadComplex(Llc, elementNumber, crossSectionArea, density,
                                                         modifiedLoadVectorNode1[0], modifiedLoadVectorNode1[1], modifiedLoadVectorNode1[2],
                                                         modifiedLoadVectorNode2[0], modifiedLoadVectorNode2[1], modifiedLoadVectorNode2[2],
                                                         modifiedLoadVectorNode1Complex[0], modifiedLoadVectorNode1Complex[1], modifiedLoadVectorNode1Complex[2],
                                                         modifiedLoadVectorNode2Complex[0], modifiedLoadVectorNode2Complex[1], modifiedLoadVectorNode2Complex[2]);
            }
            // Any Complx other than 1 takes this path and uses only Racc.
            double[] mlvn1;
            double[] mlvn2;

            mlvn1 = GetNodeRepresentationWithModifiedTranslations(Racc, new double[3] { node1.Xcoord, node1.Ycoord, node1.Zcoord }, new double[3] { Xcoord, Ycoord, Zcoord });
            mlvn2 = GetNodeRepresentationWithModifiedTranslations(Racc, new double[3] { node2.Xcoord, node2.Ycoord, node2.Zcoord }, new double[3] { Xcoord, Ycoord, Zcoord });
            return Beload1.GetBeamInertiaLoadReal(Llc, elementNumber, crossSectionArea, density,
                                                  mlvn1[0], mlvn1[1], mlvn1[2],
                                                  mlvn2[0], mlvn2[1], mlvn2[2]);
        }

        public static double[] GetNodeRepresentationWithModifiedTranslations(double[] nodeVector, double[] coordinates, double[] origin)
        {
            // Components 3 to 5 are crossed with the offset from origin to coordinates, and the
            // result is added to components 0 to 2; components 3 to 5 pass through unchanged.
            var moment = MatVecOps.CrossProduct(new double[3] { nodeVector[3], nodeVector[4], nodeVector[5] }, new double[3] { coordinates[0] - origin[0], coordinates[1] - origin[1], coordinates[2] - origin[2] });
            // If components 3 to 5 are zero the cross product is zero, so (1, 2, 3, 0, 0, 0)
            // becomes (-1, -2, -3, 0, 0, 0) after the negation below.
            var node = new double[6] { nodeVector[0] + moment[0], nodeVector[1] + moment[1], nodeVector[2] + moment[2], nodeVector[3], nodeVector[4], nodeVector[5] };
            // All six components are negated, so callers get the opposite sign of the transferred
            // vector.
            return new double[6] { -node[0], -node[1], -node[2], -node[3], -node[4], -node[5] };
        }
        #endregion Import Methods
    }
}
