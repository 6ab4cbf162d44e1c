/*
 * Holds a node's transformation references for displacements and rotations as three integers.
 * Initialize reads the LF layout and skips its first slot, the field count. InitializeSif reads
 * the SIF layout, which has no count. GetLfData writes a fixed count of 4 in front of the values,
 * and every value is truncated to int when read.
 */
using System;
using System.Diagnostics;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    [Serializable]
    [DebuggerDisplay(
          "Nodeno = {" + nameof(Nodeno) + "}" +
        "   TransDis = {" + nameof(TransDis) + "}" +
        "   TransRot = {" + nameof(TransRot) + "}"
        )]
    public class Bndof : Card
    {
        public Bndof()
            : base("BNDOF   ")
        {
        }

        /// <summary>
        /// isSifData picks the layout. The data array must hold at least three values for the SIF
        /// layout and four for the LF layout.
        /// </summary>
        public Bndof(double[] data, bool isSifData = true)
            : base("BNDOF   ")
        {
            if (isSifData)
            {
                InitializeSif(data);
            }
            else
            {
                Initialize(data);
            }
        }

        public int Nodeno { get; private set; }
        public int TransDis { get; private set; }
        public int TransRot { get; private set; }

        #region Overrides

        /// <summary>
        /// Initialize instance from SIFIOAPI data.
        /// </summary>
        /// <param name="dataArray">Data array</param>
        public sealed override void Initialize(double[] dataArray)
        {
            Nodeno = (int)dataArray[1];
            TransDis = (int)dataArray[2];
            TransRot = (int)dataArray[3];
        }

        public sealed override void InitializeSif(double[] dataArray)
        {
            Nodeno = (int)dataArray[0];
            TransDis = (int)dataArray[1];
            TransRot = (int)dataArray[2];
        }

        /// <summary>
        /// Returns LHS array for the instance
        /// </summary>
        /// <returns>LHS array</returns>
        public override double[] GetLfData()
        {
            // The count is the constant 4: three data fields plus the count slot itself.
            double[] item = { 4, Nodeno, TransDis, TransRot };
            return item;
        }

        /// <summary>
        /// Returns a RHS array for the instance
        /// </summary>
        /// <returns>RHS array</returns>
        public override double[] GetSifDataArray()
        {
            double[] item = { Nodeno, TransDis, TransRot };
            return item;
        }
        #endregion
    }
}
