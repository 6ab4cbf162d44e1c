/*
 * Represents a node record of four integer values and moves it between typed properties and two
 * double-array layouts. The LF layout starts with the field count 5; Initialize reads it and
 * GetLfData writes it. The SIF layout holds the same four values without that count. Constructors
 * take the values directly, copy another node, or pass a raw array to one of the two readers.
 */
using System;
using System.Diagnostics;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    [Serializable]
    [DebuggerDisplay("Nodex = {Nodex}   Id = {Nodeno}   Ndof = {Ndof}   Odof = {Odof}")]
    public class Gnode : Card
    {
        public Gnode()
            : base("GNODE   ")
        {
        }
        /// <summary>
        /// Nodex and Nodeno both start as nodeNumber, ndof and odof default to 6 and 123456 when
        /// omitted, and Nfield is fixed at 5.
        /// </summary>
        public Gnode(int nodeNumber, int ndof = 6, int odof = 123456)
            : base("GNODE   ")
        {
            Nfield = 5;
            Nodex = nodeNumber;
            Nodeno = nodeNumber;
            Ndof = ndof;
            Odof = odof;
        }
        /// <summary>
        /// isSifData chooses the layout: true expects four values from index 0, and false expects
        /// the count first with the four values after it.
        /// </summary>
        public Gnode(double[] data, bool isSifData = true) : base("GNODE   ")
        {
            if (isSifData) InitializeSif(data);
            else Initialize(data);
        }
        /// <summary>
        /// Copies the four node values from gnode into a new instance.
        /// </summary>
        public Gnode(Gnode gnode) : base("GNODE   ")
        {
            Nodex = gnode.Nodex;
            Nodeno = gnode.Nodeno;
            Ndof = gnode.Ndof;
            Odof = gnode.Odof;
        }

        public int Ndof { get; set; }

        public int Nodeno { get; set; }

        public int Nodex { get; set; }

        public int Odof { get; set; }

        public override double[] GetLfData()
        {
            // Nfield is reset to 5 before the array is sized, so the result always has five
            // entries whatever count Initialize read earlier.
            Nfield = 5;
            var data = new double [Nfield];
            data[0] = Nfield;
            data[1] = Nodex;
            data[2] = Nodeno;
            data[3] = Ndof;
            data[4] = Odof;
            return data;
        }
        public override double[] GetSifDataArray()
        {
            Nfield = 5;
            // The array is one shorter than Nfield because the SIF layout has no count slot.
            var data = new double[Nfield - 1];
            data[0] = Nodex;
            data[1] = Nodeno;
            data[2] = Ndof;
            data[3] = Odof;
            return data;
        }

        public sealed override void Initialize(double[] dataArray)
        {
            // An empty array is rejected with an explicit message, but a non-empty array shorter
            // than five entries still fails when it is indexed.
            if (dataArray.Length == 0)
                throw new ApplicationException("GNODE.Initialize -- Incomplete data - cannot build node - Likely because data type is not in increasing sequence of internal index");

            Nfield = (int)dataArray[0];
            Nodex = (int)dataArray[1];
            Nodeno = (int)dataArray[2];
            Ndof = (int)dataArray[3];
            Odof = (int)dataArray[4];
        }
        public sealed override void InitializeSif(double[] dataArray)
        {
            if (dataArray.Length == 0)
                throw new ApplicationException("GNODE.InitializeSif -- Incomplete data - cannot build node - Likely because data type is not in increasing sequence of internal index");

            // The SIF array carries no count, so Nfield is set to the fixed 5 and the values are
            // read one index lower than in Initialize.
            Nfield = 5;
            Nodex = (int)dataArray[0];
            Nodeno = (int)dataArray[1];
            Ndof = (int)dataArray[2];
            Odof = (int)dataArray[3];
        }
    }
}
