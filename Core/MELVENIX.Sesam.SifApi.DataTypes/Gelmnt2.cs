/*
 * Holds a GELMNT2 card and converts it between two flat double layouts. The LF layout starts with
 * the field count, and the SIF layout is the same sequence without that leading count. Initialize
 * reads the LF layout and must run before either getter, because both getters read T and the node
 * array that Initialize allocates. InitializeSif is not available and throws.
 */
using System;
using System.Diagnostics;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    [Serializable]
    [DebuggerDisplay("Subno = {Subno}   Slevel = {Slevel}   Seltyp = {Seltyp}   Addno = {Addno}   Nnod = {NumberOfNodes}")]
    public class Gelmnt2 : Card
    {
        public Gelmnt2() : base("GELMNT2 ")
        {
        }

        /// <summary>
        /// Load-case <=> SUBCASE
        /// </summary>
        public int Subno { get; protected set; }
        /// <summary>
        /// USCAN(j) -> ACASEi-match
        /// </summary>
        public int Slevel { get; protected set; }
        /// <summary>
        /// Element type
        /// </summary>
        public int Seltyp { get; private set; }
        /// <summary>
        /// Additional mass no.
        /// </summary>
        public int Addno { get; private set; }
        /// <summary>
        /// Number of nodes
        /// </summary>
        public int NumberOfNodes { get; private set; }
        /// <summary>
        /// Transformation matrix (3x4)
        /// </summary>
        public double[] T { get; private set; }
        /// <summary>
        /// Nodes with unit vectors
        /// </summary>
        private int[] _nodes;

        public override double[] GetLfData()
        {
            // The array is sized from the Nfield read in Initialize, not recomputed, so Nfield
            // must be at least 18 plus NumberOfNodes for the node loop to fit. The order is count,
            // Subno, Slevel, Seltyp, Addno, twelve T values at 5 to 16, the node count at 17 and
            // the nodes from 18.
            var data = new double[Nfield];

            data[0] = Nfield;
            data[1] = Subno;
            data[2] = Slevel;
            data[3] = Seltyp;
            data[4] = Addno;
            for (int j = 0; j < T.Length; j++)
            {
                data[5 + j] = T[j];
            }
            data[17] = NumberOfNodes;
            var i = 18;
            for (int j = 0; j < NumberOfNodes; j++)
            {
                data[i++] = _nodes[j];
            }
            return data;
        }

        public override double[] GetSifDataArray()
        {
            // Same order as GetLfData but shifted down by one, so T lands at 4 to 15, the node
            // count at 16 and the nodes from 17.
            var data = new double[Nfield-1];

            data[0] = Subno;
            data[1] = Slevel;
            data[2] = Seltyp;
            data[3] = Addno;
            for (int j = 0; j < T.Length; j++)
            {
                data[4 + j] = T[j];
            }
            data[16] = NumberOfNodes;
            var i = 17; 
            for (int j = 0; j < NumberOfNodes; j++)
            {
                data[i++] = _nodes[j];
            }
            return data;
        }

        public override void Initialize(double[] dataArray)
        {
            // The casts truncate the integer fields. A card with a node count of 4 needs an input
            // of at least 22 values.
            Nfield = (int)dataArray[0];
            Subno = (int)dataArray[1];
            Slevel = (int)dataArray[2];
            Seltyp = (int)dataArray[3];
            Addno = (int)dataArray[4];
            T = new double[12];
            T[0] = dataArray[5];
            T[1] = dataArray[6];
            T[2] = dataArray[7];
            T[3] = dataArray[8];
            T[4] = dataArray[9];
            T[5] = dataArray[10];
            T[6] = dataArray[11];
            T[7] = dataArray[12];
            T[8] = dataArray[13];
            T[9] = dataArray[14];
            T[10] = dataArray[15];
            T[11] = dataArray[16];
            NumberOfNodes = (int)dataArray[17];
            _nodes = new int[NumberOfNodes];
            var i = 0;
            for (int j = 18; j < 18+NumberOfNodes; j++)
            {
                _nodes[i++] = (int)dataArray[j];
            }

        }

        public override void InitializeSif(double[] dataArray)
        {
            throw new NotImplementedException("Gelmnt2.InitializeSif()");
        }

        /// <summary>
        /// Takes the first nine entries of T, row by row, as a 3x3 matrix and leaves out the last
        /// three entries of T. A new array is built on each call.
        /// </summary>
        public double[] Transformation => new[]{T[0], T[1], T[2], 
                                                T[3], T[4], T[5], 
                                                T[6], T[7], T[8]};
        /// <summary>
        /// Swaps the rows and columns of that 3x3 matrix, so T[1] moves to index 3 and T[3] to
        /// index 1, while the diagonal T[0], T[4] and T[8] stays in place.
        /// </summary>
        public double[] TransformationTransposed => new[]{T[0], T[3], T[6], 
                                                          T[1], T[4], T[7], 
                                                          T[2], T[5], T[8]};
        /// <summary>
        /// Returns the backing array typed as a read-only list, not a copy, so it is the same array
        /// Initialize created.
        /// </summary>
        public System.Collections.Generic.IReadOnlyList<int> Nodes => _nodes;
    }
}
